/*
 * Turns the component list XML into NewComponentInfo objects, one per component element in
 * document order. The component being read is kept in m_act between the SAX callbacks.
 */
using System;
using System.Collections.Generic;
using GALRALIX.XML;

namespace GALRALIX.X3E.InternetUpdate {
	// Reads components.xml, the plugins on offer:
	// x3eComponents/component(id, name, author, web) with description text and update(url) mirrors of its version XML.
	internal class ComponentListLoader : XmlSaxReader {
		public class NewComponentInfo : ComponentInfo {
			public bool isNew;

			/// <summary>
			/// Each listed component starts out external with version 0.0.
			/// </summary>
			public NewComponentInfo() {
				m_isExternal = true;
				pluginVersion = new Version(0, 0);
			}
		}

		private List<NewComponentInfo> m_list = new List<NewComponentInfo>();
		private NewComponentInfo m_act;
		private bool m_inDescription;

		public static List<NewComponentInfo> Load(System.IO.Stream stream) {
			ComponentListLoader rdr = new ComponentListLoader();
			((XmlSaxReader)rdr).Load(stream);
			return rdr.m_list;
		}

		protected override void OnBeginElement(Element element) {
			if (element.name == "component") {
				m_act = new NewComponentInfo();
				m_act.pluginID = element.GetAttribute("id");
				// Without a name attribute, the id is used as the name.
				m_act.pluginName = element.GetAttribute("name") ?? m_act.pluginID;
				m_act.pluginAuthor = element.GetAttribute("author");
				m_act.pluginWebUrl = element.GetAttribute("web");
				m_list.Add(m_act);
			}
			else if (m_act != null && element.name == "update")
				m_act.updateUrls.Add(element.GetAttribute("url"));
			// This is set anew at every element start, true only for a description inside a
			// component.
			m_inDescription = m_act != null && element.name == "description";
		}

		protected override void OnEndElement(string name) {
			// Closing a component ends it, so update and description elements outside any
			// component are ignored.
			if (name == "component") m_act = null;
			m_inDescription = false;
		}

		protected override void OnValue(NodeValue value) {
			// Each text value replaces the description, so the last one read wins.
			if (m_inDescription) m_act.pluginDescription = value.GetAsString();
		}
	}
}
