/*
 * Clears the EXIF fields chosen in RemoveOptions.ExifData from a root package that is already
 * loaded, and leaves saving to the caller. MetaDataBase.RemoveMetaDataByFormat calls it only for
 * TIFF files, before XMPData, and passes both the same options. Each list entry is an EXIFENUM
 * value counted from 1000, and values without a matching case are skipped. For TIFF roots, two
 * fields are also removed from a second place: the camera serial number from an XMP namespace
 * package, and the comment from the XPComment tag.
 */
using System;
using GroupDocs.Metadata.Common;
using GroupDocs.Metadata.Formats.Image;
using GroupDocs.Metadata.Standards.Exif;
using GroupDocs.Metadata.Standards.Xmp;

namespace SYRITRO.MetaDataUtil
{
    /// <summary>
    /// Exif元数据删除类
    /// </summary>
    internal class EXIFData : MetaDataBase
    {
        #region 构造函数
        /// <summary>
        /// Exif元数据删除类
        /// </summary>
        public EXIFData()
        {

        }
        #endregion

        #region RemoveMetaData
        /// <summary>
        ///根据删除参数删除文档Exif元数据
        /// </summary>
        /// <param name="root"></param>
        /// <param name="options"></param>
        public void RemoveMetaData(RootMetadataPackage root, RemoveOptions options)
        {
            // The as-cast gives null both for a null root and for a package that does not
            // implement IExif, and in either case the method returns without touching the package.
            IExif exif = root as IExif;
            if (root == null || exif == null)
                return;
            // Count is read once before the loop. A null ExifData list throws
            // NullReferenceException here, while an empty list skips the loop.
            int count = options.ExifData.Count;

            for (int index = 0; index < count; index++)
            {
                // Each entry is cast to EXIFENUM. A value with no case, for example 2000 from
                // another category, matches nothing and is ignored, and a duplicate only clears
                // the same field again.
                switch ((EXIFENUM)options.ExifData[index])
                {
                    case EXIFENUM.JEI_Artist:
                        {
                            // A field is written only when it holds text, so empty or null fields
                            // are left as they are. Clearing means setting an empty string.
                            if (!string.IsNullOrEmpty(exif.ExifPackage.Artist))
                            {
                                exif.ExifPackage.Artist = string.Empty;
                            }
                        }
                        break;
                    case EXIFENUM.JEI_DateTime:
                        {
                            if (!string.IsNullOrEmpty(exif.ExifPackage.DateTime))
                            {
                                exif.ExifPackage.DateTime = string.Empty;
                            }
                        }
                        break;
                    case EXIFENUM.JEI_ImageDescription:
                        {
                            if (!string.IsNullOrEmpty(exif.ExifPackage.ImageDescription))
                            {
                                exif.ExifPackage.ImageDescription = string.Empty;
                            }
                        }
                        break;
                    case EXIFENUM.JEI_Make:
                        {
                            if (!string.IsNullOrEmpty(exif.ExifPackage.Make))
                            {
                                exif.ExifPackage.Make = string.Empty;
                            }
                        }
                        break;
                    case EXIFENUM.JEI_Model:
                        {
                            if (!string.IsNullOrEmpty(exif.ExifPackage.Model))
                            {
                                exif.ExifPackage.Model = string.Empty;
                            }
                        }
                        break;
                    case EXIFENUM.JEI_Software:
                        {
                            if (!string.IsNullOrEmpty(exif.ExifPackage.Software))
                            {
                                exif.ExifPackage.Software = string.Empty;
                            }
                        }
                        break;
                    case EXIFENUM.BodySerialNumber:
                        {
                            if (!string.IsNullOrEmpty(exif.ExifPackage.ExifIfdPackage.BodySerialNumber))
                                exif.ExifPackage.ExifIfdPackage.BodySerialNumber = string.Empty;
                            // For TIFF roots the serial number is also removed from the XMP photo
                            // namespace package. The wrapper is assigned back to the root only
                            // when that namespace package exists.
                            if (root is TiffRootPackage)
                            {
                                XmpPacketWrapper wrapper = (root as TiffRootPackage).XmpPackage;
                                // A missing XMP packet is replaced by a new wrapper, so the
                                // ContainsPackage check below can run without a null test.
                                if (wrapper == null)
                                    wrapper = new XmpPacketWrapper();
                                if (wrapper.ContainsPackage("http://ns.microsoft.com/photo/1.0/"))
                                {
                                    wrapper.GetPackage("http://ns.microsoft.com/photo/1.0/").Remove("MicrosoftPhoto:CameraSerialNumber");
                                    (root as TiffRootPackage).XmpPackage = wrapper;
                                }
                            }
                        }
                        break;
                    case EXIFENUM.CameraOwnerName:
                        {
                            if (!string.IsNullOrEmpty(exif.ExifPackage.ExifIfdPackage.CameraOwnerName))
                                exif.ExifPackage.ExifIfdPackage.CameraOwnerName = string.Empty;
                        }
                        break;
                    case EXIFENUM.GPSData:
                        {
                            // Unlike the other cases, GPS data is cleared by calling Sanitize on
                            // the whole GPS sub-package, with no check for emptiness first.
                            exif.ExifPackage.GpsPackage.Sanitize();
                        }
                        break;
                    case EXIFENUM.UserComment:
                        {
                            // UserComment is cleared by setting it to null rather than to an empty
                            // string, and only when it is not already null.
                            if (exif.ExifPackage.ExifIfdPackage.UserComment != null)
                                exif.ExifPackage.ExifIfdPackage.UserComment = null;
                            // TIFF roots also have the XPComment tag removed from their EXIF
                            // package.
                            if (root is TiffRootPackage)
                            {
                                ExifPackage package = ((TiffRootPackage)root).ExifPackage;
                                package.Remove(TiffTagID.XPComment);
                            }
                        }
                        break;
                }
            }
            (root as IExif).ExifPackage = exif.ExifPackage;
        }
        #endregion
    }
}
