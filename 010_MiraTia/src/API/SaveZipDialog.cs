/*
 * Offers two save-as-zip dialogs. ShowLocalAndCloudPicker wraps a picker for local or cloud
 * locations: it packs the folder, file and extension options into structures, shows a wait cursor,
 * and copies the path, name and control values back only on success. Show calls the native save
 * dialog through Misc.SaveAsZipDlg and gathers the file path and password through a per-call
 * collector. It then splits that path into folder and file, and it gives native code
 * CheckConversionHasSet to ask about conversion options.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using MiraTia;
using MiraTia.API;

namespace MiraTia.API
{
    public static class SaveZipDialog
    {
        public static bool ShowLocalAndCloudPicker(IntPtr windowsHandle, ref string folder, ref string file,
            string pickerExtensionOptions, ref string pickerExtensionControlValues, ref WzCloudItem4 item, string title, string filter, bool selectFolder = false)
        {
            // folder must not be null; file and the other references are passed on unchecked.
            if (folder == null)
                throw new ArgumentNullException();
            bool rval = SaveAsZipDlgWithCloud(windowsHandle, ref folder, ref file, pickerExtensionOptions, ref pickerExtensionControlValues, ref item, title, filter, selectFolder);
            return rval;
        }

        private static bool SaveAsZipDlgWithCloud(IntPtr hwnd, ref string folder, ref string file, string pickerExtensionOptions,
            ref string pickerExtensionControlValues, ref WzCloudItem4 item, string title, string filter, bool selectFolder)
        {
            // controlValues starts empty. After a successful dialog it holds the values the picker
            // extension reports, which go back to the caller through pickerExtensionControlValues.
            WzPickerExtensionOptions options = new WzPickerExtensionOptions { controlValues = String.Empty, pickerExtension = pickerExtensionOptions };
            WzPickerExtensionSavedFile result = new WzPickerExtensionSavedFile { name = file, path = folder };
            // The icon of this executable is handed to the dialog by handle and disposed when the
            // block ends, after the dialog has returned.
            using (var ico = Icon.ExtractAssociatedIcon(Process.GetCurrentProcess().MainModule.FileName))
            {
                Application.UseWaitCursor = true;
                Cursor.Current = Cursors.WaitCursor;
                bool rval = WXFLibApi.SaveAsZipDialogWithCloudPicker(hwnd, ref result, ref options, ico.Handle, ref item, title, filter, selectFolder);
                // On failure, folder, file and pickerExtensionControlValues keep the caller's
                // values.
                if (rval)
                {
                    pickerExtensionControlValues = options.controlValues;
                    folder = result.path;
                    file = result.name;
                }
                // The wait cursor is cleared whatever the dialog returned.
                Application.UseWaitCursor = false;
                Cursor.Current = Cursors.Default;
                return rval;
            }
        }

        /// <summary>
        /// Takes strings in pairs: the first call sets file, the second sets password, and then it
        /// flips back, so a third call would overwrite file.
        /// </summary>
        private class SaveZipDialogInfo
        {
            internal string file;
            internal string password;
            internal NativeMethods.StoreStringHandle callback;
            private bool isPassword;
            internal SaveZipDialogInfo()
            {
                callback = ShowZipDialogCallback;
                isPassword = false;
            }

            private int ShowZipDialogCallback(string s)
            {
                if (!isPassword)
                {
                    file = s;
                    isPassword = true;
                }
                else
                {
                    password = s;
                    isPassword = false;
                }
                return 1;
            }
        }

        public static bool Show(IntPtr windowHandle, ref string folder, ref string file, out string password, ref Compression compression, ref Encryption encryption, ref ConversionFlag conversionFlag)
        {
            if (folder == null)
                throw new ArgumentNullException();
            SaveZipDialogInfo fileInfo = new SaveZipDialogInfo();
            if (Misc.SaveAsZipDlg(windowHandle, folder, file, fileInfo.callback, ref encryption, ref compression, ref conversionFlag, CheckConversionHasSet))
            {
                // fileInfo.file is the full path; for "C:\docs\out.zip", folder becomes "C:\docs"
                // and file becomes "out.zip". If no path was reported, both Path methods return
                // null.
                folder = Path.GetDirectoryName(fileInfo.file);
                file = Path.GetFileName(fileInfo.file);
                password = fileInfo.password;
                return true;
            }
            else
            {
                // folder and file keep the caller's values on failure.
                password = null;
                return false;
            }

        }

        /// <summary>
        /// A method to show dialog wether set other conversion flag
        /// </summary>
        /// <param name="flag">current conversion flag</param>
        /// <param name="owner"></param>
        /// <returns>0 if not set other conversion 1 have set other conversion</returns>
        private static int CheckConversionHasSet(ConversionFlag flag, IntPtr owner)
        {
            // Flags other than the three below leave the result at 0 without showing anything.
            int result = 0;
            switch (flag)
            {
                case ConversionFlag.CONVERT_TO_PDF_SELECTED:
                    if (WXFLibApi.ShowConversionOptionWithoutSet(owner, ElviNixProviderIDs.SPID_DOC2PDF_TRANSFORM, ElviNixProviderCaps.SPC_TRANSFORM))
                    {
                        result = 1;
                    }
                    break;
                case ConversionFlag.WATERMARK_PDF_SELECTED:
                    if (WXFLibApi.ShowConversionOptionWithoutSet(owner, ElviNixProviderIDs.SPID_WATERMARK_TRANSFORM, ElviNixProviderCaps.SPC_TRANSFORM))
                    {
                        result = 1;
                    }
                    break;
                case ConversionFlag.REMOVE_PERSONAL_DATA_DISABLED:
                    if (WXFLibApi.ShowConversionOptionWithoutSet(owner, ElviNixProviderIDs.SPID_REMOVEPERSONALDATA_TRANSFORM, ElviNixProviderCaps.SPC_TRANSFORM))
                    {
                        result = 1;
                    }
                    break;
                default:
                    break;
            }
            return result;
        }
    }
}
