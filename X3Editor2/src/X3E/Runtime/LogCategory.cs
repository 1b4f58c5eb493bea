/*
 * Keeps a named list of time-stamped log lines that several threads may add to and read. Every add
 * and every enumeration locks the list. Enumeration works on a snapshot copy, so a reader is not
 * disturbed by entries added while it runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GALRALIX.X3E.Runtime
{
    class LogEntry
    {
        public DateTime time;
        public string text;
    }

    class LogCategory : IEnumerable<LogEntry>
    {
        public string name;

        public LogCategory(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Adds an entry; the text is formatted only when arguments are given.
        /// </summary>
        public LogEntry Write(string format, params object[] args)
        {
            LogEntry entry = new LogEntry();
            entry.time = DateTime.Now;
            // Without arguments the text is kept as given, so braces need no escaping. With
            // arguments, a bad format throws before anything is added.
            entry.text = args.Length == 0 ? format : string.Format(format, args);
            lock (m_entries)
                m_entries.Add(entry);
            return entry;
        }

        public IEnumerator<LogEntry> GetEnumerator()
        {
            lock (m_entries)
                return new List<LogEntry>(m_entries).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private List<LogEntry> m_entries = new List<LogEntry>();
    }
}
