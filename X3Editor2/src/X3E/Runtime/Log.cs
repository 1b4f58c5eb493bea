/*
 * Collects log entries grouped into named categories, which are created on first use and kept in
 * insertion order. Write formats its message with string.Format and appends it to the category
 * that GetCategory finds or creates. CreateCategory does the same lookup through the name indexer.
 * Save writes every entry of every category, category by category, as one text line each.
 */
using System.Collections.Generic;
using System.Collections;
using System.IO;

namespace GALRALIX.X3E.Runtime
{
    class Log : IEnumerable<LogCategory>
    {
        public int count
        {
            get
            {
                return m_categories.Count;
            }
        }

        public LogCategory this[int index]
        {
            get
            {
                return m_categories[index];
            }
        }

        public LogCategory this[string name]
        {
            get
            {
                // Names match by exact, case-sensitive comparison, and an unknown name yields null
                // instead of throwing.
                return m_categories.Find(delegate(LogCategory c) { return c.name == name; });
            }
        }

        public LogEntry Write(string category, string format, params object[] args)
        {
            LogCategory cat = GetCategory(category);
            return cat.Write(string.Format(format, args));
        }

        private LogCategory GetCategory(string category)
        {
            foreach (LogCategory cat in m_categories)
            {
                if (cat.name == category)
                    return cat;
            }
            LogCategory c = new LogCategory(category);
            m_categories.Add(c);
            return c;
        }

        #region IEnumerable Members

        public IEnumerator<LogCategory> GetEnumerator()
        {
            // The boxed List enumerator already implements IEnumerator<LogCategory>, so this cast
            // succeeds.
            return (IEnumerator<LogCategory>)m_categories.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        public void Clear()
        {
            m_categories.Clear();
        }

        public LogCategory CreateCategory(string category)
        {
            LogCategory c = this[category];
            if (c == null)
            {
                c = new LogCategory(category);
                m_categories.Add(c);
            }
            return c;
        }

        public void Save(string fileName)
        {
            // FileMode.Create truncates an existing file, so each save replaces the file's
            // previous contents.
            using (Stream st = new FileStream(fileName, FileMode.Create))
            {
                Save(st);
            }
        }

        public void Save(Stream stream)
        {
            StreamWriter writer = new StreamWriter(stream);
            foreach (LogCategory category in this)
            {
                foreach (LogEntry e in category)
                {
                    // Each line holds time, category name and text separated by " - ", with the
                    // time in the long time pattern, e.g. 14:05:09 - Build - done.
                    writer.WriteLine(string.Format("{0:T} - {1} - {2}", e.time, category.name, e.text));
                }
            }
            // The writer is flushed but not disposed, so the caller's stream stays open.
            writer.Flush();
        }

        private List<LogCategory> m_categories = new List<LogCategory>();
    }
}
