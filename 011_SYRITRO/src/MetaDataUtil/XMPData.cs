/*
 * Edits the XMP schemes of root packages and XMP wrappers held in memory. RemoveMetaData clears
 * the Dublin Core, PDF, Photoshop and XMP Basic properties whose enum values appear in the
 * matching RemoveOptions lists. ResetMetaData copies properties from a source wrapper into a
 * destination wrapper, and it works the other way round from removal: it copies each property
 * whose id is not in the list, so listed properties keep the destination's value and the rest take
 * the source's non-empty values. List values are offset by a base of 2000 for Dublin Core, 3000
 * for PDF, 4000 for Photoshop and 5000 for XMP Basic. Removal ignores values outside its enum,
 * while the reset helpers index an array with value minus base and so need every value inside the
 * range. Neither method saves; MetaDataBase calls RemoveMetaData for GIF, PNG, PSD, PDF and TIFF
 * files.
 */
using System;
using System.Collections.Generic;
using GroupDocs.Metadata.Common;
using GroupDocs.Metadata.Formats.Image;
using GroupDocs.Metadata.Standards.Exif;
using GroupDocs.Metadata.Standards.Xmp;
using GroupDocs.Metadata.Standards.Xmp.Schemes;

namespace SYRITRO.MetaDataUtil
{
    /// <summary>
    /// Xmp元数据删除类
    /// </summary>
    internal class XMPData : MetaDataBase
    {
        #region 构造函数
        /// <summary>
        /// Xmp元数据删除类
        /// </summary>
        public XMPData()
        {

        }
        #endregion

        #region RemoveMetaData
        /// <summary>
        /// 按文档格式删除Xmp元数据
        /// </summary>
        /// <param name="root"></param>
        /// <param name="options"></param>
        public void RemoveMetaData(RootMetadataPackage root, RemoveOptions options)
        {
            // The as-cast gives null for a root that does not implement IXmp. Such roots, and
            // roots with no XMP packet, are left unchanged.
            IXmp xmpPackage = root as IXmp;
            if (xmpPackage == null || xmpPackage.XmpPackage == null)
                return;
            // A packet without a schemes object is also left unchanged. After this check, each
            // helper tests only its own scheme for null.
            XmpSchemes schemes = xmpPackage.XmpPackage.Schemes;
            if (schemes == null)
                return;
            //DublinCore
            RemoveXmpDCData(xmpPackage, schemes, options.XmpDCData);
            //Pdf
            RemoveXmpPDFData(xmpPackage, schemes, options.XmpPDFData);
            //Photoshop
            RemoveXmpPSData(xmpPackage, schemes, options.XmpPSData);
            //XmpBasic
            RemoveXmpXBData(xmpPackage, schemes, options.XmpXBData);
        }

        /// <summary>
        /// 删除Xmp里指定DC数据
        /// </summary>
        /// <param name="xmpPackage"></param>
        /// <param name="schemes"></param>
        /// <param name="xmpDCData"></param>
        private void RemoveXmpDCData(IXmp xmpPackage, XmpSchemes schemes, List<int> xmpDCData)
        {
            // The method returns before reading xmpDCData, so a null XmpDCData list throws only
            // when the packet has a Dublin Core scheme.
            if (schemes.DublinCore == null)
                return;
            XmpDublinCorePackage dublinCorePackage = schemes.DublinCore;
            // Count is read once and entries are handled in list order. Duplicates repeat the same
            // clear, and values outside 2000 to 2003 match no case.
            int count = xmpDCData.Count;
            for (int index = 0; index < count; index++)
            {
                switch ((XMPDCENUM)xmpDCData[index])
                {
                    case XMPDCENUM.Contributors:
                        {
                            // An array property is emptied only when it already has at least one
                            // entry, so a null array stays null.
                            if (dublinCorePackage.Contributors != null && dublinCorePackage.Contributors.Length > 0)
                            {
                                dublinCorePackage.Contributors = new string[0];//无法删除，只能置为空
                            }
                        }
                        break;
                    case XMPDCENUM.Creators:
                        {
                            if (dublinCorePackage.Creators != null && dublinCorePackage.Creators.Length > 0)
                            {
                                dublinCorePackage.Creators = new string[0];
                            }
                        }
                        break;
                    case XMPDCENUM.Source:
                        {
                            // Source is set to an empty string only when it holds text.
                            if (!string.IsNullOrEmpty(dublinCorePackage.Source))
                            {
                                dublinCorePackage.Source = string.Empty;
                            }
                        }
                        break;
                    case XMPDCENUM.Subject:
                        {
                            // For TIFF roots the Subject id removes the EXIF XPSubject tag
                            // instead, and the Dublin Core subjects array is not touched.
                            if (xmpPackage is TiffRootPackage)
                            {
                                ExifPackage package = ((TiffRootPackage)xmpPackage).ExifPackage;
                                package.Remove(TiffTagID.XPSubject);
                            }
                            else
                            {
                                // For every other root the Subjects array is replaced by a
                                // zero-length array when it has entries.
                                if (dublinCorePackage.Subjects != null && dublinCorePackage.Subjects.Length > 0)
                                {
                                    dublinCorePackage.Subjects = new string[0];
                                }
                            }
                        }
                        break;
                }
            }
            // The edited Dublin Core package is stored back in the schemes object taken from the
            // root's XMP packet.
            schemes.DublinCore = dublinCorePackage;
        }

