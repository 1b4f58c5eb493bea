/*
 * Provides the root of a file tree that can hold catalogs open while callers work with it.
 * LockSource and UnlockSource are reference counted and should be paired. The first lock opens
 * catalogs through OnLockSource, which subclasses override. The last unlock closes and clears
 * every catalog in m_lockedCatalogs. OpenFile searches by name and returns a read stream.
 */
namespace GALRALIX.X2Core.HFS {
    using System.Collections.Generic;
    using X2FD;

    public class Hfs : HfsDirectory {
        /// <summary>
        /// Filled by OnLockSource; emptied when the lock count returns to zero.
        /// </summary>
        protected List<Catalog> m_lockedCatalogs;
        private HfsConstraints m_constraints;
        private int m_lockCount;

        public HfsFlags flags { get; protected set; }

        public override HfsConstraints constraints {
            get { return m_constraints; }
        }

        public bool hasSingleSource {
            get { return (flags & HfsFlags.multipleSources) == 0; }
        }

        public bool isFixed {
            get { return (constraints & HfsConstraints.fixedStructure) > 0; }
        }

        public Hfs(HfsConstraints constraints) : base(null) {
            m_constraints = constraints;
            m_lockedCatalogs = new List<Catalog>();
        }

        public void LockSource() {
            ++m_lockCount;
            // Nested locks only count; catalogs are opened once.
            if (m_lockCount > 1) return;
            OnLockSource();
        }

        protected virtual void OnLockSource() {
            m_lockedCatalogs.Add(Catalog.Open(name, CreateDisposition.openExisting));
        }

        public void UnlockSource() {
            // Unlocking at zero does nothing, so the count never goes negative.
            if (m_lockCount == 0) return;
            if (--m_lockCount == 0) {
                m_lockedCatalogs.ForEach(cat => cat.Close());
                m_lockedCatalogs.Clear();
            }
        }

        /// <summary>
        /// Appends without clearing the list; any node that is not an HfsFile is cast to
        /// HfsDirectory and searched recursively.
        /// </summary>
        protected void GetAllFiles(HfsDirectory dir, List<HfsNode> files) {
            foreach (HfsNode node in dir) {
                if (node is HfsFile)
                    files.Add(node);
                else
                    GetAllFiles((HfsDirectory)node, files);
            }
        }

        public File OpenFile(string fileName) {
            var node = FindFirst(fileName, HfsNodeKind.file);
            if (node == null) {
                throw new HfsFileNotFoundException();
            }
            if (node is HfsDirectory) {
                throw new HfsException("File is a directory.");
            }
            return ((HfsFile)node).OpenRead();
        }
    }
}
