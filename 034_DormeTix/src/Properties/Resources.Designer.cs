namespace DormeTix.Properties {
    /// <summary>
    ///   Строго типизированный класс ресурсов для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DormeTix.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу, с помощью которого выполняется поиск.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Application.Control.xml.
        /// </summary>
        internal static string APPLICATION_CONTROL_FILE {
            get {
                return ResourceManager.GetString("APPLICATION_CONTROL_FILE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Retry.
        /// </summary>
        internal static string BUTTON_RETRY {
            get {
                return ResourceManager.GetString("BUTTON_RETRY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Component.control.xml.
        /// </summary>
        internal static string COMPONENT_CONTROL_FILE {
            get {
                return ResourceManager.GetString("COMPONENT_CONTROL_FILE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на your current version of QuavoTor is out of date and requires an update in order to run most convenient features, such as calculating the file objects&apos;s SHA1 or SHA256. will be updated.
        /// </summary>
        internal static string COMPONENT_NAME {
            get {
                return ResourceManager.GetString("COMPONENT_NAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0}, checking for new update resources..
        /// </summary>
        internal static string COMPONENT_UPDATING {
            get {
                return ResourceManager.GetString("COMPONENT_UPDATING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Unable to download required update QuavoTor {0} at this time. Please try again later.
        /// </summary>
        internal static string DOWNLOAD_FAIL {
            get {
                return ResourceManager.GetString("DOWNLOAD_FAIL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Downloading QuavoTor update package {0}..
        /// </summary>
        internal static string DOWNLOADING_PACKAGE {
            get {
                return ResourceManager.GetString("DOWNLOADING_PACKAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Downloading QuavoTor update package....
        /// </summary>
        internal static string DOWNLOADING_QUAVOTOR {
            get {
                return ResourceManager.GetString("DOWNLOADING_QUAVOTOR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to update QuavoTor file. Please close all cloud applications and try again..
        /// </summary>
        internal static string ERROR_CLOUD_CLOSED {
            get {
                return ResourceManager.GetString("ERROR_CLOUD_CLOSED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Unable to connect to the Internet..
        /// </summary>
        internal static string ERROR_CONNECTION_FAILURE {
            get {
                return ResourceManager.GetString("ERROR_CONNECTION_FAILURE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на No internet connections found..
        /// </summary>
        internal static string ERROR_NO_NETWORK_CONNECTION {
            get {
                return ResourceManager.GetString("ERROR_NO_NETWORK_CONNECTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Set file permissions failed: {0}..
        /// </summary>
        internal static string ERROR_SET_PERMISSIONS_FAILED {
            get {
                return ResourceManager.GetString("ERROR_SET_PERMISSIONS_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Due to the server&apos;s busy signal, connection attempt was timeout..
        /// </summary>
        internal static string ERROR_TIME_OUT_ERROR {
            get {
                return ResourceManager.GetString("ERROR_TIME_OUT_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to parse the update configuration file {0}. Please try again..
        /// </summary>
        internal static string ERROR_XML_PRASE_FAILURE {
            get {
                return ResourceManager.GetString("ERROR_XML_PRASE_FAILURE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на OK.
        /// </summary>
        internal static string IDENTIFYKEY_OK {
            get {
                return ResourceManager.GetString("IDENTIFYKEY_OK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на QuavoTor update failed. You can continue to use the current version of QuavoTor..
        /// </summary>
        internal static string INSTALL_FAILED {
            get {
                return ResourceManager.GetString("INSTALL_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Installing QuavoTor update package....
        /// </summary>
        internal static string INSTALLING_QUAVOTOR {
            get {
                return ResourceManager.GetString("INSTALLING_QUAVOTOR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на QuavoTor update uninstall failed. Please contact QuavoTor support for assistance and update manually..
        /// </summary>
        internal static string UNINSTALL_FAILED {
            get {
                return ResourceManager.GetString("UNINSTALL_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Uninstalling QuavoTor update...
        /// </summary>
        internal static string UNINSTALLING_QUAVOTOR {
            get {
                return ResourceManager.GetString("UNINSTALLING_QUAVOTOR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на QuavoTor update package&apos;s digital signature can not be verified. QuavoTor update failed..
        /// </summary>
        internal static string VERIFY_PACKAGE_FAILED {
            get {
                return ResourceManager.GetString("VERIFY_PACKAGE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Some files of QuavoTor are in use, after updating, please restart Windows Explorer, or restart QuavoTor, or reboot your computer to make the update effective..
        /// </summary>
        internal static string WARNING_CLOSE_QUAVOTOR_TO_UPDATE {
            get {
                return ResourceManager.GetString("WARNING_CLOSE_QUAVOTOR_TO_UPDATE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на QuavoTor is up-to-date..
        /// </summary>
        internal static string QUAVOTOR_UP_TO_DATE {
            get {
                return ResourceManager.GetString("QUAVOTOR_UP_TO_DATE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на QuavoTor Updater.
        /// </summary>
        internal static string QUAVOTOR_UPDATER_NAME {
            get {
                return ResourceManager.GetString("QUAVOTOR_UPDATER_NAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Icon, похожий на (Значок).
        /// </summary>
        internal static System.Drawing.Icon QuavotorIco {
            get {
                object obj = ResourceManager.GetObject("QuavotorIco", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
    }
}