        /// <summary>
        /// 删除Xmp里指定PDF数据
        /// </summary>
        /// <param name="xmpPackage"></param>
        /// <param name="schemes"></param>
        /// <param name="xmpPDFData"></param>
        private void RemoveXmpPDFData(IXmp xmpPackage, XmpSchemes schemes, List<int> xmpPDFData)
        {
            // This follows the Dublin Core pattern: without a PDF scheme the method returns and
            // the list is never read.
            if (schemes.Pdf == null)
                return;
            XmpPdfPackage pdf = schemes.Pdf;
            int count = xmpPDFData.Count;
            for (int index = 0; index < count; index++)
            {
                // Only Keywords (3000) and Producer (3001) have cases. Any other value, such as
                // 3002, falls through and is ignored.
                switch ((XMPPDFENUM)xmpPDFData[index])
                {
                    case XMPPDFENUM.Keywords:
                        {
                            // Keywords is cleared to an empty string only when it holds text.
                            // Producer below follows the same rule.
                            if (!string.IsNullOrEmpty(pdf.Keywords))
                            {
                                pdf.Keywords = string.Empty;
                            }
                        }
                        break;
                    case XMPPDFENUM.Producer:
                        {
                            if (!string.IsNullOrEmpty(pdf.Producer))
                            {
                                pdf.Producer = string.Empty;
                            }
                        }
                        break;
                }
            }
            // The edited PDF package is stored back in the schemes.
            schemes.Pdf = pdf;
        }

        /// <summary>
        /// 删除Xmp里指定PS数据
        /// </summary>
        /// <param name="xmpPackage"></param>
        /// <param name="schemes"></param>
        /// <param name="xmpPSData"></param>
        private void RemoveXmpPSData(IXmp xmpPackage, XmpSchemes schemes, List<int> xmpPSData)
        {
            // Without a Photoshop scheme the method returns early. Otherwise each listed value
            // from 4000 to 4010 clears one property.
            if (schemes.Photoshop == null)
                return;
            XmpPhotoshopPackage ps = schemes.Photoshop;
            int count = xmpPSData.Count;
            for (int index = 0; index < count; index++)
            {
                // The eleven cases map to XMPPSENUM in declaration order, for example 4002 is City
                // and 4010 is State. Other values are ignored.
                switch ((XMPPSENUM)xmpPSData[index])
                {
                    case XMPPSENUM.AuthorsPosition:
                        {
                            // Text properties are cleared to an empty string, and only when they
                            // hold text.
                            if (!string.IsNullOrEmpty(ps.AuthorsPosition))
                            {
                                ps.AuthorsPosition = string.Empty;
                            }
                        }
                        break;
                    case XMPPSENUM.CaptionWriter:
                        {
                            if (!string.IsNullOrEmpty(ps.CaptionWriter))
                            {
                                ps.CaptionWriter = string.Empty;
                            }
                        }
                        break;
                    case XMPPSENUM.City:
                        {
                            if (!string.IsNullOrEmpty(ps.City))
                            {
                                ps.City = string.Empty;
                            }
                        }
                        break;
                    case XMPPSENUM.Country:
                        {
                            if (!string.IsNullOrEmpty(ps.Country))
                            {
                                ps.Country = string.Empty;
                            }
                        }
                        break;
                    case XMPPSENUM.Credit:
                        {
                            if (!string.IsNullOrEmpty(ps.Credit))
                            {
                                ps.Credit = string.Empty;
                            }
                        }
                        break;
                    case XMPPSENUM.DateCreated:
                        {
                            // DateCreated is the only Photoshop property tested against null and
                            // cleared with null rather than with an empty string.
                            if (ps.DateCreated != null)
                            {
                                ps.DateCreated = null;
                            }
                        }
                        break;
                    case XMPPSENUM.Headline:
                        {
                            if (!string.IsNullOrEmpty(ps.Headline))
                            {
                                ps.Headline = string.Empty;
                            }
                        }
                        break;
                    case XMPPSENUM.History:
                        {
                            if (!string.IsNullOrEmpty(ps.History))
                            {
                                ps.History = string.Empty;
                            }
                        }
                        break;
                    case XMPPSENUM.Instructions:
                        {
                            if (!string.IsNullOrEmpty(ps.Instructions))
                            {
                                ps.Instructions = string.Empty;
                            }
                        }
                        break;
                    case XMPPSENUM.Source:
                        {
                            if (!string.IsNullOrEmpty(ps.Source))
                            {
                                ps.Source = string.Empty;
                            }
                        }
                        break;
                    case XMPPSENUM.State:
                        {
                            if (!string.IsNullOrEmpty(ps.State))
                            {
                                ps.State = string.Empty;
                            }
                        }
                        break;
                }
            }
            // The edited Photoshop package is stored back in the schemes.
            schemes.Photoshop = ps;

        }


