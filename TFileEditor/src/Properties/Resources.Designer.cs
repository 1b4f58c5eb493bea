namespace GALRALIX.X3E.TFileEditor.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        internal Resources() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("GALRALIX.X3E.TFileEditor.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Drawing.Icon TEditor {
            get { return ((System.Drawing.Icon)(ResourceManager.GetObject("TEditor"))); }
        }

        internal static System.Drawing.Icon TEditor_document {
            get { return ((System.Drawing.Icon)(ResourceManager.GetObject("TEditor_document"))); }
        }

        internal static System.Drawing.Icon delete {
            get { return ((System.Drawing.Icon)(ResourceManager.GetObject("delete"))); }
        }

        internal static System.Drawing.Bitmap bullet {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("bullet"))); }
        }

        internal static byte[] about {
            get { return ((byte[])(ResourceManager.GetObject("about"))); }
        }
    }
}
