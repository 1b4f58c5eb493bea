/*
 * Builds a virtual file system from several sources. Its structure is always fixed, plus any
 * constraints the caller adds. Locking opens one catalog for each distinct root found in the
 * files' physical names.
 */
namespace GALRALIX.X2Core.HFS {
    using X2FD;
    using System;
    using System.Collections.Generic;

    public class MergedHfs : Hfs {

         public MergedHfs(HfsConstraints constraits) : base(HfsConstraints.fixedStructure | constraits) {
            flags = HfsFlags.multipleSources;
            name = "VFS";
        }

        protected override void OnLockSource() {
            var files = new List<HfsNode>();
            GetAllFiles(this, files);
            // Used as a set, so two files under the same root open one catalog.
            var sources = new Dictionary<string, string>(files.Count);
            string root, fileName;
            foreach (HfsFile file in files) {
                Path.Parse(file.physicalName, out root, out fileName);
                // Files whose physical name has no root are skipped.
                if (!String.IsNullOrEmpty(root)) {
                    sources[root] = root;
                }
            }
            try {
                foreach (var source in sources.Values) {
                    m_lockedCatalogs.Add(Catalog.Open(source, CreateDisposition.openExisting));
                }
            } catch {
                // The count is already 1 here, so this closes any catalogs opened so far and lets
                // a later lock retry.
                UnlockSource();
                throw;
            }
        }
    }
}
