using System;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Remoting.Services;
using System.Security.Policy;

namespace SYRITRO
{
    /// <summary>
    /// The GUID and IUnknown layout form the COM contract seen by native callers; changing the GUID
    /// or reordering members breaks clients already built against it.
    /// </summary>
    [Guid("697822B6-E3AE-4712-B624-7B2DA1FEC629")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface SYRITROInterface
    {
		/// <summary>
        /// 初始化许可证
        /// </summary>
        /// <returns>成功返回true，失败返回false</returns>
        [DispId(1)]
        bool InitLicense();
        
		/// <summary>
        /// 设置要处理的文档路径
        /// </summary>
        /// <param name="sourceFile">文档路径</param>
        /// <returns>成功返回true，失败返回false</returns>
        [DispId(2)]
        bool SetSourceFile(string sourceFile);

		/// <summary>
        /// 删除文档中的指定元数据
        /// </summary>
        /// <param name="outputFile">输出文档路径</param>
        /// <returns>成功返回true，失败返回false</returns>
        [DispId(3)]
        bool Transform(string outputFile);

		/// <summary>
        /// 设置需要删除的元数据类型
        /// </summary>
        /// <param name="options">要删除的元数据类型数组</param>
        [DispId(4)]
        void SetRemoveOption(Int32[] options);

		/// <summary>
        /// 获取错误码
        /// </summary>
        /// <returns>错误码</returns>
        [DispId(5)]
        Int32 GetErrorCode();

		/// <summary>
        /// 获取错误信息
        /// </summary>
        /// <returns>错误信息</returns>
        [DispId(6)]
        string GetErrorDescription();
        /// <summary>
        /// 中断处理过程
        /// </summary>
        [DispId(7)]
        void Abort();
    }

	// 定义元数据类型
#if DUPLICATE_XMP_ENUMS // second copy of the four XMP enums; the build uses the one in Data.cs
    internal enum XMPXBENUM
    {
        /// <summary>
        /// Each metadata group has its own thousand block (DC 2000, PDF 3000, Photoshop 4000, basic
        /// 5000), so one Int32 array passed to SetRemoveOption can mix fields from any group
        /// without clashes.
        /// </summary>
        BaseUrl = 5000,
        CreateDate = 5001,
        CreatorTool = 5002,
        Label = 5003,
        MetadataDate = 5004,
        ModifyDate = 5005,
        Nickname = 5006,
    }

    /// <summary>
    /// New fields should take the next free value inside their group's block; reusing or
    /// renumbering an existing value changes what callers' stored codes remove.
    /// </summary>
    internal enum XMPPSENUM
    {
        AuthorsPosition = 4000,
        CaptionWriter = 4001,
        City = 4002,
        Country = 4003,
        Credit = 4004,
        DateCreated = 4005,
        Headline = 4006,
        History = 4007,
        Instructions = 4008,
        Source = 4009,
        State = 4010,
    }

    internal enum XMPDCENUM
    {
        /// <summary>
        /// Member names repeat across groups (Source is 2002 here and 4009 in XMPPSENUM), so only
        /// the numeric value identifies a field.
        /// </summary>
        Contributors = 2000,
        Creators = 2001,
        Source = 2002,
        Subject = 2003,
    }

    internal enum XMPPDFENUM
    {
        Keywords = 3000,
        Producer = 3001,
    }
#endif
}
