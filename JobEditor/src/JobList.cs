using System.Collections.Generic;

namespace GALRALIX.X3E.JobEditor
{
    /// <summary>
    ///     The jobs of one Jobs file, which are all of the file's version.
    /// </summary>
    internal class JobList : List<Job>
    {
        /// <summary>
        /// Set once by the constructor and read-only afterwards, so every job added must share it.
        /// </summary>
        private int m_version;

        public JobList(int version)
        {
            m_version = version;
        }

        public int version
        {
            get
            {
                return m_version;
            }
        }
    }
}
