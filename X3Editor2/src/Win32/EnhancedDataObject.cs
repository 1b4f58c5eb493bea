using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace GALRALIX.Win32
{
    /// <summary>
    /// Data object that carries virtual files (FileGroupDescriptor + FileContents) whose descriptors and
    /// contents are produced on demand by callbacks, in managed memory (within this process).
    /// </summary>
    public class EnhancedDataObject : DataObject
    {
        /// <summary>
        /// Describes one virtual file.
        /// </summary>
        public class FileDescriptor
        {
            public string FileName { get; set; }
            public DateTime CreationTime { get; set; }
            public DateTime ModificationTime { get; set; }
            public DateTime AccessTime { get; set; }
            public long Size { get; set; }
            public FileAttributes Attributes { get; set; }
            public int Flags { get; set; }

            public FileDescriptor()
            {
            }

            public FileDescriptor(string name, DateTime created, DateTime written, DateTime accessed, long size, FileAttributes attributes, int flags)
            {
                FileName = name;
                CreationTime = created;
                ModificationTime = written;
                AccessTime = accessed;
                Size = size;
                Attributes = attributes;
                Flags = flags;
            }
        }

        public delegate Stream RetrieveDataHandler(EnhancedDataObject dataObject, UserFileDescriptor descriptor);
        public delegate IList<UserFileDescriptor> RetrieveFileDescriptorsHandler(EnhancedDataObject dataObject);

        /// <summary>
        /// A file descriptor whose contents are returned by a callback of the source.
        /// </summary>
        public class UserFileDescriptor : FileDescriptor
        {
            public RetrieveDataHandler RetrieveDataCallback { get; set; }
        }

        private IDataObject m_source;
        private RetrieveFileDescriptorsHandler m_retrieveDescriptors;
        private FileDescriptor[] m_descriptors;

        public EnhancedDataObject()
        {
        }

        /// <summary>
        /// Wraps another data object (a drop or the clipboard).
        /// </summary>
        public EnhancedDataObject(IDataObject data)
        {
            m_source = data;
        }

        /// <summary>
        /// Sets the callback that lists the virtual files when a target asks for them.
        /// </summary>
        public void SetData(RetrieveFileDescriptorsHandler handler)
        {
            m_retrieveDescriptors = handler;
            // Drops descriptors cached from the previous callback.
            m_descriptors = null;
        }

        private static bool IsVirtualFileFormat(string format)
        {
            return format == DataFormatEx.FileGroupDescriptor || format == DataFormatEx.FileGroupDescriptorW || format == DataFormatEx.FileContents;
        }

        public override bool GetDataPresent(string format, bool autoConvert)
        {
            // The virtual file formats are claimed as soon as a callback is set, without asking
            // the wrapped object.
            if (m_retrieveDescriptors != null && IsVirtualFileFormat(format))
                return true;
            return m_source != null ? m_source.GetDataPresent(format, autoConvert) : base.GetDataPresent(format, autoConvert);
        }

        public override string[] GetFormats(bool autoConvert)
        {
            var formats = m_source != null ? m_source.GetFormats(autoConvert) : base.GetFormats(autoConvert);
            if (m_retrieveDescriptors == null)
                return formats;
            // Union drops formats the source already lists.
            return formats.Union(new string[] { DataFormatEx.FileGroupDescriptorW, DataFormatEx.FileGroupDescriptor, DataFormatEx.FileContents }).ToArray();
        }

        /// <summary>
        /// For FileGroupDescriptor(W) returns FileDescriptor[].
        /// </summary>
        public override object GetData(string format, bool autoConvert)
        {
            // Only the descriptor formats: the ANSI and the wide name return the same managed
            // array. FileContents falls through; contents come from GetData(FileDescriptor).
            if (m_retrieveDescriptors != null && format != DataFormatEx.FileContents && IsVirtualFileFormat(format))
            {
                // The callback runs once; the array is reused until SetData sets a new one. A null
                // list makes ToArray throw ArgumentNullException.
                if (m_descriptors == null)
                    m_descriptors = m_retrieveDescriptors(this).ToArray<FileDescriptor>();
                return m_descriptors;
            }
            // When wrapping, every other format comes from the wrapped object, not from data set
            // on this one.
            return m_source != null ? m_source.GetData(format, autoConvert) : base.GetData(format, autoConvert);
        }

        /// <summary>
        /// Opens the contents of one virtual file.
        /// </summary>
        public Stream GetData(FileDescriptor descriptor)
        {
            // Only descriptors carrying their own callback have contents; any other descriptor
            // throws.
            var userDescriptor = descriptor as UserFileDescriptor;
            if (userDescriptor == null || userDescriptor.RetrieveDataCallback == null)
                throw new NotSupportedException(string.Format("The contents of '{0}' are not available.", descriptor.FileName));
            return userDescriptor.RetrieveDataCallback(this, userDescriptor);
        }
    }
}
