namespace GALRALIX.X3E
{
    /// <summary>An exception thrown when we open a chunk that is not already supported.</summary>
    public class DocumentNotSupportedException : System.ApplicationException
    {
        /// <summary>A default constructor.</summary>
        public DocumentNotSupportedException()
        {
        }
        /// <summary>A constructor that sets the mesage.</summary>
        public DocumentNotSupportedException(string mesage)
            : base(mesage)
        {
        }
    }

    /// <summary>An exception thrown when we open a chunk, whose version is not already supported.</summary>
    public class DocumentVersionNotSupportedException : DocumentNotSupportedException
    {
        /// <summary>A default constructor.</summary>
        public DocumentVersionNotSupportedException()
        {
        }
        /// <summary>A constructor that sets the message.</summary>
        public DocumentVersionNotSupportedException(string message)
            : base(message)
        {
        }
 

        /// <summary>Creates a new exception and sets its mesasge to a nice human readable message.</summary>
        public static DocumentVersionNotSupportedException Create(int currentVersion, int[] supportedVersions)
        {
            var vs = new System.Text.StringBuilder();

            // A null array throws here instead of producing a message.
            foreach (int v in supportedVersions)
                vs.AppendFormat("{0}, ", v);

            // Drop the trailing ", ". For example, {1, 2} becomes "1, 2". An empty array leaves
            // the list empty.
            if (vs.Length > 0)
                vs.Length = vs.Length - 2;

            // The message spans two lines: the rejected version, then the accepted ones.
            string msg = string.Format("The current document version is {0} which is not supported.\nSupported versions are: {1}.", currentVersion, vs);
            return new DocumentVersionNotSupportedException(msg);
        }
    }

    /// <summary>An exception thrown when the plugin is not found.</summary>
    public class PluginNotFoundException : System.ApplicationException
    {
        /// <summary>A default constructor.</summary>
        public PluginNotFoundException()
        {
        }

        /// <summary>A cosntructor that initializes the exceptions message, using the plugin ID..</summary>
        public PluginNotFoundException(string pluginID)
            : base(string.Format("Plugin {0} not found.", pluginID))
        {
        }
    }

    public class AbortSettingsCloseException : System.ApplicationException
    {
		public AbortSettingsCloseException()
		{
		}
		
        /// <summary>
        /// The message is passed through unchanged. No default text is supplied.
        /// </summary>
        public AbortSettingsCloseException(string message)
			: base(message)
        {
        }
    }
}
