/*
 * The COM conversion service holds one converter at a time, built anew for each source file, and
 * reports failure through return values and a stored code instead of exceptions. Each failing step
 * sets errorNum, and GetErrorCode returns it as a number while GetErrorDescription returns the
 * matching resource text. A successful call leaves the earlier code in place. Abort only raises a
 * flag: Transform checks it before starting, and SetSourceFile clears it.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using IXVOTIA.ConvertUtil;
using IXVOTIA.Properties;

namespace IXVOTIA
{
    /// <summary>
    /// The COM class behind IXVOTIAInterface. The host calls InitLicense, SetSourceFile,
    /// SetImageOption and Transform in that order; errorNum keeps the last failure for
    /// GetErrorCode and GetErrorDescription.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IXVOTIAInterface))]
    public class IXVOTIAService : IXVOTIAInterface
    {
        /// <summary>
        /// Replaced on each successful SetSourceFile; when creation throws, the assignment never
        /// happens and the earlier converter stays.
        /// </summary>
        private IConvert convert;
        /// <summary>
        /// Starts at the enum's default, so GetErrorCode returns 0 until some failure is recorded.
        /// </summary>
        private ErrorNum errorNum;
        /// <summary>
        /// Marked volatile so that a write from Abort on another thread is seen by the next read in
        /// Transform.
        /// </summary>
        private volatile bool userCancel;

        public bool InitLicense()
        {
            try
            {
                // If either license fails to load, the call ends with INITERROR, and the second
                // license is not tried when the first one throws.
                new Aspose.Imaging.License().SetLicense("Aspose.Imaging.lic");
                new Aspose.PSD.License().SetLicense("Aspose.PSD.lic");
            }
            catch (Exception)
            {
                errorNum = ErrorNum.INITERROR;
                return false;
            }

            return true;
        }

        public bool SetSourceFile(string sourceFile)
        {
            try
            {
                // A new source clears any earlier Abort, so a cancel applies only to the current
                // file.
                userCancel = false;
                convert = ConvertFactory.CreateConvertion(sourceFile);
            }
            catch (NotSupportedException)
            {
                // This clause comes before the general catch, so an unsupported extension gets its
                // own code, while any other failure, such as a failed load, becomes FILEERROR.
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

        /// <summary>
        /// The same single-file converter serves a source that is one of several chosen together.
        /// </summary>
        public bool SetMultiSourceFile(string sourceFile)
        {
            return SetSourceFile(sourceFile);
        }

        public void SetImageOption(int imageFormat)
        {
            // Does nothing when there is no converter; Transform then reports CONVERTERROR.
            convert?.SetImageOption(imageFormat);
        }

        public bool Transform(string outputFile)
        {
            // Cancellation is checked only here, before Output starts, so an Abort during Output
            // is not acted on by this class.
            if (convert == null || userCancel)
            {
                errorNum = ErrorNum.CONVERTERROR;
                return false;
            }

            // Only the output path is passed; the target format was fixed earlier by
            // SetImageOption.
            if (!convert.Output(new TransParam { OutputFile = outputFile }))
            {
                errorNum = ErrorNum.CONVERTERROR;
                return false;
            }

            return true;
        }

        public int GetErrorCode()
        {
            return (int)errorNum;
        }

        public string GetErrorDescription()
        {
            // Any code with no case here falls to ERROR_UNKNOWN.
            switch (errorNum)
            {
                case ErrorNum.INITERROR:
                    return Resource.ERROR_INIT;
                case ErrorNum.FILEERROR:
                    return Resource.ERROR_FILE;
                case ErrorNum.CONVERTERROR:
                    return Resource.ERROR_CONVERSION;
                case ErrorNum.FILEVERSIONERROR:
                    return Resource.ERROR_FILEVERSION;
                default:
                    return Resource.ERROR_UNKNOWN;
            }
        }

        public void Abort()
        {
            userCancel = true;
        }
    }
}