        /// <summary>
        /// 删除Xmp里指定XB数据
        /// </summary>
        /// <param name="xmpPackage"></param>
        /// <param name="schemes"></param>
        /// <param name="xmpXBData"></param>
        private void RemoveXmpXBData(IXmp xmpPackage, XmpSchemes schemes, List<int> xmpXBData)
        {
            // Without an XMP Basic scheme the method returns before reading xmpXBData.
            if (schemes.XmpBasic == null)
                return;
            XmpBasicPackage basic = schemes.XmpBasic;
            int count = xmpXBData.Count;
            for (int index = 0; index < count; index++)
            {
                // Values 5000 to 5006 select XMP Basic properties. CreateDate, MetadataDate and
                // ModifyDate are cleared with null, and the text properties with an empty string.
                switch ((XMPXBENUM)xmpXBData[index])
                {
                    case XMPXBENUM.BaseUrl:
                        {
                            if (!string.IsNullOrEmpty(basic.BaseUrl))
                            {
                                basic.BaseUrl = string.Empty;
                            }
                        }
                        break;
                    case XMPXBENUM.CreateDate:
                        {
                            // A date that is already null is left as it is.
                            if (basic.CreateDate != null)
                            {
                                basic.CreateDate = null;
                            }
                        }
                        break;
                    case XMPXBENUM.CreatorTool:
                        {
                            if (!string.IsNullOrEmpty(basic.CreatorTool))
                            {
                                basic.CreatorTool = string.Empty;
                            }
                        }
                        break;
                    case XMPXBENUM.Label:
                        {
                            if (!string.IsNullOrEmpty(basic.Label))
                            {
                                basic.Label = string.Empty;
                            }
                        }
                        break;
                    case XMPXBENUM.MetadataDate:
                        {
                            if (basic.MetadataDate != null)
                            {
                                basic.MetadataDate = null;
                            }
                        }
                        break;
                    case XMPXBENUM.ModifyDate:
                        {
                            if (basic.ModifyDate != null)
                            {
                                basic.ModifyDate = null;
                            }
                        }
                        break;
                    case XMPXBENUM.Nickname:
                        {
                            if (!string.IsNullOrEmpty(basic.Nickname))
                            {
                                basic.Nickname = string.Empty;
                            }
                        }
                        break;
                }
            }
            // The edited XMP Basic package is stored back in the schemes.
            schemes.XmpBasic = basic;
        }
        #endregion


