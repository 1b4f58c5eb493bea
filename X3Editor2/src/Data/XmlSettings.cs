/*
 * Keeps settings as a tree of named keys holding typed values, and reads that tree from or writes
 * it to XML whose top element is a version 1.0 settings element. Load resets the tree and pushes
 * the root on a stack; the overridden reader callbacks then add a key for each key element,
 * register a value for each value element, and fill it from the text that follows, converted by
 * the element's type attribute. Save walks the tree depth first, writing each key's values before
 * its sub-keys. Open remembers the file name so Flush, Close and Dispose can write back to the
 * same file; without Open those calls throw InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using GALRALIX.XML;
using System.Xml;

namespace GALRALIX.Data
{
    /// <summary>A lightweight Setting class that reads / write Settings in XML.</summary>
    class XmlSettings : XmlSaxReader, IDisposable
    {
        /// <summary>
        /// Sub-keys of one key, kept in insertion order; each key created here gets the owning key
        /// as parent, which DeleteSubKeyTree relies on to unlink it.
        /// </summary>
        public class KeyList : IEnumerable<Key>
        {
            private List<Key> m_list = new List<Key>();
            private Key m_parent;

            public KeyList(Key parent)
            {
                m_parent = parent;
            }

            public int Count { get { return m_list.Count; } }

            public Key this[int index]
            {
                get { return m_list[index]; }
            }

            /// <summary>
            /// Linear scan with case-insensitive comparison that returns the first match or null;
            /// Create does not check names, so a loaded file with two keys of the same name keeps
            /// both but only the earlier is reachable by name.
            /// </summary>
            public Key this[string keyName]
            {
                get
                {
                    foreach (Key k in this)
                        if (string.Compare(k.name, keyName, true) == 0)
                            return k;
                    return null;
                }
            }

            /// <summary>
            /// Appends without looking for an existing key; CreateSubKey does that lookup before
            /// calling this.
            /// </summary>
            public Key Create(string name)
            {
                Key k = new Key(m_parent, name);
                m_list.Add(k);
                return k;
            }

            public bool Remove(Key k)
            {
                return m_list.Remove(k);
            }

            public IEnumerator<Key> GetEnumerator()
            {
                return m_list.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        public class ValueList : IEnumerable<Value>
        {
            private List<Value> m_list = new List<Value>();

            public int Count { get { return m_list.Count; } }

            public Value this[int index]
            {
                get
                {
                    return m_list[index];
                }
            }

            /// <summary>
            /// Same case-insensitive scan; a null name matches a value whose name is null, since
            /// string.Compare treats two nulls as equal.
            /// </summary>
            public Value this[string valueName]
            {
                get
                {
                    foreach (Value v in this)
                        if (string.Compare(v.name, valueName, true) == 0)
                            return v;
                    return null;
                }                
            }

            /// <summary>
            /// Folds an empty name into null so "" and null address the same unnamed value, then
            /// updates a match in place or appends a new one; for example SetValue("Width", 5) then
            /// SetValue("width", 7) leaves one value named "Width" holding 7.
            /// </summary>
            public Value SetValue(string name, object value)
            {
                if (string.IsNullOrEmpty(name))
                    name = null;
                
                Value v = this[name];
                if(v == null)
                {
                    v = new Value(name);
                    m_list.Add(v);
                }
                v.value = value;
                return v;
            }

            public bool Remove(Value v)
            {
                return m_list.Remove(v);
            }

            public IEnumerator<Value> GetEnumerator()
            {
                return m_list.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            internal Value GetValue(string name)
            {
                if (string.IsNullOrEmpty(name))
                    name = null;
                return this[name];
            }
        }

        /// <summary>
        /// Node of the settings tree; the root made by XmlSettings has a null parent and a null
        /// name.
        /// </summary>
        public class Key
        {
            private Key m_parent;
            public Key parent { get { return m_parent; } }

            public string name;

            public ValueList values
            {
                get;
                private set;
            }

            public KeyList subKeys
            {
                get;
                private set;
            }

            public Key(Key parent)
            {
                m_parent = parent;
                subKeys = new KeyList(this);
                values = new ValueList();
            }

            public Key(Key parent, string name)
                :this(parent)
            {
                this.name = name;
            }

            /// <summary>
            /// Returns defaultValue only when no value of that name exists; a stored null comes
            /// back as null.
            /// </summary>
            public object GetValue(string name, object defaultValue)
            {
                Value v = values.GetValue(name);
                if (v == null)
                    return defaultValue;
                return v.value;
            }

            internal void SetValue(string name, object value)
            {
                values.SetValue(name, value);
            }


            /// <summary>
            /// Splits the path on backslashes and descends one segment at a time; for
            /// "View\\Colors" it finds View under this key, then Colors under View, and returns
            /// null as soon as a segment is missing.
            /// </summary>
            public Key OpenSubKey(string name)
            {
                if (string.IsNullOrEmpty(name))
                    throw new ArgumentException("No name specified.", "name");

                string[] s = name.Split('\\');

                Key curr = null;
                Key nextParent = this;

                foreach (string n in s)
                {
                    curr = nextParent.subKeys[n];
                    if (curr == null)
                        break;
                    nextParent = curr;
                }
                return curr;
            }

            /// <summary>
            /// Same walk as OpenSubKey, but missing segments are created, so repeated calls with
            /// one path return the same key instead of adding duplicates.
            /// </summary>
            public Key CreateSubKey(string name)
            {
                if (string.IsNullOrEmpty(name))
                    throw new ArgumentException("No name specified.", "name");

                string[] s = name.Split('\\');

                Key curr = null;
                Key nextParent = this;

                foreach (string n in s)
                {
                    curr = nextParent.subKeys[n];
                    if (curr == null)
                        curr = nextParent.subKeys.Create(n);
                    nextParent = curr;
                }

                return curr;
            }
            
            public string[] GetSubKeyNames()
            {
                var sks = new string[subKeys.Count];

                int i = 0;
                foreach (Key k in subKeys)
                    sks[i++] = k.name;
                return sks;
            }

            /// <summary>
            /// Removes the key found at the path, with its whole subtree, from its direct parent's
            /// list; a path that does not resolve changes nothing.
            /// </summary>
            public void DeleteSubKeyTree(string name)
            {
                Key keyToRemove = OpenSubKey(name);
                if (keyToRemove != null && keyToRemove.parent != null)
                    keyToRemove.parent.subKeys.Remove(keyToRemove);
            }

            public string[] GetValueNames()
            {
                var valueNames = new string[values.Count];
                int i = 0;
                foreach (Value v in values)
                    valueNames[i++] = v.name;
                return valueNames;
            }

            /// <summary>
            /// Unlike GetValue, an empty name is not turned into null here; a name that is not
            /// found changes nothing.
            /// </summary>
            public void DeleteValue(string name)
            {
                Value v = values[name];
                if (v != null)
                    values.Remove(v);
            }
        }

        public class Value
        {
            public string name;
            public object value;

            public Value()
            {
            }

            public Value(string name)
            {
                this.name = name;
            }
        }

        /// <summary>
        /// Set only by Open; the parameterless Save needs it.
        /// </summary>
        private string m_fileName;

        public Key root { get; private set; }
        

        public XmlSettings()
        {
            root = new Key(null);
        }
        

        /// <summary>
        /// OpenOrCreate makes the file if it is absent; the stream is closed after loading and Save
        /// reopens the file by name.
        /// </summary>
        public void Open(string fileName)
        {
            m_fileName = fileName;
            using (Stream stream = File.Open(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite))
            {
                Load(stream);
            }
        }

        /// <summary>
        /// Replaces root, so keys from any earlier load are dropped; m_first makes the first
        /// element be checked as the settings element.
        /// </summary>
        public void Load(Stream stream)
        {
            root = new Key(null);
            m_stack = new Stack<Key>();
            m_stack.Push(root);

            m_actValType = ValType.none;
            m_first = true;
            base.Load(stream);
            m_stack.Clear();
        }

        public void Flush()
        {
            Save();
        }

        public void Close()
        {
            Save();                
        }

        void IDisposable.Dispose()
        {
            Close();
        }

        /// <summary>
        /// Parse state used only during Load: the stack top is the key receiving new children, and
        /// m_actValType tells OnValue how to convert text.
        /// </summary>
        private bool m_first = false;
        private Stack<Key> m_stack;
        private ValType m_actValType;

        protected override void OnBeginElement(Element e)
        {
            m_actValType = ValType.none;

            if(m_first)
            {
                if (e.name != "settings")
                    throw XmlSettingsException.Create("Unsupported top level element found: {0}", e.name);
                if (e.GetAttribute("version") != "1.0")
                    throw XmlSettingsException.Create("The Settings element has unsupported version: {0}", e.GetAttribute("version"));
                    
                m_first = false;
                return;
            }
            
            // A key goes under the current stack top and is pushed, so nested keys and values land
            // in it until its end element pops it.
            if(e.name == "key")
            {
                Key newKey = m_stack.Peek().subKeys.Create(e.GetAttribute("name"));
                m_stack.Push(newKey);
            }
            else if (e.name == "value")
            {
                // The value is registered empty and filled later by OnValue; a missing or
                // unrecognised type attribute makes the text be kept as a string.
                m_stack.Peek().values.SetValue(e.GetAttribute("name"), null);
                string type = e.GetAttribute("type");
                if (type == "int")
                {
                    m_actValType = ValType.integerNumber;
                }
                else if (type == "float")
                {
                    m_actValType = ValType.floatNumber;
                }
                else
                {
                    m_actValType = ValType.text;
                }
            }
        }

        protected override void OnEndElement(string name)
        {
            if(name == "key")
            {
                // The root stays at the bottom of the stack, so an extra key end tag cannot pop
                // it.
                if(m_stack.Count > 1)
                    m_stack.Pop();                
            }
            else if (name == "value")
            {
                // Resetting here makes OnValue ignore text outside value elements.
                m_actValType = ValType.none;
            }
        }

        protected override void OnValue(NodeValue value)
        {
            Key k = m_stack.Peek();
            // Takes the last value of the current key, which is the one just appended when the
            // value element's name was new to that key.
            Value v = k.values[k.values.Count - 1];

            switch(m_actValType)
            {
                case ValType.text:
                    v.value = value.GetAsString();
                    break;
                case ValType.floatNumber:
                    v.value = value.GetAsFloat();
                    break;
                case ValType.integerNumber:
                    v.value = value.GetAsInt();
                    break;
                // With ValType.none, such as whitespace between key elements, the text is dropped.
                default:
                    break;
            }
        }



        private void Save()
        {
            if(string.IsNullOrEmpty(m_fileName))
                throw new InvalidOperationException("Settings were not open with call to Open - cannot use Save(void). Use Save(stream) instead.");

            using(Stream stream = File.Open(m_fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite))
            {
                Save(stream); 
            }
        }
        
        public void Save(Stream stream)
        {
            var settings = new XmlWriterSettings();
            // CloseOutput false leaves the caller's stream open after writing.
            settings.CloseOutput = false;
            settings.Encoding = Encoding.UTF8;
            settings.Indent = true;

            var w = XmlWriter.Create(stream, settings);
            w.WriteStartDocument();
            w.WriteStartElement("settings");
            w.WriteAttributeString("version", "1.0");

            // Only root's sub-keys are written; values stored directly on root are not.
            foreach (Key k in root.subKeys)
                SaveKey(w, k);

            w.WriteEndElement();
            w.WriteEndDocument();
            w.Flush();
            // Flushing first makes Position count every byte written; SetLength then cuts off
            // older content, so rewriting a 500-byte file with 300 bytes leaves 300.
            stream.SetLength(stream.Position);
        }

        private void SaveKey(XmlWriter w, Key key)
        {
            w.WriteStartElement("key");
            w.WriteAttributeString("name", key.name);


            foreach(Value val in key.values)
            {
                string type;
                string str = null;

                // int is tagged "int"; float and double are tagged "float" and written through
                // Convert.ToSingle with the invariant culture, so a double is narrowed to single
                // precision; any other object is written via Convert.ToString as "string".
                if (val.value is int)
                    type = "int";
                else if (val.value is float || val.value is double)
                {
                    type = "float";
                    str = Convert.ToSingle(val.value).ToString(CultureInfo.InvariantCulture);
                }
                else
                    type = "string";

                if (str == null)
                    str = Convert.ToString(val.value);

                w.WriteStartElement("value");
                w.WriteAttributeString("name", val.name);
                w.WriteAttributeString("type", type);
                w.WriteValue(str);
                w.WriteEndElement();
            }

            // Sub-keys follow the values and recurse, so the XML nesting mirrors the tree that
            // Load rebuilds.
            foreach (Key k in key.subKeys)
                SaveKey(w, k);            

            w.WriteEndElement();
        }


        private enum ValType
        {
            none,
            text,
            integerNumber,
            floatNumber
        }

        private class XmlSettingsException : ApplicationException
        {
            public XmlSettingsException(string text)
                :base(text)
            {                
            }

            /// <summary>
            /// Formats the message with string.Format before building the exception.
            /// </summary>
            public static XmlSettingsException Create(string format, params object[] args)
            {
                return new XmlSettingsException(string.Format(format, args));
            }
        }
    }
}
