using System;
using System.IO;

namespace GALRALIX.X2Core.HFS
{
    /// <summary>
    /// This class represents a file node.
    /// </summary>
    public class HfsFile : HfsNode
    {
        /// <summary>
        /// Physical name of the file.
        /// </summary>
        string m_realName;

        /// <summary>
        /// Gets the physical path for the file.
        /// </summary>
        public string physicalName
        {
            get { return m_realName; }
        }

        /// <summary>
        /// Gets the physical file storage for the file.
        /// </summary>
        public HfsFileStorage storage
        {
            get
            {
                // Derived from the path text alone, with no I/O. "::" must come after the first
                // character; a path starting with it counts as fileSystem.
                if (m_realName.IndexOf("::") > 0)
                    return HfsFileStorage.catalog;

                return HfsFileStorage.fileSystem;
            }
        }

        /// <summary>
        /// Gets compression method that was applied to the file.
        /// </summary>
        public CompressionType compression
        {
            get
            {
                // Queried from X2FD on every call; any other file type is reported as none.
                switch (X2FD.File.GetCompression(m_realName))
                {
                    case X2FD.FileType.deflate :
                        return CompressionType.deflate;

                    case X2FD.FileType.pck :
                        return CompressionType.pck;

                    default :
                        break;
                }
                return CompressionType.none;
            }
        }

        /// <summary>
        /// Gets the physical size of the file. The size reflects value that 
        /// the file occupies in a storage (without compression). For zero-sized 
        /// files returns zero.
        /// </summary>
        public long physicalSize
        {
            // Each call queries the file info anew, so reading both sizes calls GetInfo twice.
            get { return GetFileInfo().physicalSize; }
        }

        /// <summary>
        /// Gets uncompressed size of the file. For zero-sized files returns zero.
        /// </summary>
        public long uncompressedSize
        {
            get { return GetFileInfo().size; }
        }

        /// <summary>
        /// Gets information about the file.
        /// </summary>
        /// <returns>File information structure.</returns>
        public X2FD.FileInfo GetFileInfo()
        {
            X2FD.FileInfo inf;

            X2FD.File.GetInfo(m_realName, out inf);

            return inf;
        }

        /// <summary>
        /// Initializes a new instance of HfsFile object.
        /// </summary>
        /// <param name="name">Virtual name of the file.</param>
        /// <param name="realName">Physical name (path) of the file.</param>
        public HfsFile(string name, string realName)
            : base(HfsNodeType.file)
        {
            this.name = name;
            m_realName = realName;
        }

        /// <summary>
        /// Opens the file using specified attributes.
        /// </summary>
        /// <param name="mode">Open mode.</param>
        /// <param name="disposition">Creation behavior.</param>
        /// <param name="type">Desired file type.</param>
        /// <returns>New file object.</returns>
        /// <exception cref="GALRALIX.X2Core.HFS.HfsReadonlyException">The file is readonly.</exception>
        /// <exception cref="GALRALIX.X2Core.HFS.HfsFixedStructureException">Directory structure cannot be changed.</exception>
        public X2FD.File Open(X2FD.OpenMode mode, X2FD.CreateDisposition disposition, X2FD.FileType type)
        {
            HfsConstraints st = constraints;

            // Only write mode is refused on a read-only tree, and only createNew counts as a
            // structure change.
            if (mode == X2FD.OpenMode.write && (st & HfsConstraints.readOnlyMask) != 0)
                throw new HfsReadonlyException();

            if (disposition == X2FD.CreateDisposition.createNew && (st & HfsConstraints.fixedStructure) != 0)
                throw new HfsFixedStructureException();

            return X2FD.File.Open(m_realName, mode, disposition, type);
        }

        /// <summary>
        /// Opens the file for reading and writing.
        /// </summary>
        /// <param name="disposition">Creation behavior.</param>
        /// <param name="type">Desired file type.</param>
        /// <returns>New file object.</returns>
        public X2FD.File OpenConvert(X2FD.CreateDisposition disposition,X2FD.FileType type)
        {
            HfsConstraints st = constraints;

            // Always refused on a read-only tree, since the file is opened for writing.
            if ((st & HfsConstraints.readOnlyMask) != 0)
                throw new HfsReadonlyException();

            if (disposition == X2FD.CreateDisposition.createNew && (st & HfsConstraints.fixedStructure) != 0)
                throw new HfsFixedStructureException();

            return X2FD.File.OpenConvert(m_realName, disposition, type);
        }

        /// <summary>
        /// Simple variant of Open method. Opens the file for reading. 
        /// Compression type is auto-determined from the file.
        /// </summary>
        /// <returns>New file object.</returns>
        public X2FD.File OpenRead()
        {
            return Open(X2FD.OpenMode.read, X2FD.CreateDisposition.openExisting, X2FD.FileType.auto);
        }

        /// <summary>
        /// Gets the modification time of the file in UTC.
        /// </summary>
        /// <returns>DateTime object.</returns>
        public DateTime GetModificationTimeUtc()
        {
            return GetFileInfo().GetModificationTimeUtc();
        }

        /// <summary>
        /// Gets the modification time of the file.
        /// </summary>
        /// <returns>Localized time.</returns>
        public DateTime GetModificationTime()
        {
            return GetFileInfo().GetModificationTime();
        }

        /// <summary>
        /// Callback for parent node rename notification. Used by parent node to 
        /// notify child nodes about changes.
        /// </summary>
        /// <param name="parentFullPath">New full path of the parent node. This path 
        /// is used as a base path for all child node operations.</param>
        internal override void OnParentRenameNotification(string parentFullPath)
        {
            //  On a parent rename we need to rename only physical location of file
            Rename(parentFullPath, this.name);
        }

        /// <summary>
        /// Renames the file using two paths: new parent and new name. Both these 
        /// parameters could be different from current values. This is internal 
        /// variant of the Rename method that should be used to rename the file a 
        /// with changed name and new parent.
        /// </summary>
        /// <param name="parentFullPath">Node full path to the new parent. Must be valid.</param>
        /// <param name="name">New name of the file.</param>
        void Rename(string parentFullPath, string name)
        {
            if ((constraints & HfsConstraints.fixedStructure) != 0)
                throw new HfsFixedStructureException();

            // The physical path is rebuilt from the parent's full path, so the physical location
            // follows the virtual one.
            string newPath = Combine(parentFullPath, name);
            // The physical rename happens first; if it throws, the name and path stay unchanged.
            X2FD.File.Rename(m_realName, newPath);
            m_realName = newPath;
            this.name = name;
        }

        /// <summary>
        /// Renames the file using new name. New name cannot have any directory 
        /// separators ('/' or '\'). To specify new parent for the file please 
        /// use HfsFileSystem::Move method.
        /// </summary>
        /// <param name="newName">New name of the file.</param>
        /// <exception cref="System.ArgumentNullException">newName is null.</exception>
        /// <exception cref="System.ArgumentException">newName is empty.</exception>
        /// <exception cref="GALRALIX.X2Core.HFS.HfsInvalidNodeNameException">newName is empty -or- newName is longer that 255 symbols -or- newName contains directory separators.</exception>
        public override void Rename(string newName)
        {
            HfsNode.CheckIsValidNodeName(newName);

            string oldpath = name;
            // parent is dereferenced here and below, so a file without a parent throws.
            Rename(parent.GetFullPath(), newName);
            // The parent moves the node to its new place in name order.
            parent.ChildRenamedNotification(this, oldpath);
        }

        internal void Delete()
        {
            // Physical delete only; HfsDirectory.Delete removes the node from the list afterwards.
            X2FD.File.Delete(m_realName);
        }
    }
}
