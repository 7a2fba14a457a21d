/*
 * A COM-visible service that a host drives step by step: InitLicense, SetSourceFile to choose a
 * converter for the file, SetCertFile, and then Transform to process the file. State carries
 * between these calls in fields: the shared transParam, the converter, and errorNum. Methods that
 * fail return false and record an ErrorNum, which GetErrorCode and GetErrorDescription report;
 * errorNum keeps its value until a later failure overwrites it. Transform runs DoTransform on a
 * dedicated STA thread, waits for it to finish, and the host window stays disabled during the run.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using WXFSGNPDF.ConvertUtil;
using WXFSGNPDF.Properties;
// using WXFSGNPDF.SgnPDFDlg.Const; (that namespace is not in the repo, and nothing here uses it)
using WXFSGNPDF.SgnPDFDlg.Utils;
using WXFSGNPDF.SgnPDFDlg.View;
using Aspose.Pdf;
using System.IO;
using System.Threading;
using System.Collections.Generic;

namespace WXFSGNPDF
{
    [ComVisible(true)]
    [Guid("BEE0D215-52D3-4D92-BDD7-4E8668AC546C")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(WXFSGNPDFInterface))]
    public class WXFSGNPDFService : WXFSGNPDFInterface
    {
        /// <summary>
        /// The enum order sets the integer codes returned by GetErrorCode: NONE is 0 and
        /// PASSWORDERROR is 7.
        /// </summary>
        internal enum ErrorNum { NONE, INITERROR, FILEERROR, CONVERTERROR, FILEVERSIONERROR, FILELESSNUMERROR, CERTIFICATEERROR, PASSWORDERROR }

        private IConvert convert;
        private ErrorNum errorNum;
        private string srcFileName=string.Empty;
        TransParam transParam = new TransParam();
        private bool transResult = true;
        private bool isSkipSignedFile;
        private bool verificationChecked;
        private Thread transThread;
        private TaskDialogChoice _taskDialogChoice;
        private ConversionErrorNum convErrorNum;
        private System.Globalization.CultureInfo callerUICulture;

        public static List<string> PdfPasswords = new List<string>();
        public WXFSGNPDFService()
        {
            
        }

        #region WXFSGNPDFInterface Members

        /// <summary>
        /// Any exception is swallowed, including the one thrown when no Transform has run yet and
        /// transThread is still null.
        /// </summary>
        public void Abort() 
        {
            try
            {
                transThread.Abort();
            }
            catch
            {
            }
        }

        public int GetErrorCode()
        {
            return (int)errorNum;

        }

        public string GetErrorDescription()
        {
            switch (errorNum)
            {
                case ErrorNum.INITERROR:
                    return Resource.ERROR_INIT;
                case ErrorNum.FILEERROR:
                    return Resource.ERROR_FILE;
                case ErrorNum.FILEVERSIONERROR:
                    return Resource.ERROR_FILEVERSION;
                case ErrorNum.CONVERTERROR:
                    // Out-of-memory gets its own message; both messages name the source file.
                    if (convErrorNum == (ConversionErrorNum.OUT_OF_MEMORY))
                    {
                        return string.Format(Resource.CONV_ERROR_OUT_OF_MEMORY,srcFileName);
                    }
                    else
                    {
                        return string.Format(Resource.ERROR_CONVERSION, srcFileName);

                    }
                case ErrorNum.FILELESSNUMERROR:
                    return Resource.ERROR_ALL_FILES_INVALID;
                case ErrorNum.CERTIFICATEERROR:
                    return Resource.ERROR_NO_CERTIFICATE_SELECTED;
                case ErrorNum.PASSWORDERROR:
                    return Resource.ERROR_PASSWORD_INCORRECT;
                default:
                    return Resource.ERROR_UNKNOWN;
            }
        }

        public bool InitLicense()
        {
            if (!License.Init())
            {
                errorNum = ErrorNum.INITERROR;
                return false;
            }

            return true;
        }

        public bool SetSourceFile(IntPtr parent, string sourceFile)
        {
            try
            {
                transParam.ParentOwner = parent;
                convert = ConvertFactory.CreateConvertion(sourceFile,transParam);
                // A true result from CheckDocument is treated as failure and reported as
                // FILELESSNUMERROR.
                if (convert.CheckDocument())
                {
                    errorNum = ErrorNum.FILELESSNUMERROR;
                    return false;
                }
                // The output path defaults to the source path.
                transParam.OutputFile = sourceFile;
                // Keeps the text after the last backslash, e.g. "C:\in\a.docx" gives "a.docx";
                // with no backslash, LastIndexOf returns -1, so the whole string is kept.
                srcFileName = sourceFile.Substring(sourceFile.LastIndexOf(@"\") + 1);
            }
            catch (NotSupportedException)
            {
                // A NotSupportedException from the factory or from CheckDocument maps to
                // FILEVERSIONERROR; any other exception maps to FILEERROR.
                errorNum = ErrorNum.FILEVERSIONERROR;
                return false;
            }
            catch (Exception)
            {
                errorNum = ErrorNum.FILEERROR;
                return false;
            }
            return true;
        }

        public bool Transform(string password, string reason, string location)
        {
            try
            {
                transParam.Password = password;
                transParam.Reason = reason;
                transParam.SignLocation = location;

                callerUICulture = Thread.CurrentThread.CurrentUICulture;
                // An STA thread is required for WPF windows such as the password dialog. Join
                // blocks the caller, so Transform returns only after DoTransform has finished.
                transThread = new Thread(DoTransform) { IsBackground = true };
                transThread.SetApartmentState(ApartmentState.STA);
                transThread.Start(transParam);
                transThread.Join();
            }
            catch (Exception)
            {
                // A failure to start or join the thread is reported as INITERROR.
                errorNum = ErrorNum.INITERROR;
                this.transResult = false;
            }
            // A rejected or skipped file leaves transResult true.
            // IsFileSkiped tells the two cases apart.
            return transResult;
        }

        public void DoTransform(object param)
        {
            // Gives this worker the calling (host UI) thread's language so resource strings match;
            // an in-process COM server has no WPF Application to take it from.
            Thread.CurrentThread.CurrentUICulture = callerUICulture;

            if ((param as TransParam).ParentOwner != IntPtr.Zero)
            {
                // Disables the host window so it cannot be used while the worker runs; the finally
                // block re-enables it on every path.
                NativeMethods.EnableWindow((param as TransParam).ParentOwner, false);
            }

            try
            {
                // Per-run flags are reset here, so IsFileSkiped reflects only the most recent
                // Transform.
                isSkipSignedFile = false;
                verificationChecked = false;
                transResult = true;

                // A false result stops the run without recording an error. If the user chose
                // SKIPSIGNEDFILE, the skip is recorded, and the choice is cleared unless
                // verificationChecked came back true; when it is true, the choice stays on this
                // instance for later calls.
                if (!convert.CheckSourceFile(param as TransParam,ref _taskDialogChoice, ref verificationChecked))
                {
                    if (_taskDialogChoice == TaskDialogChoice.SKIPSIGNEDFILE)
                    {
                        isSkipSignedFile = true;
                        if (!verificationChecked)
                        {
                            ResetTaskDialogChoice();
                        }
                    }
                    return;
                }

                if (convert.Output(param as TransParam) != OperateResult.WCPO_RESULT_SUCCESS)
                {
                    errorNum = ErrorNum.CONVERTERROR;
                    // Saves the converter's detailed error so GetErrorDescription can pick the
                    // out-of-memory message.
                    convErrorNum = convert.GetConversionErrorNum();
                    transResult = false;
                    return;
                }

                transResult = true;
                return;
            }
            catch
            {
                errorNum = ErrorNum.CONVERTERROR;
                transResult = false;
                return;
            }
            finally
            {
                if ((param as TransParam).ParentOwner != IntPtr.Zero)
                {
                    NativeMethods.EnableWindow((param as TransParam).ParentOwner, true);
                }
            }
        }

        /// <summary>
        /// Only stores the values; CheckCertificateExists is what checks them.
        /// </summary>
        public void SetCertFile(string CertFile, string issuer, string certStoreName, string certSerialNumber,bool isFromWindowsStore)
        {
            transParam.CertFile = CertFile;
            transParam.CertIssuer = issuer;
            transParam.CertStoreName = certStoreName;
            transParam.CertSerialNumber = certSerialNumber;
            transParam.IsFromWindowsStore = isFromWindowsStore;
        }

        /// <summary>
        /// Reports whether Aspose.Pdf can open the file. A password-protected file counts as valid,
        /// any other exception makes it invalid with CONVERTERROR, and srcFileName is updated so
        /// error messages name this file.
        /// </summary>
        public bool IsFileValid(string targetFilePath)
        {
            bool valid = true;
            srcFileName = Path.GetFileName(targetFilePath);
            // Starts with an empty Document so the finally block always has an object to dispose,
            // even when opening the file throws.
            Document srcDoc = new Document();
            try
            {
                srcDoc = new Document(targetFilePath);
            }
            catch (InvalidPasswordException)
            {
                valid = true;
            }
            catch (Exception e)
            {
                valid = false;
                var v = e.InnerException;
            }
            finally
            {
                srcDoc.Dispose();
            }
            if (!valid)
            {
                errorNum = ErrorNum.CONVERTERROR;
            }
            return valid;
        }

        /// <summary>
        /// True when the latest Transform stopped because the user chose to skip a signed file.
        /// </summary>
        public bool IsFileSkiped()
        {
            return isSkipSignedFile;
        }
        public void ResetTaskDialogChoice()
        {
            _taskDialogChoice = TaskDialogChoice.NONE;;
        }

        /// <summary>
        /// Checks the password by loading the file as an X509Certificate2; any load failure,
        /// including a missing file, is recorded as PASSWORDERROR.
        /// </summary>
        public bool VerfiyPassword(string filePath, string password)
        {
            try
            {
                X509Certificate2 x509c2 = new X509Certificate2(filePath, password);
            }
            catch (Exception)
            {
                errorNum = ErrorNum.PASSWORDERROR;
                return false;
            }
            return true;
        }

        /// <summary>
        /// In store mode, certStoreName must equal a StoreName enum name exactly, e.g. "My". Only
        /// the CurrentUser location is searched, by issuer distinguished name. An empty
        /// serialNumber accepts any certificate from that issuer. In file mode, only the file's
        /// existence is checked.
        /// </summary>
        public bool CheckCertificateExists(bool certFromWinStore, string certPath, string certStoreName, string certIssuer, string serialNumber)
        {
            if (certFromWinStore)
            {
                //Read certificate from windows store
                var values = (StoreName[])Enum.GetValues(typeof(StoreName));
                foreach (var v in values)
                {
                    if (v.ToString() != certStoreName)
                    {
                        continue;
                    }

                    try
                    {
                        X509Store store = new X509Store(v, StoreLocation.CurrentUser);
                        // OpenExistingOnly does not create a missing store; the resulting
                        // exception is caught and the search moves on.
                        store.Open(OpenFlags.OpenExistingOnly);
                        foreach (X509Certificate2 cert in store.Certificates.Find(X509FindType.FindByIssuerDistinguishedName, certIssuer, false))
                        {
                            if (string.IsNullOrEmpty(serialNumber) || (!string.IsNullOrEmpty(serialNumber) && cert.SerialNumber == serialNumber))
                            {
                                return true;
                            }
                        }
                    }
                    catch
                    {
                        // ignored
                    }
                }
            }
            else
            {
                if (File.Exists(certPath))
                {
                    return true;
                }
            }
            // Reached when no certificate or file matched.
            errorNum = ErrorNum.CERTIFICATEERROR;
            return false;
        }

        #endregion
  
    }
}
