/*
 * Signs a PDF with a visible signature on its first page, using either a certificate file with a
 * password or a certificate from the current user's Windows store. The constructor opens the
 * source into _document and asks for a password when the file needs one. CheckDocument then
 * reports whether that open failed. CheckSourceFile strips any existing signatures, writes the
 * stripped copy to a random temp file and, if signatures were found, asks whether to re-sign.
 * Output must run after it, because it reopens that temp file, signs it into a second temp file
 * and copies the result to param.OutputFile.
 */
using Aspose.Pdf.Facades;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Interop;
using WXFSGNInterface;
using WXFSGNPDF.SgnPDFDlg.Utils;
using WXFSGNPDF.SgnPDFDlg.View;
using WXFSGNPDF.SgnPDFDlg.ViewModel;
// using WXFSGNPDF.Utils; (that namespace is not in the repo, and nothing here uses it)

namespace WXFSGNPDF.ConvertUtil
{
    /// <summary>
    /// ConvertFactory creates one instance per file. Each instance holds one opened document and
    /// one temp path, and Output disposes _document, so the instance should not be reused after
    /// Output.
    /// </summary>
    class SignPDF : IConvert
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="filePath">目标文件目录</param>
        public SignPDF(string filePath, TransParam param)
        {
            // Starts with no cancel request and the document counted as valid; only a declined
            // password prompt sets _invalidFile later.
            _userCancel = false;
            _sourceFile = string.Empty;
            _signatureFile = string.Empty;
            _invalidFile = false;
            // Clears the shared password list so passwords kept from an earlier file are not tried
            // on this one; HandleInvalidPassword and Output read and add to this list.
            WXFSGNPDFService.PdfPasswords.Clear();
            // Random file name with its extension forced to .pdf and placed in the temp folder,
            // e.g. "abcd1234.xyz" becomes "abcd1234.pdf". SourceFilesAreSigned writes the unsigned
            // copy here.
            _tempFile = Path.ChangeExtension(Path.GetRandomFileName(), ".pdf");
            _tempFile = Path.Combine(Path.GetTempPath(), _tempFile);

            try
            {
                // Opening an encrypted file without a password throws InvalidPasswordException;
                // other load errors are not caught and leave the constructor.
                _document = new Aspose.Pdf.Document(filePath);
            }
            catch (Aspose.Pdf.InvalidPasswordException)
            {
                // A false result means the user dismissed the password prompt; _document then
                // stays unset and CheckDocument returns true.
                if (!HandleInvalidPassword(param.ParentOwner, filePath))
                {
                    _invalidFile = true;
                }
            }
        }

        /// <summary>
        /// 获取转换错误号
        /// </summary>
        /// <returns></returns>
        public ConversionErrorNum GetConversionErrorNum()
        {
            // Stays NONE unless a signing attempt hit OutOfMemoryException.
            return _convErrorNum;
        }

        /// <summary>
        /// 手动撤销转换
        /// </summary>
        public void Abort()
        {
            // The field is volatile so a call from another thread is seen by Output. Output checks
            // the flag once, before signing, so setting it after signing has begun has no effect.
            _userCancel = true;
        }