        #region ResetMetaData
        /// <summary>
        /// 恢复文档指定类型Xmp元数据
        /// </summary>
        /// <param name="xmpEditSrc"></param>
        /// <param name="xmpEditDst"></param>
        /// <param name="options"></param>
        public void ResetMetaData(XmpPacketWrapper xmpEditSrc, XmpPacketWrapper xmpEditDst, RemoveOptions options)
        {
            // Nothing is copied when either wrapper is missing.
            if (xmpEditDst == null || xmpEditSrc == null)
                return;
            XmpSchemes src = xmpEditSrc.Schemes;
            XmpSchemes dst = xmpEditDst.Schemes;
            // Each Reset helper reads its scheme without a null check, so it runs only when
            // both wrappers have that scheme.
            if (src == null || dst == null)
                return;
            //DublinCore
            if (src.DublinCore != null && dst.DublinCore != null)
                ResetXmpDCData(src, dst, options.XmpDCData);
            //Pdf
            if (src.Pdf != null && dst.Pdf != null)
                ResetXmpPDFData(src, dst, options.XmpPDFData);
            //Photoshop
            if (src.Photoshop != null && dst.Photoshop != null)
                ResetXmpPSData(src, dst, options.XmpPSData);
            //XmpBasic
            if (src.XmpBasic != null && dst.XmpBasic != null)
                ResetXmpXBData(src, dst, options.XmpXBData);
        }

