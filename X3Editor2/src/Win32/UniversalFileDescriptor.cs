using System;
using System.IO;

namespace GALRALIX.Win32
{
    /// <summary>
    /// Describes a file that comes either from a file name or from a data object.
    /// </summary>
    public class UniversalFileDescriptor : IDisposable
    {
        /// <summary>
        /// Retrieves the data object that holds the file contents.
        /// </summary>
        /// <returns>EnhancedDataObject object.</returns>
        public delegate EnhancedDataObject RetrieveDataObjectHandler();

        protected Stream m_stream;
        protected EnhancedDataObject dataObject;
        protected RetrieveDataObjectHandler m_retrieveDataObjectCallback;

        /// <summary>
        /// Gets the file name.
        /// </summary>
        public string fileName { get; protected set; }

        /// <summary>
        /// Gets the file descriptor of the data object.
        /// </summary>
        public EnhancedDataObject.FileDescriptor descriptor { get; protected set; }

        /// <summary>
        /// Creates an empty instance of UniversalFileDescriptor class.
        /// </summary>
        public UniversalFileDescriptor()
        {
        }

        /// <summary>
        /// Creates a copy of another descriptor.
        /// </summary>
        /// <param name="b">Descriptor to copy.</param>
        public UniversalFileDescriptor(UniversalFileDescriptor b)
        {
            // The stream is shared by reference, so disposing either descriptor closes it for
            // both.
            dataObject = b.dataObject;
            descriptor = b.descriptor;
            fileName = b.fileName;
            m_stream = b.m_stream;
            m_retrieveDataObjectCallback = b.m_retrieveDataObjectCallback;
        }

        /// <summary>
        /// Creates a new instance of UniversalFileDescriptor class.
        /// </summary>
        /// <param name="fileName">File name.</param>
        public UniversalFileDescriptor(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// Creates a new instance of UniversalFileDescriptor class.
        /// </summary>
        /// <param name="desc">File descriptor.</param>
        /// <param name="dataObject">Data object that holds the file.</param>
        public UniversalFileDescriptor(EnhancedDataObject.FileDescriptor desc, EnhancedDataObject dataObject)
        {
            descriptor = desc;
            this.dataObject = dataObject;
        }

        /// <summary>
        /// Creates a new instance of UniversalFileDescriptor class.
        /// </summary>
        /// <param name="desc">File descriptor.</param>
        /// <param name="callback">Callback that provides the data object on demand.</param>
        public UniversalFileDescriptor(EnhancedDataObject.FileDescriptor desc, RetrieveDataObjectHandler callback)
        {
            descriptor = desc;
            m_retrieveDataObjectCallback = callback;
        }

        /// <summary>
        /// Closes the opened stream.
        /// </summary>
        public void Dispose()
        {
            // Clearing the field makes repeated Dispose calls harmless and lets OpenStream fetch a
            // fresh stream afterwards.
            if (m_stream != null) m_stream.Close();
            m_stream = null;
        }

        /// <summary>
        /// Opens the file contents stream from the data object.
        /// </summary>
        /// <returns>Stream object.</returns>
        public Stream OpenStream()
        {
            // Instances built from a file name alone have no descriptor, so this method refuses
            // them.
            if (descriptor == null)
                throw new InvalidOperationException("Descriptor is not set.");

            // The stream is opened once and cached. Later calls return the same object, so all
            // callers share its read position until Dispose clears it.
            if (m_stream == null)
            {
                // The callback runs only while no data object is held, and its result is kept for
                // later opens.
                if (dataObject == null)
                    dataObject = m_retrieveDataObjectCallback();

                m_stream = dataObject.GetData(descriptor);
            }

            return m_stream;
        }
    }
}