        /// <summary>
        /// 输出目标文件
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public OperateResult Output(TransParam param)
        {
            // Read by the finally block: the signed temp file is copied to the output only when no
            // path below has reset this flag.
            bool success = true;
            // Second random temp path that receives the signed result, while _tempFile stays the
            // unsigned input.
            string tempOutput = Path.Combine(Path.GetTempPath(), Path.ChangeExtension(Path.GetRandomFileName(), ".pdf"));
            try
            {
                if (!_userCancel)
                {
                    // Chooses the certificate source: a certificate file opened with
                    // param.Password, or a store certificate looked up by store name, issuer and
                    // optional serial number.
                    if (!param.IsFromWindowsStore)
                    {
                        try
                        {
                            // Reopens the stripped copy written by CheckSourceFile rather than
                            // using _document, so CheckSourceFile must have run first.
                            using (Aspose.Pdf.Document sourceDoc = new Aspose.Pdf.Document(_tempFile))
                            {
                                if (!SignPdfUseLocalCertificate(sourceDoc, param, tempOutput))
                                {
                                    success = false;
                                    return OperateResult.WCPO_RESULT_FAIL;
                                }
                            }
                        }
                        catch (Aspose.Pdf.InvalidPasswordException)
                        {
                            // 最后加上验码
                            foreach (string passebyte in WXFSGNPDFService.PdfPasswords)
                            {
                                // Retries with each remembered password in turn; the break stops
                                // at the first password that opens the file. A password that does
                                // not open it throws to the outer catch, and the call ends as
                                // FAIL.
                                using (Aspose.Pdf.Document sourceDoc = new Aspose.Pdf.Document(_tempFile, passebyte))
                                {
                                    if (!SignPdfUseLocalCertificate(sourceDoc, param, tempOutput))
                                    {
                                        success = false;
                                        return OperateResult.WCPO_RESULT_FAIL;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        try
                        {
                            // Same open-and-sign sequence as the certificate-file branch, with the
                            // same password retry below.
                            using (Aspose.Pdf.Document sourceDoc = new Aspose.Pdf.Document(_tempFile))
                            {
                                if (!SignPdfUseWindowsStoreCertificate(sourceDoc, param, tempOutput))
                                {
                                    success = false;
                                    return OperateResult.WCPO_RESULT_FAIL;
                                }
                            }
                        }
                        catch (Aspose.Pdf.InvalidPasswordException)
                        {
                            // 最后加上验码
                            foreach (string passebyte in WXFSGNPDFService.PdfPasswords)
                            {
                                using (Aspose.Pdf.Document sourceDoc = new Aspose.Pdf.Document(_tempFile, passebyte))
                                {
                                    if (!SignPdfUseWindowsStoreCertificate(sourceDoc, param, tempOutput))
                                    {
                                        success = false;
                                        return OperateResult.WCPO_RESULT_FAIL;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
                return OperateResult.WCPO_RESULT_SUCCESS;
            }
            catch (Exception)
            {
                // Any unexpected error ends as FAIL and stops the copy in finally.
                success = false;
                return OperateResult.WCPO_RESULT_FAIL;
            }
            finally
            {
                // Output is the last use of the opened source, so it is disposed here whatever the
                // outcome.
                _document.Dispose();
                if (success)
                {
                    if (!string.IsNullOrEmpty(tempOutput) && File.Exists(tempOutput))
                    {
                        // Overwrites any existing output file; this runs only when signing
                        // succeeded and the signed temp file exists.
                        File.Copy(tempOutput, param.OutputFile, true);
                    }
                }
                // Both temp files are removed in every outcome, so a second Output on the same
                // instance has no stripped copy to open.
                if (!string.IsNullOrEmpty(_tempFile) && File.Exists(_tempFile))
                {
                    File.Delete(_tempFile);
                }

                if (!string.IsNullOrEmpty(tempOutput) && File.Exists(tempOutput))
                {
                    File.Delete(tempOutput);
                }
            }
        }

        /// <summary>
        /// 检查目标文件是否能够转换
        /// </summary>
        /// <returns></returns>
        public bool CheckDocument()
        {
            // Returns true when the constructor could not open the document because the password
            // prompt was declined.
            return _invalidFile;
        }
        /// <summary>
        /// 使用本地签名
        /// </summary>
        /// <param name="doc">doc</param>
        /// <param name="param">签名参数</param>
        /// <param name="tempFile">临时文件</param>
        /// <returns></returns>
        private bool SignPdfUseLocalCertificate(Aspose.Pdf.Document doc, TransParam param, string tempFile)
        {
            try
            {
                // Loads the signing certificate from param.CertFile with param.Password; a bad
                // path or password throws, and the catch below turns that into false.
                Aspose.Pdf.Forms.PKCS7 pkcs = new Aspose.Pdf.Forms.PKCS7(param.CertFile, param.Password);
                // Signature box at the origin, as wide as page 1 and INDEX_OFFSET (100) units
                // high. Convert.ToInt32 rounds the width, e.g. a page 595.28 wide gives 0, 0, 595,
                // 100.
                System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, Convert.ToInt32(doc.Pages[1].PageInfo.Width), SignPDF.INDEX_OFFSET);
                using (Aspose.Pdf.Facades.PdfFileSignature pdfSign = new Aspose.Pdf.Facades.PdfFileSignature(doc))
                {
                    // Signs page 1 with a visible signature; the contact argument is left empty,
                    // and the reason and location come from param.
                    pdfSign.Sign(1, param.Reason, string.Empty, param.SignLocation, true, rect, pkcs);
                    pdfSign.Save(tempFile);
                }
            }
            catch (Exception ex)
            {
                // Only out-of-memory is recorded in _convErrorNum; every other failure returns
                // false and leaves the error number unchanged.
                if (ex is OutOfMemoryException)
                {
                    _convErrorNum = ConversionErrorNum.OUT_OF_MEMORY;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// 使用系统签名
        /// </summary>
        /// <param name="doc">doc</param>
        /// <param name="param">param</param>
        /// <param name="tempFile">tempFile</param>
        /// <returns></returns>
        private bool SignPdfUseWindowsStoreCertificate(Aspose.Pdf.Document doc, TransParam param, string tempFile)
        {
            // Compares param.CertStoreName with the names of the StoreName values, e.g. "My"
            // selects StoreName.My; a name that matches none makes the method return false.
            var sstypes = Enum.GetValues(typeof(StoreName));
            foreach (StoreName sstype in sstypes)
            {
                if (sstype.ToString() != param.CertStoreName)
                {
                    continue;
                }
                try
                {
                    X509Store store = new X509Store(sstype, StoreLocation.CurrentUser);
                    // OpenExistingOnly makes a missing store throw instead of being created; the
                    // catch below absorbs that.
                    store.Open(OpenFlags.OpenExistingOnly);
                    // Finds certificates by issuer distinguished name; because validOnly is false,
                    // certificates that fail validation are included.
                    var collections = store.Certificates.Find(X509FindType.FindByIssuerDistinguishedName, param.CertIssuer, false);
                    foreach (X509Certificate2 certificate in collections)
                    {
                        // An empty serial number accepts the first certificate from the issuer;
                        // otherwise the serial number must match exactly as a string.
                        if (!string.IsNullOrEmpty(param.CertSerialNumber) && certificate.SerialNumber != param.CertSerialNumber)
                        {
                            continue;
                        }
                        Aspose.Pdf.Forms.ExternalSignature signature = new Aspose.Pdf.Forms.ExternalSignature(certificate);
                        System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, Convert.ToInt32(doc.Pages[1].PageInfo.Width), SignPDF.INDEX_OFFSET);
                        using (PdfFileSignature fileSignature = new PdfFileSignature(doc))
                        {
                            fileSignature.Sign(1, param.Reason, string.Empty, param.SignLocation, true, rect, signature);
                            fileSignature.Save(tempFile);
                        }
                        // Returns after the first certificate that signs, so later matches are
                        // never tried.
                        return true;
                    }
                }
                catch (Exception sstype_ex)
                {
                    // The error is absorbed and the loop goes on; only OutOfMemoryException is
                    // recorded.
                    if (sstype_ex is OutOfMemoryException)
                    {
                        _convErrorNum = ConversionErrorNum.OUT_OF_MEMORY;
                    }
                }
            }
            // Reached when no store name matched, no certificate passed the filters, or signing
            // threw.
            return false;
        }

        /// <summary>
        /// 处理无效密码情况
        /// </summary>
        /// <param name="owner">Owner</param>
        /// <param name="sourceFile">SourceFile</param>
        /// <returns></returns>
        private bool HandleInvalidPassword(IntPtr owner, string sourceFile)
        {
            bool isCanIgnorePwd = false;
            // Tries each remembered password and skips any that fails. If several open the file,
            // _document keeps the last one that succeeded.
            foreach (string passebyte in WXFSGNPDFService.PdfPasswords)
            {
                try
                {
                    _document = new Aspose.Pdf.Document(sourceFile, passebyte);
                    isCanIgnorePwd = true;
                }
                catch (Exception ignoreEx)
                {
                    ignoreEx.ToString();
                    continue;
                }
            }

            if (!isCanIgnorePwd)
            {
                string password;
                // Asks the user for a password, with the given window as owner. A confirmed
                // password is kept for Output's retry and then used to open the file.
                bool ret = PDFFilePasswordView.ShowDialog(owner, sourceFile, out password);
                if (ret)
                {
                    WXFSGNPDFService.PdfPasswords.Add(password);
                    _document = new Aspose.Pdf.Document(sourceFile, password);
                }
                else
                {
                    // Declining the prompt leaves _document unopened, and the constructor then
                    // marks the file invalid.
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 检查源文件是否已签名，并移除已有签名
        /// </summary>
        /// <returns></returns>
        private bool SourceFilesAreSigned()
        {
            bool hasSignature = false;
            // Works on _document as the constructor opened it, so the constructor must have opened
            // it.
            PdfFileSignature fileSignature = new PdfFileSignature(_document);
            System.Collections.Generic.IList<string> fieldNames = fileSignature.GetSignNames(true);
            // Removes every signature only when signature names were found and the document
            // reports a signature; Output later re-signs this stripped result.
            if (fieldNames.Count > 0 && fileSignature.ContainsSignature())
            {
                foreach (string fieldname in fieldNames)
                {
                    fileSignature.RemoveSignature(fieldname);
                }
                hasSignature = true;
            }
            // Saved whether or not anything was removed, so after a successful call _tempFile
            // exists for Output to reopen.
            _document.Save(_tempFile);
            return hasSignature;
        }
        /// <summary>
        /// 检查源文件，已签名时询问是否重新签名
        /// </summary>
        /// <returns></returns>
        public bool CheckSourceFile(TransParam param,ref TaskDialogChoice choice,ref bool verificationChecked)
        {
            // An unsigned source returns true without a dialog.
            if (SourceFilesAreSigned())
            {
                // A choice remembered from an earlier file, when its checkbox was ticked, answers
                // without the dialog. Only SIGN_NEW_CERTIFICATE goes on to sign, and
                // SKIPSIGNEDFILE also sets verificationChecked.
                if (choice != TaskDialogChoice.NONE)
                {
                    if (choice == TaskDialogChoice.SKIPSIGNEDFILE)
                    {
                        verificationChecked = true;
                    }
                    return choice == TaskDialogChoice.SIGN_NEW_CERTIFICATE;
                }

                List<TASKDIALOG_BUTTON> flexButtons = new List<TASKDIALOG_BUTTON>();
                TASKDIALOG_BUTTON signButton = new TASKDIALOG_BUTTON();
                // The dialog returns the id of the button pressed: 100 for re-sign and 101 for
                // skip, which the switch below compares.
                signButton.id = INDEX_OFFSET;
                signButton.text = Properties.Resource.TASK_DIALOG_SIGN_NEW_CERTIFICATE;
                flexButtons.Add(signButton);

                TASKDIALOG_BUTTON skipButton = new TASKDIALOG_BUTTON();
                skipButton.id = 101;
                skipButton.text = Properties.Resource.TASK_DIALOG_SKIP;
                flexButtons.Add(skipButton);

                string fileName = Path.GetFileNameWithoutExtension(param.OutputFile);
                // Shortens long names for the message, e.g. "QuarterlyReport" becomes
                // "QuarterlyR....pdf"; the name is always shown with .pdf.
                if (fileName.Length > 10)
                {
                    fileName = fileName.Substring(0, 10) + "...";
                }
                fileName += ".pdf";
                TaskDialog taskDialog = new TaskDialog(Properties.Resource.TASK_DIALOG_TITLE,
                                                            string.Format(Properties.Resource.TASK_DIALOG_SIGNED_WARNING, fileName),
                                                            null,
                                                            Properties.Resource.TASK_DIALOG_VERIFICATION_CHECKE,
                                                            flexButtons.ToArray(),
                                                            Properties.Resource.QuavotorIco,
                                                            0);
                // The id of the button pressed and the checkbox state returned here drive the
                // switch.
                TaskDialogResult result = taskDialog.Show(param.ParentOwner);

                switch ((int)result.dialogResult)
                {
                    case INDEX_OFFSET:
                        // The choice is remembered for later files only when the checkbox is
                        // ticked; otherwise just this file is re-signed.
                        if (result.verificationChecked)
                        {
                            choice = TaskDialogChoice.SIGN_NEW_CERTIFICATE;
                        }
                        return true;
                    case 101:
                        if (result.verificationChecked)
                        {
                            choice = TaskDialogChoice.SKIP;
                            verificationChecked = true;
                        }
                        // Deletes the stripped copy so Output has nothing to sign; once it is
                        // deleted, choice becomes SKIPSIGNEDFILE, replacing a SKIP set just above.
                        if (!string.IsNullOrEmpty(_tempFile) && File.Exists(_tempFile))
                        {
                            File.Delete(_tempFile);
                            choice = TaskDialogChoice.SKIPSIGNEDFILE;
                        }

                        return false;
                    // Cancel and any other result are handled like skip, but the checkbox state is
                    // passed back only when the temp copy was deleted.
                    case (int)System.Windows.Forms.DialogResult.Cancel:
                    default:
                        if (!string.IsNullOrEmpty(_tempFile) && File.Exists(_tempFile))
                        {
                            File.Delete(_tempFile);
                            choice = TaskDialogChoice.SKIPSIGNEDFILE;
                            if (result.verificationChecked)
                            {
                                verificationChecked = true;
                            }
                        }
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 是否中断标志
        /// </summary>
        private volatile bool _userCancel;
        /// <summary>
        /// 文档源文件
        /// </summary>
        private Aspose.Pdf.Document _document;
        /// <summary>
        /// 源文件路径
        /// </summary>
        private string _sourceFile;
        /// <summary>
        /// 签名证书文件路径
        /// </summary>
        private string _signatureFile;
        /// <summary>
        /// 是否能够转换
        /// </summary>
        private bool _invalidFile;
        /// <summary>
        /// Height of the signature box, and also the id of the re-sign dialog button that the
        /// switch compares against.
        /// </summary>
        private const int INDEX_OFFSET = 100;
        /// <summary>
        /// 临时文件路径：输出目标文件的目录
        /// </summary>
        private string _tempFile;
        /// <summary>
        /// 转换错误号
        /// </summary>
        private ConversionErrorNum _convErrorNum;
    }
}