        /// <summary>
        /// 恢复文档里指定DC属性值
        /// </summary>
        /// <param name="schemesSrc"></param>
        /// <param name="schemesDst"></param>
        /// <param name="xmpDCData"></param>
        private void ResetXmpDCData(XmpSchemes schemesSrc, XmpSchemes schemesDst, List<int> xmpDCData)
        {

            // The length matches the four XMPDCENUM members, so slot i stands for value 2000 + i.
            const int length = 4;
            // A new int array starts as all zeros. The loop below sets to -1 the slots for
            // properties named in the list.
            int[] Data = new int[length];
            for (int i = 0; i < xmpDCData.Count; i++)
            {
                // This marks each listed property. A value outside 2000 to 2003 gives an index
                // outside the array and throws IndexOutOfRangeException, and a duplicate only sets
                // the same slot again. For example, [2001, 2003] gives Data = {0, -1, 0, -1}.
                Data[xmpDCData[i] - 2000] = -1;
            }
            for (int index = 0; index < length; index++)
            {
                // Only unmarked slots are copied. In that example, Contributors (slot 0) and
                // Source (slot 2) come from the source, while Creators and Subjects keep the
                // destination's values. An empty list copies all four.
                if (Data[index] != -1)
                {
                    switch ((XMPDCENUM)(index + 2000))
                    {
                        case XMPDCENUM.Contributors:
                            {
                                // A property is copied only when the source holds a value. An
                                // empty or null source value leaves the destination unchanged
                                // rather than clearing it.
                                if (schemesSrc.DublinCore.Contributors != null && schemesSrc.DublinCore.Contributors.Length > 0)
                                {
                                    schemesDst.DublinCore.Contributors = schemesSrc.DublinCore.Contributors;
                                }
                            }
                            break;
                        case XMPDCENUM.Creators:
                            {
                                if (schemesSrc.DublinCore.Creators != null && schemesSrc.DublinCore.Creators.Length > 0)
                                {
                                    schemesDst.DublinCore.Creators = schemesSrc.DublinCore.Creators;
                                }
                            }
                            break;
                        case XMPDCENUM.Source:
                            {
                                if (!string.IsNullOrEmpty(schemesSrc.DublinCore.Source))
                                {
                                    schemesDst.DublinCore.Source = schemesSrc.DublinCore.Source;
                                }
                            }
                            break;
                        case XMPDCENUM.Subject:
                            {
                                // The Subject id restores the Subjects array, matching the
                                // property the removal helper clears for non-TIFF roots.
                                if (schemesSrc.DublinCore.Subjects != null
                                    && schemesSrc.DublinCore.Subjects.Length > 0)
                                {
                                    schemesDst.DublinCore.Subjects = schemesSrc.DublinCore.Subjects;
                                }
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 恢复文档里指定PDF属性值
        /// </summary>
        /// <param name="schemesSrc"></param>
        /// <param name="schemesDst"></param>
        /// <param name="xmpPDFData"></param>
        private void ResetXmpPDFData(XmpSchemes schemesSrc, XmpSchemes schemesDst, List<int> xmpPDFData)
        {


            // There are two slots, for Keywords (3000) and Producer (3001). For example, the list
            // [3000] marks slot 0, so only Producer is copied.
            const int length = 2;
            int[] Data = new int[length];
            for (int i = 0; i < xmpPDFData.Count; i++)
            {
                // A value outside 3000 to 3001 indexes outside the two-slot array and throws
                // IndexOutOfRangeException. A null list throws NullReferenceException on Count.
                Data[xmpPDFData[i] - 3000] = -1;
            }

            for (int index = 0; index < length; index++)
            {
                // Unmarked slots are turned back into their enum value by adding 3000 before the
                // switch.
                if (Data[index] != -1)
                {
                    switch ((XMPPDFENUM)(index + 3000))
                    {
                        case XMPPDFENUM.Keywords:
                            {
                                // An empty source value is skipped, so the destination's value,
                                // possibly already cleared, stays.
                                if (!string.IsNullOrEmpty(schemesSrc.Pdf.Keywords))
                                {
                                    schemesDst.Pdf.Keywords = schemesSrc.Pdf.Keywords;
                                }
                            }
                            break;
                        case XMPPDFENUM.Producer:
                            {
                                if (!string.IsNullOrEmpty(schemesSrc.Pdf.Producer))
                                {
                                    schemesDst.Pdf.Producer = schemesSrc.Pdf.Producer;
                                }
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 恢复文档里指定PS属性值
        /// </summary>
        /// <param name="schemesSrc"></param>
        /// <param name="schemesDst"></param>
        /// <param name="xmpPSData"></param>
        private void ResetXmpPSData(XmpSchemes schemesSrc, XmpSchemes schemesDst, List<int> xmpPSData)
        {

            // There are eleven slots for the Photoshop ids 4000 to 4010. Adding 4000 turns a slot
            // back into its enum value, so slot 5 is DateCreated (4005).
            const int length = 11;
            int[] Data = new int[length];
            for (int i = 0; i < xmpPSData.Count; i++)
            {
                // For example, [4002, 4003] marks City and Country. Those keep the destination's
                // values, and the other nine are copied wherever the source has text or a date.
                Data[xmpPSData[i] - 4000] = -1;
            }

            for (int index = 0; index < length; index++)
            {
                // Slots still at zero are the properties to restore.
                if (Data[index] != -1)
                {
                    switch ((XMPPSENUM)(index + 4000))
                    {
                        case XMPPSENUM.AuthorsPosition:
                            {
                                // The text properties in this scheme are copied only when the
                                // source value is non-empty.
                                if (!string.IsNullOrEmpty(schemesSrc.Photoshop.AuthorsPosition))
                                {
                                    schemesDst.Photoshop.AuthorsPosition = schemesSrc.Photoshop.AuthorsPosition;
                                }
                            }
                            break;
                        case XMPPSENUM.CaptionWriter:
                            {
                                if (!string.IsNullOrEmpty(schemesSrc.Photoshop.CaptionWriter))
                                {
                                    schemesDst.Photoshop.CaptionWriter = schemesSrc.Photoshop.CaptionWriter;
                                }
                            }
                            break;
                        case XMPPSENUM.City:
                            {
                                if (!string.IsNullOrEmpty(schemesSrc.Photoshop.City))
                                {
                                    schemesDst.Photoshop.City = schemesSrc.Photoshop.City;
                                }
                            }
                            break;
                        case XMPPSENUM.Country:
                            {
                                if (!string.IsNullOrEmpty(schemesSrc.Photoshop.Country))
                                {
                                    schemesDst.Photoshop.Country = schemesSrc.Photoshop.Country;
                                }
                            }
                            break;
                        case XMPPSENUM.Credit:
                            {
                                if (!string.IsNullOrEmpty(schemesSrc.Photoshop.Credit))
                                {
                                    schemesDst.Photoshop.Credit = schemesSrc.Photoshop.Credit;
                                }
                            }
                            break;
                        case XMPPSENUM.DateCreated:
                            {
                                // The date is copied from the source when the source has one.
                                if (schemesSrc.Photoshop.DateCreated != null)
                                {
                                    schemesDst.Photoshop.DateCreated = schemesSrc.Photoshop.DateCreated;
                                }
                            }
                            break;
                        case XMPPSENUM.Headline:
                            {
                                if (!string.IsNullOrEmpty(schemesSrc.Photoshop.Headline))
                                {
                                    schemesDst.Photoshop.Headline = schemesSrc.Photoshop.Headline;
                                }
                            }
                            break;
                        case XMPPSENUM.History:
                            {
                                if (!string.IsNullOrEmpty(schemesSrc.Photoshop.History))
                                {
                                    schemesDst.Photoshop.History = schemesSrc.Photoshop.History;
                                }
                            }
                            break;
                        case XMPPSENUM.Instructions:
                            {
                                if (!string.IsNullOrEmpty(schemesSrc.Photoshop.Instructions))
                                {
                                    schemesDst.Photoshop.Instructions = schemesSrc.Photoshop.Instructions;
                                }
                            }
                            break;
                        case XMPPSENUM.Source:
                            {
                                if (!string.IsNullOrEmpty(schemesSrc.Photoshop.Source))
                                {
                                    schemesDst.Photoshop.Source = schemesSrc.Photoshop.Source;
                                }
                            }
                            break;
                        case XMPPSENUM.State:
                            {
                                if (!string.IsNullOrEmpty(schemesSrc.Photoshop.State))
                                {
                                    schemesDst.Photoshop.State = schemesSrc.Photoshop.State;
                                }
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 恢复文档里指定XB属性值
        /// </summary>
        /// <param name="schemesSrc"></param>
        /// <param name="schemesDst"></param>
        /// <param name="xmpXBData"></param>
        private void ResetXmpXBData(XmpSchemes schemesSrc, XmpSchemes schemesDst, List<int> xmpXBData)
        {

            // There are seven slots for the XMP Basic ids 5000 to 5006, so slot 4 is MetadataDate
            // (5004) and slot 6 is Nickname (5006).
            const int length = 7;
            int[] Data = new int[length];
            for (int i = 0; i < xmpXBData.Count; i++)
            {
                // An empty list marks nothing, so all seven properties are copied wherever the
                // source has a value. A value outside 5000 to 5006 throws
                // IndexOutOfRangeException.
                Data[xmpXBData[i] - 5000] = -1;
            }

            for (int index = 0; index < length; index++)
            {
                // Only slots left at zero reach the switch, so the properties named in the list
                // keep the destination's values.
                if (Data[index] != -1)
                {
                    switch ((XMPXBENUM)(index + 5000))
                    {
                        case XMPXBENUM.BaseUrl:
                            {
                                // The text properties are copied only when the source value is
                                // non-empty. The three date properties instead test for null.
                                if (!string.IsNullOrEmpty(schemesSrc.XmpBasic.BaseUrl))
                                {
                                    schemesDst.XmpBasic.BaseUrl = schemesSrc.XmpBasic.BaseUrl;
                                }
                            }
                            break;
                        case XMPXBENUM.CreateDate:
                            {
                                // The date properties in this scheme are copied from the source
                                // when the source has them.
                                if (schemesSrc.XmpBasic.CreateDate != null)
                                {
                                    schemesDst.XmpBasic.CreateDate = schemesSrc.XmpBasic.CreateDate;
                                }
                            }
                            break;
                        case XMPXBENUM.CreatorTool:
                            {
                                if (!string.IsNullOrEmpty(schemesSrc.XmpBasic.CreatorTool))
                                {
                                    schemesDst.XmpBasic.CreatorTool = schemesSrc.XmpBasic.CreatorTool;
                                }
                            }
                            break;
                        case XMPXBENUM.Label:
                            {
                                if (!string.IsNullOrEmpty(schemesSrc.XmpBasic.Label))
                                {
                                    schemesDst.XmpBasic.Label = schemesSrc.XmpBasic.Label;
                                }
                            }
                            break;
                        case XMPXBENUM.MetadataDate:
                            {
                                // MetadataDate and ModifyDate below follow the same null test as
                                // CreateDate.
                                if (schemesSrc.XmpBasic.MetadataDate != null)
                                {
                                    schemesDst.XmpBasic.MetadataDate = schemesSrc.XmpBasic.MetadataDate;
                                }
                            }
                            break;
                        case XMPXBENUM.ModifyDate:
                            {
                                if (schemesSrc.XmpBasic.ModifyDate != null)
                                {
                                    schemesDst.XmpBasic.ModifyDate = schemesSrc.XmpBasic.ModifyDate;
                                }
                            }
                            break;
                        case XMPXBENUM.Nickname:
                            {
                                // Nickname is the last slot (index 6) and is copied under the same
                                // non-empty rule.
                                if (!string.IsNullOrEmpty(schemesSrc.XmpBasic.Nickname))
                                {
                                    schemesDst.XmpBasic.Nickname = schemesSrc.XmpBasic.Nickname;
                                }
                            }
                            break;
                    }
                }
            }
        }
        #endregion
    }
}
