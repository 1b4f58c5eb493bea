/*
 * Gives subclasses begin, end and text callbacks while Load walks an XML stream node by node.
 * Element and NodeValue wrap the one shared reader, so they reflect the current node and only hold
 * meaning inside the callback that receives them.
 */
using System;
using System.IO;
using System.Xml;
using System.Globalization;

namespace GALRALIX.XML {
	public abstract class XmlSaxReader {
		public class Element {
			private XmlReader m_rdr;
			public Element(XmlReader rdr) {
				m_rdr = rdr;
			}

			public string name {
				get { return m_rdr.Name; }
			}

			public int attributeCount {
				get { return m_rdr.AttributeCount; }
			}

			public string GetAttribute(int index) {
				if (index < 0 || index >= attributeCount) return null;
				return m_rdr.GetAttribute(index);
			}

			public string GetAttribute(string name) {
				try {
					return m_rdr.GetAttribute(name);
				} catch {
					return null;
				}
			}
		}

		public class NodeValue {
			private XmlReader m_rdr;
			public NodeValue(XmlReader rdr) {
				m_rdr = rdr;
			}

			public string GetAsString() {
				return m_rdr.Value;
			}

			public int GetAsInt() {
				return Convert.ToInt32(GetAsString(), CultureInfo.InvariantCulture);
			}

			public float GetAsFloat() {
				// Invariant culture keeps parsing independent of the system locale, so "1.5" reads
				// as 1.5 even where the comma is the decimal separator.
				return Convert.ToSingle(GetAsString(), CultureInfo.InvariantCulture);
			}
		}

		protected abstract void OnBeginElement(Element element);
		protected abstract void OnEndElement(string name);
		protected abstract void OnValue(NodeValue value);

		public void Load(Stream stream) {
			if (stream.Length == 0) return;
			XmlReaderSettings settings = new XmlReaderSettings();
			// The caller keeps ownership of the stream, so closing the reader in finally leaves
			// the stream open.
			settings.CloseInput = false;
			settings.IgnoreComments = true;
			settings.IgnoreWhitespace = true;
			XmlReader rdr = XmlReader.Create(stream, settings);
			Element element = new Element(rdr);
			NodeValue nodeValue = new NodeValue(rdr);

			try {
				rdr.Read();
				while (!rdr.EOF) {
					if (rdr.NodeType == XmlNodeType.Element)
						OnBeginElement(element);

					// A self-closing element gets both begin and end callbacks, so subclasses
					// always see a matched pair.
					if (rdr.IsEmptyElement || rdr.NodeType == XmlNodeType.EndElement)
						OnEndElement(rdr.Name);
					else if (rdr.NodeType == XmlNodeType.Text) {
						OnValue(nodeValue);
					}
					
					rdr.Read();
				}
			} finally {
				rdr.Close();
			}
		}

	}
}
