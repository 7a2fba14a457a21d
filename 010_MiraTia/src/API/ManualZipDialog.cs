/*
 * Shows a native dialog for building a zip by hand and turns the strings it reports back into
 * managed values. Show maps the encryption flag to an enum and passes a fresh collector's callback
 * to the 32-bit or 64-bit native entry point. On success it copies the collected zip name,
 * password, path and file list out to the caller. On failure only the out parameters are set, all
 * to null.
 */
using System;
using System.Collections.Generic;
using MiraTia;
using MiraTia.API;

namespace MiraTia.API
{
    public static class ManualZipDialog
    {
        /// <summary>
        /// Collects strings from the native dialog by position: the first is the zip, the second
        /// the password, the third the path, and every later one a file. For the calls "a.zip",
        /// "pw", "C:\out", "x.txt", "y.txt", files ends up holding x.txt and y.txt.
        /// </summary>
        private class ManualZipDialogInfo
        {
            internal string zip;
            internal string password;
            internal string path;
            internal List<string> files;
            /// <summary>
            /// The delegate is held in this field, so the collector object that Show keeps alive
            /// across the native call also keeps a reference to it.
            /// </summary>
            internal NativeMethods.StoreStringHandle callback;
            private enum StoreStringState
            {
                ZIP,
                PASSWORD,
                PATH,
                FILES
            }

            private StoreStringState state;

            public ManualZipDialogInfo()
            {
                files = new List<string>();
                callback = ShowZipDialogCallback;
                state = StoreStringState.ZIP;
            }

            private int ShowZipDialogCallback(string s)
            {
                switch (state)
                {
                    case StoreStringState.ZIP:
                        zip = s;
                        state = StoreStringState.PASSWORD;
                        break;
                    case StoreStringState.PASSWORD:
                        password = s;
                        state = StoreStringState.PATH;
                        break;
                    case StoreStringState.PATH:
                        path = s;
                        state = StoreStringState.FILES;
                        break;
                    default:
                        files.Add(s);
                        break;
                }

                return 1;
            }
        }

        private static bool ManualZipNewDlg(IntPtr windowHandle, string path, string ext, NativeMethods.StoreStringHandle pfn, ref Encryption encryption, ref bool nameFromDate, ref Compression compression)
        {
            return NativeMethods.Is32Bit() ?
                NativeMethods.ManualZipNewDlg32(windowHandle, path, ext, pfn, ref encryption, ref nameFromDate, ref compression) :
                NativeMethods.ManualZipNewDlg64(windowHandle, path, ext, pfn, ref encryption, ref nameFromDate, ref compression);
        }

        public static bool Show(IntPtr windowHandle, ref string path, string ext, out string zip, out string password, out string[] files, ref bool encryption, ref bool nameFromDate, ref Compression compression)
        {
            var info = new ManualZipDialogInfo();
            // Only two methods go in: AES-256 when the flag is true, none when it is false.
            Encryption encOption = encryption ? Encryption.CRYPT_AES_256 : Encryption.CRYPT_NONE;
            if (ManualZipNewDlg(windowHandle, path, ext, info.callback, ref encOption, ref nameFromDate, ref compression))
            {
                // Any nonzero method the dialog reports back counts as encrypted. On failure this
                // line is skipped, so the caller's flag stays unchanged.
                encryption = encOption != 0;
                zip = info.zip;
                password = info.password;
                path = info.path;
                // Empty when the dialog reported no more than three strings.
                files = info.files.ToArray();
                return true;
            }
            else
            {
                // The caller's path is left as it was passed in.
                zip = null;
                password = null;
                files = null;
                return false;
            }
        }
    }
}
