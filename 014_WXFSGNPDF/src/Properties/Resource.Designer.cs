namespace WXFSGNPDF.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WXFSGNPDF.Properties.Resource", typeof(Resource).Assembly);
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
        
        internal static string CONV_ERROR_OUT_OF_MEMORY {
            get {
                return ResourceManager.GetString("CONV_ERROR_OUT_OF_MEMORY", resourceCulture);
            }
        }
        
        internal static string ERROR_ALL_FILES_INVALID {
            get {
                return ResourceManager.GetString("ERROR_ALL_FILES_INVALID", resourceCulture);
            }
        }
        
        internal static string ERROR_CONVERSION {
            get {
                return ResourceManager.GetString("ERROR_CONVERSION", resourceCulture);
            }
        }
        
        internal static string ERROR_FILE {
            get {
                return ResourceManager.GetString("ERROR_FILE", resourceCulture);
            }
        }
        
        internal static string ERROR_FILEVERSION {
            get {
                return ResourceManager.GetString("ERROR_FILEVERSION", resourceCulture);
            }
        }
        
        internal static string ERROR_INIT {
            get {
                return ResourceManager.GetString("ERROR_INIT", resourceCulture);
            }
        }
        
        internal static string ERROR_NO_CERTIFICATE_SELECTED {
            get {
                return ResourceManager.GetString("ERROR_NO_CERTIFICATE_SELECTED", resourceCulture);
            }
        }
        
        internal static string ERROR_NO_CERTIFICATE_STORE_SELECTED {
            get {
                return ResourceManager.GetString("ERROR_NO_CERTIFICATE_STORE_SELECTED", resourceCulture);
            }
        }
        
        internal static string ERROR_PASSWORD_INCORRECT {
            get {
                return ResourceManager.GetString("ERROR_PASSWORD_INCORRECT", resourceCulture);
            }
        }
        
        internal static string ERROR_UNKNOWN {
            get {
                return ResourceManager.GetString("ERROR_UNKNOWN", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Icon EyeballDisable {
            get {
                object obj = ResourceManager.GetObject("EyeballDisable", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static global::System.Drawing.Icon EyeballEnable {
            get {
                object obj = ResourceManager.GetObject("EyeballEnable", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static string INFO_ENTER_PASSWORD {
            get {
                return ResourceManager.GetString("INFO_ENTER_PASSWORD", resourceCulture);
            }
        }
        
        internal static string INFO_SELECT_CERTIFICATE_STORE {
            get {
                return ResourceManager.GetString("INFO_SELECT_CERTIFICATE_STORE", resourceCulture);
            }
        }
        
        internal static string TASK_DIALOG_SIGN_NEW_CERTIFICATE {
            get {
                return ResourceManager.GetString("TASK_DIALOG_SIGN_NEW_CERTIFICATE", resourceCulture);
            }
        }
        
        internal static string TASK_DIALOG_SIGNED_WARNING {
            get {
                return ResourceManager.GetString("TASK_DIALOG_SIGNED_WARNING", resourceCulture);
            }
        }
        
        internal static string TASK_DIALOG_SKIP {
            get {
                return ResourceManager.GetString("TASK_DIALOG_SKIP", resourceCulture);
            }
        }
        
        internal static string TASK_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("TASK_DIALOG_TITLE", resourceCulture);
            }
        }
        
        internal static string TASK_DIALOG_VERIFICATION_CHECKE {
            get {
                return ResourceManager.GetString("TASK_DIALOG_VERIFICATION_CHECKE", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Icon QuavotorIco {
            get {
                object obj = ResourceManager.GetObject("QuavotorIco", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
    }
}
