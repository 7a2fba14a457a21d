/*
 * Exposes the assembly's embedded resources (localized strings, checkbox bitmaps in several sizes,
 * and icons) as static properties of one class. All of them share one ResourceManager, built on
 * first use for the resource set named DALTATEC.Properties.Resource. They also share one culture
 * field, which every lookup passes along. Each property looks its key up again on every read, so
 * setting Culture changes the results of later reads across all properties. A key absent from an
 * existing resource set yields null, and a stored entry of a type other than the property's makes
 * the cast throw.
 */
namespace DALTATEC.Properties {

    /// <summary>
    /// Strongly typed accessors for the options dialog's localized strings, checkbox bitmaps and
    /// icons, all read from the DALTATEC.Properties.Resource resource set in this assembly.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource {
        
        /// <summary>
        /// Cached manager; stays null until ResourceManager is first read, then holds the instance
        /// that every later lookup uses.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Culture handed to every lookup; while it is null, ResourceManager uses the thread's
        /// current UI culture, and a culture with no matching entry falls back through its parent
        /// cultures to the neutral resources.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// All members are static and no instance state exists, so an instance offers nothing
        /// beyond what the static properties already give.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Lazy creation: the first read builds the manager and later reads skip this
                // block. The null check and the assignment are separate steps, so two threads
                // reading at once may each build a manager; both point at the same resource set.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resource's full name, and the assembly
                    // must be the one that embeds it; a mismatch shows up as a
                    // MissingManifestResourceException on the first GetString or GetObject call,
                    // not here.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DALTATEC.Properties.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                // Shared by every property of the class; a value set here applies to all later
                // lookups on any thread until it is set again, and setting null restores the
                // UI-culture default.
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Checked bitmaps use keys ending in 16, 20, 24, 32, 40, 48, 64 and 80; the suffix is only
        /// part of the key, and nothing in this class chooses a size for the caller.
        /// </summary>
        internal static System.Drawing.Bitmap CheckBoxChecked16 {
            get {
                // The culture is read at call time, so changing Culture between two reads of this
                // property can return different bitmaps.
                object obj = ResourceManager.GetObject("CheckBoxChecked16", resourceCulture);
                // GetObject returns object; the cast yields null when the key is absent and throws
                // InvalidCastException if the stored entry is not a Bitmap.
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CheckBoxChecked20 {
            get {
                object obj = ResourceManager.GetObject("CheckBoxChecked20", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CheckBoxChecked24 {
            get {
                object obj = ResourceManager.GetObject("CheckBoxChecked24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CheckBoxChecked32 {
            get {
                object obj = ResourceManager.GetObject("CheckBoxChecked32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CheckBoxChecked40 {
            get {
                object obj = ResourceManager.GetObject("CheckBoxChecked40", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CheckBoxChecked48 {
            get {
                object obj = ResourceManager.GetObject("CheckBoxChecked48", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CheckBoxChecked64 {
            get {
                object obj = ResourceManager.GetObject("CheckBoxChecked64", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CheckBoxChecked80 {
            get {
                object obj = ResourceManager.GetObject("CheckBoxChecked80", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// The unchecked set mirrors the checked set key for key, with Unchecked in place of
        /// Checked; a size added to one set has no counterpart in the other until an entry and a
        /// property are added there as well.
        /// </summary>
        internal static System.Drawing.Bitmap CheckBoxUnchecked16 {
            get {
                object obj = ResourceManager.GetObject("CheckBoxUnchecked16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CheckBoxUnchecked20 {
            get {
                object obj = ResourceManager.GetObject("CheckBoxUnchecked20", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CheckBoxUnchecked24 {
            get {
                object obj = ResourceManager.GetObject("CheckBoxUnchecked24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CheckBoxUnchecked32 {
            get {
                object obj = ResourceManager.GetObject("CheckBoxUnchecked32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CheckBoxUnchecked40 {
            get {
                object obj = ResourceManager.GetObject("CheckBoxUnchecked40", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CheckBoxUnchecked48 {
            get {
                object obj = ResourceManager.GetObject("CheckBoxUnchecked48", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CheckBoxUnchecked64 {
            get {
                object obj = ResourceManager.GetObject("CheckBoxUnchecked64", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CheckBoxUnchecked80 {
            get {
                object obj = ResourceManager.GetObject("CheckBoxUnchecked80", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// String properties call GetString, which returns the text for the current Culture, falls
        /// back to the neutral text, and returns null when no entry with this key exists.
        /// </summary>
        internal static string DEFAULT_CONTENT_NAME {
            get {
                return ResourceManager.GetString("DEFAULT_CONTENT_NAME", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is matched exactly and case-sensitively, spelling as it stands; renaming the
        /// property leaves the lookup key unchanged, and editing the key needs a resource entry
        /// with the same new name.
        /// </summary>
        internal static string ERROP_EMPTY_NAME {
            get {
                return ResourceManager.GetString("ERROP_EMPTY_NAME", resourceCulture);
            }
        }
        
        /// <summary>
        /// Only the lookup happens here; any placeholders in the text are left for the caller to
        /// fill.
        /// </summary>
        internal static string ERROR_ALL_FILES_INVALID {
            get {
                return ResourceManager.GetString("ERROR_ALL_FILES_INVALID", resourceCulture);
            }
        }
        
        internal static string ERROR_COMBINE_FAIL {
            get {
                return ResourceManager.GetString("ERROR_COMBINE_FAIL", resourceCulture);
            }
        }
        
        internal static string ERROR_CONVERSION {
            get {
                return ResourceManager.GetString("ERROR_CONVERSION", resourceCulture);
            }
        }
        
        internal static string ERROR_DESTINATION_FOLDE_NOT_EXIST {
            get {
                return ResourceManager.GetString("ERROR_DESTINATION_FOLDE_NOT_EXIST", resourceCulture);
            }
        }
        
        internal static string ERROR_FILE {
            get {
                return ResourceManager.GetString("ERROR_FILE", resourceCulture);
            }
        }
        
        internal static string ERROR_FILE_CONFLICT {
            get {
                return ResourceManager.GetString("ERROR_FILE_CONFLICT", resourceCulture);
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
        
        internal static string ERROR_INVALID_FILE_NAME {
            get {
                return ResourceManager.GetString("ERROR_INVALID_FILE_NAME", resourceCulture);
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
        
        internal static string ERROR_NO_EXTENSIONS {
            get {
                return ResourceManager.GetString("ERROR_NO_EXTENSIONS", resourceCulture);
            }
        }
        
        internal static string ERROR_OUT_OF_MEMORY {
            get {
                return ResourceManager.GetString("ERROR_OUT_OF_MEMORY", resourceCulture);
            }
        }
        
        internal static string ERROR_PASSWORD_INCORRECT {
            get {
                return ResourceManager.GetString("ERROR_PASSWORD_INCORRECT", resourceCulture);
            }
        }
        
        internal static string ERROR_PATH_TOOL_LONG_WITH_NAME {
            get {
                return ResourceManager.GetString("ERROR_PATH_TOOL_LONG_WITH_NAME", resourceCulture);
            }
        }
        
        internal static string ERROR_SIGN_FAIL {
            get {
                return ResourceManager.GetString("ERROR_SIGN_FAIL", resourceCulture);
            }
        }
        
        /// <summary>
        /// No fallback text exists in code: if the resources lack this key for every culture in the
        /// fallback chain, the caller receives null.
        /// </summary>
        internal static string ERROR_UNKNOWN {
            get {
                return ResourceManager.GetString("ERROR_UNKNOWN", resourceCulture);
            }
        }
        
        /// <summary>
        /// Icon properties cast to Icon rather than Bitmap; an entry stored as a bitmap under these
        /// keys would make the cast throw.
        /// </summary>
        internal static System.Drawing.Icon EyeballDisable {
            get {
                object obj = ResourceManager.GetObject("EyeballDisable", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        /// EyeballEnable and EyeballDisable are separate keys; this class does not tie them
        /// together, so which one is shown is decided by callers.
        /// </summary>
        internal static System.Drawing.Icon EyeballEnable {
            get {
                object obj = ResourceManager.GetObject("EyeballEnable", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        /// The string properties from here on follow the same GetString pattern with the shared
        /// culture; only the key differs.
        /// </summary>
        internal static string IDENTIFYKEY_OK {
            get {
                return ResourceManager.GetString("IDENTIFYKEY_OK", resourceCulture);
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
        
        internal static string OPEN_PICKER_BUTTON_TEXT {
            get {
                return ResourceManager.GetString("OPEN_PICKER_BUTTON_TEXT", resourceCulture);
            }
        }
        
        internal static string OPEN_PICKER_TITLE {
            get {
                return ResourceManager.GetString("OPEN_PICKER_TITLE", resourceCulture);
            }
        }
        
        internal static string SAVE_PICKER_BUTTON_TEXT {
            get {
                return ResourceManager.GetString("SAVE_PICKER_BUTTON_TEXT", resourceCulture);
            }
        }
        
        internal static string SAVE_PICKER_TITLE {
            get {
                return ResourceManager.GetString("SAVE_PICKER_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each TASK_DIALOG_ key is an independent entry; any grouping of them into one dialog
        /// happens outside this class.
        /// </summary>
        internal static string TASK_DIALOG_CANCEL {
            get {
                return ResourceManager.GetString("TASK_DIALOG_CANCEL", resourceCulture);
            }
        }
        
        internal static string TASK_DIALOG_FILE_NOT_EXIST {
            get {
                return ResourceManager.GetString("TASK_DIALOG_FILE_NOT_EXIST", resourceCulture);
            }
        }
        
        internal static string TASK_DIALOG_IGNORE_NOT_EXIST_FILES {
            get {
                return ResourceManager.GetString("TASK_DIALOG_IGNORE_NOT_EXIST_FILES", resourceCulture);
            }
        }
        
        internal static string TASK_DIALOG_INVALID_FILE_CONTENT {
            get {
                return ResourceManager.GetString("TASK_DIALOG_INVALID_FILE_CONTENT", resourceCulture);
            }
        }
        
        internal static string TASK_DIALOG_INVALID_FILE_IGNORE {
            get {
                return ResourceManager.GetString("TASK_DIALOG_INVALID_FILE_IGNORE", resourceCulture);
            }
        }
        
        internal static string TASK_DIALOG_NOT_SIGN_NEW_FILE {
            get {
                return ResourceManager.GetString("TASK_DIALOG_NOT_SIGN_NEW_FILE", resourceCulture);
            }
        }
        
        internal static string TASK_DIALOG_SIGN_CONTENT {
            get {
                return ResourceManager.GetString("TASK_DIALOG_SIGN_CONTENT", resourceCulture);
            }
        }
        
        internal static string TASK_DIALOG_SIGN_NEW_FILE {
            get {
                return ResourceManager.GetString("TASK_DIALOG_SIGN_NEW_FILE", resourceCulture);
            }
        }
        
        internal static string TASK_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("TASK_DIALOG_TITLE", resourceCulture);
            }
        }
        
        internal static string WARNING_CERTIFICATE_NOT_EXIST_OR_INVALID {
            get {
                return ResourceManager.GetString("WARNING_CERTIFICATE_NOT_EXIST_OR_INVALID", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like the other icons, this returns null when the key is missing and the neutral
        /// resources exist.
        /// </summary>
        internal static System.Drawing.Icon QuavotorIco {
            get {
                object obj = ResourceManager.GetObject("QuavotorIco", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
    }
}
