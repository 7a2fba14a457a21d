/*
 * Holds the constants and native entry points used for PDF signing: a picker GUID, the picker
 * locations to show, and one import of GetWindowsCertStoreFile from each of a 32-bit and a 64-bit
 * library.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.V250.WPFUI.View;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.ActionPane
{
    public class SignPDFHelper
    {
        public const string selectPickerGUID = "{95643B2B-29AF-3A30-BA2E-AB2410D5AB26}";
        /// <summary>
        /// Combines the four locations as bit flags.
        /// </summary>
        public const PickerDisplayLocations pickerDisplayLocations = PickerDisplayLocations.WzOpenSignaturePhysical | PickerDisplayLocations.WzSignaturePhysical | PickerDisplayLocations.WzSignatureRecentlyUsed | PickerDisplayLocations.WzSignatureWindowsCertStore;

        /// <summary>
        /// Both imports bind the same entry point and differ only in the library they load. Strings
        /// are marshaled as UTF-16, and each StringBuilder is followed by a length argument.
        /// </summary>
        [DllImport("WzWXFsgnpdf32.dll", EntryPoint = "GetWindowsCertStoreFile", CharSet = CharSet.Unicode)]
        public static extern bool GetWindowsCertStoreFile32(IntPtr owner, StringBuilder issuer, int issuerLength, StringBuilder store, int storeLength, StringBuilder serial, int serialLength);

        [DllImport("WzWXFsgnpdf64.dll", EntryPoint = "GetWindowsCertStoreFile", CharSet = CharSet.Unicode)]
        public static extern bool GetWindowsCertStoreFile64(IntPtr owner, StringBuilder issuer, int issuerLength, StringBuilder store, int storeLength, StringBuilder serial, int serialLength);
    }
}
