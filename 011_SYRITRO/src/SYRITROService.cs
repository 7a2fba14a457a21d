using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using SYRITRO.MetaDataUtil;
using SYRITRO.Properties;

namespace SYRITRO
{
    /// <summary>
    /// The COM class behind SYRITROInterface. The host calls InitLicense, SetSourceFile,
    /// SetRemoveOption and Transform; errorNum keeps the last failure for GetErrorCode and
    /// GetErrorDescription.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(SYRITROInterface))]
    public class SYRITROService : SYRITROInterface
    {
        private string sourceFile;
        private RemoveOptions options = NewOptions();
        private ErrorNum errorNum;
        private volatile bool userCancel;

        private static RemoveOptions NewOptions()
        {
            return new RemoveOptions
            {
                ExifData = new List<int>(),
                XmpDCData = new List<int>(),
                XmpPDFData = new List<int>(),
                XmpPSData = new List<int>(),
                XmpXBData = new List<int>(),
                DocumentData = new List<int>(),
            };
        }

        public bool InitLicense()
        {
            try
            {
                new GroupDocs.Metadata.License().SetLicense("GroupDocs.Metadata.lic");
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
            if (string.IsNullOrEmpty(sourceFile) || !File.Exists(sourceFile))
            {
                errorNum = ErrorNum.FILEERROR;
                return false;
            }

            this.sourceFile = sourceFile;
            userCancel = false;
            return true;
        }

        /// <summary>
        /// Sorts the codes into the lists by their thousand block: 1000 EXIF, 2000 XMP Dublin Core,
        /// 3000 XMP PDF, 4000 XMP Photoshop, 5000 XMP basic, 6000 document properties.
        /// </summary>
        public void SetRemoveOption(int[] options)
        {
            var sorted = NewOptions();
            foreach (int code in options ?? new int[0])
            {
                switch (code / 1000)
                {
                    case 1: sorted.ExifData.Add(code); break;
                    case 2: sorted.XmpDCData.Add(code); break;
                    case 3: sorted.XmpPDFData.Add(code); break;
                    case 4: sorted.XmpPSData.Add(code); break;
                    case 5: sorted.XmpXBData.Add(code); break;
                    case 6: sorted.DocumentData.Add(code); break;
                }
            }

            this.options = sorted;
        }

        /// <summary>
        /// Removes the chosen metadata. An empty output path, or the source path, changes the file in
        /// place.
        /// </summary>
        public bool Transform(string outputFile)
        {
            if (sourceFile == null || userCancel)
            {
                errorNum = ErrorNum.CONVERTERROR;
                return false;
            }

            string outPath = string.IsNullOrEmpty(outputFile) ? sourceFile : outputFile;
            try
            {
                new MetaDataBase().RemoveMetaDataByFormat(sourceFile, options, outPath);
                // A file left untouched (unknown type, encrypted) still reaches the output path.
                if (outPath != sourceFile && !File.Exists(outPath))
                    File.Copy(sourceFile, outPath);
            }
            catch (Exception)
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
