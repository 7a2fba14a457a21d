namespace CloudStoragePicker.CloudMe {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CloudStoragePicker.CloudMe.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static System.Drawing.Icon CLOUDME_ICO {
            get {
                object obj = ResourceManager.GetObject("CLOUDME_ICO", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static string CLOUDME_LONG_DESC {
            get {
                return ResourceManager.GetString("CLOUDME_LONG_DESC", resourceCulture);
            }
        }

        internal static string CLOUDME_SHORT_DESC {
            get {
                return ResourceManager.GetString("CLOUDME_SHORT_DESC", resourceCulture);
            }
        }

        internal static string DIALOGLOGIN_INVALID_USERNAME_OR_PASSWORD {
            get {
                return ResourceManager.GetString("DIALOGLOGIN_INVALID_USERNAME_OR_PASSWORD", resourceCulture);
            }
        }

        internal static string DIALOGLOGIN_REQUIRE_PASSWORD {
            get {
                return ResourceManager.GetString("DIALOGLOGIN_REQUIRE_PASSWORD", resourceCulture);
            }
        }

        internal static string DIALOGLOGIN_REQUIRE_USERNAME {
            get {
                return ResourceManager.GetString("DIALOGLOGIN_REQUIRE_USERNAME", resourceCulture);
            }
        }
    }
}
