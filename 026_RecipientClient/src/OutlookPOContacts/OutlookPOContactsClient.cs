/*
 * Outlook PO contacts client whose service comes from the Outlook PO contacts service factory. Its
 * static check reads the registered Outlook path from the machine registry. The path is accepted
 * only when the file is outlook.exe inside a folder named office followed by a version number of
 * at least 14. The result, a message and the path come back through the return value and out
 * parameters. Any registry or parsing failure counts as unsupported.
 */
using System;
using Microsoft.Win32;
using System.IO;

namespace RecipientClient.OutlookPOContacts
{
    public class OutlookPOContactsClient : Client
    {
        public OutlookPOContactsClient(int id, string name, Microsoft.Win32.RegistryKey regKey, Microsoft.Win32.RegistryKey globalKey) :
            base (id, name, Resources.OUTLOOKPOCONTACTS_SHORT_DESC, Resources.OUTLOOKPOCONTACTS_LONG_DESC, Resources.OUTLOOKPOCONTACTS_ICO, regKey, globalKey)
        { }

        /// <summary>
        /// Check if install support Msoutlook.
        /// </summary>
        /// <param name="message">Output unsupport message.</param>
        /// <param name="outlookPath">Output outlook installation path.</param>
        /// <returns>Check if Install supported Msoutlook.</returns>
        public static bool IsInstallSupportedOutlook(out string message, out string outlookPath)
        {
            bool installSupportedOutlook = false;
            string installedOutlookPath = string.Empty;
            try
            {
                // The default value of this App Paths key holds the full path of the registered
                // OUTLOOK.EXE; a missing key gives null and leaves the result false.
                using (RegistryKey outlookRegistryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\OUTLOOK.EXE"))
                {
                    if (outlookRegistryKey != null)
                    {
                        installedOutlookPath = outlookRegistryKey.GetValue(null) as string;
                        if (!string.IsNullOrEmpty(installedOutlookPath))
                        {
                            string fileName = Path.GetFileName(installedOutlookPath);
                            string folderName = Directory.GetParent(installedOutlookPath).Name;
                            // For a path ending in Office16\OUTLOOK.EXE, both case-insensitive
                            // checks pass, and stripping "office" leaves 16, which is then tested
                            // against the minimum. A suffix that is not a number makes
                            // Convert.ToInt32 throw, and the catch below turns that into false.
                            if (fileName.Equals("outlook.exe", StringComparison.CurrentCultureIgnoreCase) && folderName.StartsWith("office", StringComparison.CurrentCultureIgnoreCase))
                            {
                                // Get msoffice version from folder name.
                                installSupportedOutlook = IsSupportedOutlookVersion(Convert.ToInt32(folderName.Substring("office".Length)));
                            }
                        }
                    }
                }
            }
            // Hide exceptions if read registry key or parse office version fail.
            catch (Exception)
            {
                // Hide exceptions.
            }

            // On failure the path is reported as empty even if one was read, so a caller only gets
            // a path together with true.
            if (!installSupportedOutlook)
            {
                message = Resources.OUTLOOKPOCONTACTS_OUTLOOK_UNAVILIABLE;
                outlookPath = string.Empty;
            }
            else
            {
                message = string.Empty;
                outlookPath = installedOutlookPath;
            }

            return installSupportedOutlook;
        }

        /// <summary>
        /// Msoffice version 2010 or above is supported.
        /// </summary>
        /// <param name="version">MsOffice version.</param>
        /// <returns>Check if office version is supported.</returns>
        private static bool IsSupportedOutlookVersion(int version)
        {
            // 14 is the lowest accepted number, so 16 passes and 12 fails.
            return version >= 14;
        }

        protected override RecipientService.IRecipientService CreateService(CloudStorageService.IAuthHandler handler)
        {
            return RecipientService.OutlookPOContacts.ServiceFactory.Create(handler);
        }
    }
}
