namespace GALRALIX.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("GALRALIX.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static System.Drawing.Bitmap small_close {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("small_close", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap small_close_focus {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("small_close_focus", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap small_close_clicked {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("small_close_clicked", resourceCulture))); }
        }

        internal static System.Drawing.Icon TextViewer {
            get { return ((System.Drawing.Icon)(ResourceManager.GetObject("TextViewer", resourceCulture))); }
        }

        internal static System.Drawing.Icon preferences {
            get { return ((System.Drawing.Icon)(ResourceManager.GetObject("preferences", resourceCulture))); }
        }

        internal static System.Drawing.Icon catalog {
            get { return ((System.Drawing.Icon)(ResourceManager.GetObject("catalog", resourceCulture))); }
        }
    }
}
