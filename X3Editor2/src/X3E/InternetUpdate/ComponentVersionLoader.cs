/*
 * Builds the version chain for one requested component id from a component-update XML stream,
 * using a state machine driven by the SAX base reader's callbacks. Load creates a fresh loader, so
 * the state starts at none. The begin and end callbacks then step through root, matching
 * component, version, and file or changelog. Each version is added to the chain, and its files and
 * changelog text are attached to it.
 */
using System;
using GALRALIX.XML;

namespace GALRALIX.X3E.InternetUpdate {
	internal class ComponentVersionLoader : XmlSaxReader {
		private static readonly Version MAX_SUPPORTED_XML_VERSION = new Version(1, 0);

		enum State {
			none,
			inRoot,
			inComponent,
			inVersion,
			inChangelog,
			inFile,
		}

		private ComponentVersion m_actVersion = null;
		private ComponentVersionChain m_componentChain = null;
		private State state;

		public static ComponentVersionChain Load(string componentID, System.IO.Stream stream) {
			ComponentVersionLoader rdr = new ComponentVersionLoader();
			return rdr.InternalLoad(componentID, stream);
		}

		private ComponentVersionChain InternalLoad(string componentID, System.IO.Stream stream) {
			m_componentChain = new ComponentVersionChain(componentID);
			Load(stream);
			return m_componentChain;
		}

		protected override void OnBeginElement(Element element) {
			switch (state) {
				case State.none:
					// Every element seen in state none has its version attribute checked, so a
					// root marked 2.0 aborts the load with an exception before any component is
					// read.
					if (element.name == "x3eComponents") state = State.inRoot;
					string version = element.GetAttribute("version");
					CheckXmlVersion(version);
					break;
				case State.inRoot:
					// Components with another id are skipped because inRoot only advances on a
					// matching id, and their children match no case here.
					if (element.name == "component" && element.GetAttribute("id") == m_componentChain.componentID) {
						state = State.inComponent;
					}
					break;
				case State.inComponent:
					if (element.name == "version") {
						state = State.inVersion;
						// The version joins the chain at its start tag, so later file and
						// changelog children fill the same object through m_actVersion.
						m_actVersion = new ComponentVersion();
						m_actVersion.version = Version2.SafeParse(element.GetAttribute("id"));
						m_componentChain.Add(m_actVersion);
					}
					break;
				case State.inVersion:
					if (element.name == "file") {
						// A self-closing file tag also gets an end callback from the base reader,
						// which returns the state to inVersion.
						state = State.inFile;
						ComponentVersion.File file = new ComponentVersion.File();
						file.fileName = element.GetAttribute("name");
						file.md5 = element.GetAttribute("md5");
						string action = element.GetAttribute("action");
						// Any action other than delete, including a missing attribute, becomes
						// add.
						file.action = action == "delete" ? ComponentVersion.FileAction.delete : ComponentVersion.FileAction.add;
						m_actVersion.files.Add(file);
					} else if (element.name == "changelog") {
						state = State.inChangelog;
					}
					break;
			}
		}

		private void CheckXmlVersion(string version) {
			if (version == null) version = "";
			if (Version2.SafeParse(version) > MAX_SUPPORTED_XML_VERSION)
				throw new System.ApplicationException("File version is too high and not supported by this version of program.");
		}

		protected override void OnEndElement(string name) {
			switch (state) {
				case State.inRoot:
					if (name == "x3eComponents") state = State.none;
					break;
				case State.inComponent:
					if (name == "component") state = State.inRoot;
					break;
				case State.inVersion:
					if (name == "version") {
						state = State.inComponent;
						m_actVersion = null;
					}
					break;
				case State.inFile:
					if (name == "file") state = State.inVersion;
					break;
				case State.inChangelog:
					if (name == "changelog") state = State.inVersion;
					break;
			}
		}

		protected override void OnValue(NodeValue value) {
			if (state == State.inChangelog) {
				// Each text node overwrites the changelog, so only the last one inside the element
				// is kept.
				m_actVersion.changelog = value.GetAsString();
			}
		}
	}
}
