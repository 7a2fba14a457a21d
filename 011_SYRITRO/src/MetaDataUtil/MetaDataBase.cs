using System;
using GroupDocs.Metadata;
using GroupDocs.Metadata.Common;
using GroupDocs.Metadata.Formats.Document;
using GroupDocs.Metadata.Formats.Image;
using GroupDocs.Metadata.Standards.Exif;
using GroupDocs.Metadata.Standards.Xmp;
using GroupDocs.Metadata.Standards.Xmp.Schemes;

namespace SYRITRO.MetaDataUtil
{
    /// <summary>
    /// 元数据删除基类
    /// </summary>
    internal class MetaDataBase
    {
        /// <summary>
        /// The three helper fields are recreated on every RemoveMetaDataByFormat call after the
        /// mutex is taken, so they hold the instances from the latest call.
        /// </summary>
        EXIFData _exifData;
        XMPData _xmpData;
        /// <summary>
        /// The mutex is static and named, so every thread, and every process that opens a mutex
        /// with this name, shares it. The library calls inside the lock therefore run one at a
        /// time. It starts unowned because the constructor passes false.
        /// </summary>
        private static System.Threading.Mutex formatMutex = new System.Threading.Mutex(false, "formatMutex");
        DocumentData _documentData;
        #region 构造函数
        /// <summary>
        /// 元数据删除基类
        /// </summary>
        public MetaDataBase()
        {

        }
        #endregion

        #region RemoveMetaDataByFormat
        /// <summary>
        /// 按文档格式删除元数据
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="options"></param>
        /// <param name="outPath"></param>
        public void RemoveMetaDataByFormat(string filePath, RemoveOptions options, string outPath)
        {
            // The using block disposes the Metadata object on every exit, including the early
            // returns, and those returns skip saving.
            using (Metadata metadata = new Metadata(filePath))
            {
                // Unknown formats and encrypted documents are left alone. The return happens
                // before WaitOne, so there is nothing to release.
                if (metadata.FileFormat == FileFormat.Unknown || metadata.GetDocumentInfo().IsEncrypted)
                    return;
                //根据文件名扩展名判断文件类型
                string extension = System.IO.Path.GetExtension(filePath).ToLower();

                // WaitOne blocks until the mutex is free. From here on, each path through the
                // switch must call ReleaseMutex exactly once.
                formatMutex.WaitOne();
                // isRelease records whether the active case has already released the mutex, so
                // that the catch block releases it only while it is still held. Releasing a mutex
                // the thread does not own throws ApplicationException.
                bool isRelease = false;
                _exifData = new EXIFData();
                _xmpData = new XMPData();
                _documentData = new DocumentData();
                try
                {
                    // The case is chosen by the lower-cased extension, not by metadata.FileFormat.
                    // For example, photo.JPG takes the JPEG case.
                    switch (extension)
                    {
                        case ".jpeg":
                        case ".jfif":
                        case ".jpg":
                            {
                                IExif exif = metadata.GetRootPackage() as IExif;
                                if (exif != null && exif.ExifPackage != null)
                                {
                                    ExifPackage exifPackage = new ExifPackage();
                                    exifPackage.Copyright = exif.ExifPackage.Copyright;
                                    // The orientation tag is copied only when the source has one.
                                    // A null result leaves the new package without that tag.
                                    TiffTag tifTag = exif.ExifPackage[TiffTagID.Orientation];
                                    if (tifTag != null)
                                    {
                                        exifPackage.Set(tifTag);
                                    }
                                    exif.ExifPackage = exifPackage;
                                }

                                IXmp xmp = metadata.GetRootPackage() as IXmp;
                                if (xmp != null && xmp.XmpPackage != null)
                                {
                                    // The XMP packet is likewise replaced by a new wrapper that
                                    // holds only a Dublin Core scheme carrying the original rights
                                    // value, when the source has one.
                                    XmpPacketWrapper wrapper = new XmpPacketWrapper();
                                    wrapper.Schemes.DublinCore = new XmpDublinCorePackage();
                                    if (xmp.XmpPackage.Schemes != null
                                        && xmp.XmpPackage.Schemes.DublinCore != null)
                                    {
                                        wrapper.Schemes.DublinCore.Rights = xmp.XmpPackage.Schemes.DublinCore.Rights;
                                    }
                                    xmp.XmpPackage = wrapper;
                                }
                                // The JPEG case releases the mutex only after the rewrite. Every
                                // other case releases it right after GetRootPackage and does its
                                // editing outside the lock.
                                formatMutex.ReleaseMutex();
                                isRelease = true;
                            }
                            break;
                        case ".gif":
                            {
                                RootMetadataPackage package = metadata.GetRootPackage();
                                formatMutex.ReleaseMutex();
                                isRelease = true;
                                // A null GIF root, or one that does not support XMP, returns
                                // without saving. The mutex is already released, so the early
                                // return needs no cleanup.
                                if (package == null || !((GifRootPackage)package).IsXmpSupported)
                                    return;

                                _xmpData.RemoveMetaData(package, options);
                            }
                            break;
                        case ".png":
                            {
                                RootMetadataPackage package = metadata.GetRootPackage();
                                formatMutex.ReleaseMutex();
                                isRelease = true;
                                if (package == null)
                                    return;

                                _xmpData.RemoveMetaData(package, options);
                            }
                            break;
                        case ".psd":
                            {
                                RootMetadataPackage package = metadata.GetRootPackage();
                                formatMutex.ReleaseMutex();
                                isRelease = true;
                                if (package == null)
                                    return;

                                _xmpData.RemoveMetaData(package, options);
                            }
                            break;
                        case ".docx":
                        case ".doc":
                            {
                                // The Office formats use the typed GetRootPackage overload and
                                // pass a null-checked package to the matching DocumentData method
                                // for word, presentation or spreadsheet files.
                                WordProcessingRootPackage package = metadata.GetRootPackage<WordProcessingRootPackage>();
                                formatMutex.ReleaseMutex();
                                isRelease = true;
                                if (package == null)
                                    return;

                                _documentData.RemoveWordMetaData(package, options);
                            }
                            break;
                        case ".pptx":
                        case ".ppt":
                            {
                                PresentationRootPackage package = metadata.GetRootPackage<PresentationRootPackage>();
                                formatMutex.ReleaseMutex();
                                isRelease = true;
                                if (package == null)
                                    return;

                                _documentData.RemovePptMetaData(package, options);
                            }
                            break;
                        case ".xlsx":
                        case ".xls":
                            {
                                SpreadsheetRootPackage package = metadata.GetRootPackage<SpreadsheetRootPackage>();
                                formatMutex.ReleaseMutex();
                                isRelease = true;
                                if (package == null)
                                    return;

                                _documentData.RemoveSheetMetaData(package, options);
                            }
                            break;
                        case ".pdf":
                            {
                                PdfRootPackage package = metadata.GetRootPackage<PdfRootPackage>();
                                formatMutex.ReleaseMutex();
                                isRelease = true;
                                if (package == null)
                                    return;

                                // PDF files get two passes on the same package: XMP schemes first,
                                // then the document properties.
                                _xmpData.RemoveMetaData(package, options);
                                _documentData.RemovePdfMetaData(package, options);
                            }
                            break;
                        case ".tiff":
                        case ".tif":
                            {
                                RootMetadataPackage package = metadata.GetRootPackage();
                                formatMutex.ReleaseMutex();
                                isRelease = true;
                                if (package == null)
                                    return;

                                // TIFF runs EXIF removal before XMP removal. Both edit the same
                                // root package, which is saved once afterwards.
                                _exifData.RemoveMetaData(package, options);
                                _xmpData.RemoveMetaData(package, options);
                            }
                            break;
                        default:
                            // Unsupported extensions release the mutex and return, so nothing is
                            // saved and outPath is not written.
                            formatMutex.ReleaseMutex();
                            return;
                    }
                }
                catch (Exception e)
                {
                    // The catch releases the mutex only if the failure came before the case's own
                    // release. It then rethrows, so no save happens.
                    if (!isRelease)
                        formatMutex.ReleaseMutex();
                    throw e;
                }

                // The choice of an in-place save is made by exact string equality. Two differently
                // written paths to the same file go through Save(outPath).
                if (filePath == outPath)
                    metadata.Save();
                else
                    metadata.Save(outPath);
            }
        }
        #endregion
    }
}
