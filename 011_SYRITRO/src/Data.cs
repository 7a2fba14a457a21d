using System.Collections.Generic;

namespace SYRITRO
{
    /// <summary>
    /// 异常类型
    /// </summary>
    internal enum ErrorNum
    {
        /// <summary>
        /// Codes are implicit, counting up from NONE = 0.
        /// </summary>
        NONE,				//无异常
        INITERROR,			//初始化异常
        FILEERROR,			//文档异常
        CONVERTERROR,		//转换异常
        FILEVERSIONERROR,	//文档版本异常
    }

    #region RemoveOptions
    /// <summary>
    /// 删除类型的数据结构
    /// </summary>
    public struct RemoveOptions
    {
        /// <summary>
        /// Each list holds the int codes of the properties chosen for removal; a null list throws
        /// when read, and an empty list removes nothing.
        /// </summary>
        public List<int> ExifData;
        public List<int> XmpDCData;
        public List<int> XmpPDFData;
        public List<int> XmpPSData;
        public List<int> XmpXBData;
        /// <summary>
        /// Holds DOCUMENTENUM codes for Office and PDF document properties.
        /// </summary>
        public List<int> DocumentData;
    }
    #endregion

    #region 元数据适用于所有文档类型的属性
    /// <summary>
    /// Exif元数据删除类型
    /// </summary>
    internal enum EXIFENUM
    {
        /// <summary>
        /// 摄影师姓名
        /// </summary>
        JEI_Artist = 1000,
        /// <summary>
        /// 文件创建日期时间
        /// </summary>
        JEI_DateTime,
        /// <summary>
        /// 图像名称描述
        /// </summary>
        JEI_ImageDescription,
        /// <summary>
        /// 摄影器材制造产商的名称
        /// </summary>
        JEI_Make,
        /// <summary>
        /// 摄影器材的型号
        /// </summary>
        JEI_Model,
        /// <summary>
        /// 图像处理软件的名称
        /// </summary>
        JEI_Software,
        /// <summary>
        /// 摄影器材的序列号
        /// </summary>
        BodySerialNumber,
        /// <summary>
        /// 摄影器材拥有者的姓名
        /// </summary>
        CameraOwnerName,
        /// <summary>
        /// 文档的GPS数据
        /// </summary>
        GPSData,
        /// <summary>
        /// 文档的比较说明的用户注释
        /// </summary>
        UserComment,
    }
    #endregion

    #region Xmp元数据除Pdf外所有文档类型属性
    /// <summary>
    /// XmpDC元数据类型
    /// </summary>
    internal enum XMPDCENUM
    {
        /// <summary>
        /// 对文档内容做出贡献的人和组织列表
        /// </summary>
        Contributors = 2000,
        /// <summary>
        /// 生成内容的人和组织列表
        /// </summary>
        Creators,
        /// <summary>
        /// 内容的来源
        /// </summary>
        Source,
        /// <summary>
        /// 内容的描述列表
        /// </summary>
        Subject,
    }

    /// <summary>
    /// 元数据仅适用于Pdf文档类型的属性
    /// </summary>
    internal enum XMPPDFENUM
    {
        /// <summary>
        /// 要搜索文档的关键字
        /// </summary>
        Keywords = 3000,
        /// <summary>
        /// 创建合并或转换为PDF的应用程序
        /// </summary>
        Producer,
    }

    /// <summary>
    /// 元数据仅适用于Office或Image文档类型的属性
    /// </summary>
    internal enum XMPPSENUM
    {
        /// <summary>
        /// 记者的职位
        /// </summary>
        AuthorsPosition = 4000,
        /// <summary>
        /// 文档的标题
        /// </summary>
        CaptionWriter,
        /// <summary>
        /// 拍摄照片的城市
        /// </summary>
        City,
        /// <summary>
        /// 拍摄照片的国家
        /// </summary>
        Country,
        /// <summary>
        /// 文档的所有职责
        /// </summary>
        Credit,
        /// <summary>
        /// 创作照片的日期
        /// </summary>
        DateCreated,
        /// <summary>
        /// 检索提供此文档的个人或组织
        /// </summary>
        Headline,
        /// <summary>
        /// 摄影师改变文档的历史日志
        /// </summary>
        History,
        /// <summary>
        /// 照片的重要说明
        /// </summary>
        Instructions,
        /// <summary>
        /// 照片的原始来源
        /// </summary>
        Source,
        /// <summary>
        /// 拍摄照片的州或省
        /// </summary>
        State,
    }

    /// <summary>
    /// 元数据仅适用于Svg和Ico以外的所有文档类型的属性
    /// </summary>
    internal enum XMPXBENUM
    {
        /// <summary>
        /// 该文档中相对URL的基本路径
        /// </summary>
        BaseUrl = 5000,
        /// <summary>
        /// 最初创建文档的应用程序的日期和时间
        /// </summary>
        CreateDate,
        /// <summary>
        /// 最初创建文档的应用程序的名称
        /// </summary>
        CreatorTool,
        /// <summary>
        /// 包含文档的相片专辑
        /// </summary>
        Label,
        /// <summary>
        /// 上次修改文档的当前版本使用的应用程序的日期和时间
        /// </summary>
        MetadataDate,
        /// <summary>
        /// 上次修改文档内容的日期和时间
        /// </summary>
        ModifyDate,
        /// <summary>
        /// 文档的名称
        /// </summary>
        Nickname,
    }
    #endregion

    #region Document元数据适用于Office文档类型的属性
    /// <summary>
    /// Document元数据类型
    /// </summary>
    internal enum DOCUMENTENUM
    {
        /// <summary>
        /// 负责文档的内容
        /// </summary>
        Author = 6000,
        /// <summary>
        /// 描述文档
        /// </summary>
        Category = 6001,
        /// <summary>
        /// 文档下方关于此次文档的评论
        /// </summary>
        Comments = 6002,
        /// <summary>
        /// 文档创建的时间
        /// </summary>
        CreatedDate = 6003,
        /// <summary>
        /// 文档关联的公司
        /// </summary>
        Company = 6004,
        /// <summary>
        /// 文档的URL地址
        /// </summary>
        HyperlinkBase = 6005,
        /// <summary>
        /// 要搜索文档名称的关键字
        /// </summary>
        Keywords = 6006,
        /// <summary>
        /// 文档的经理
        /// </summary>
        Manager = 6007,
        /// <summary>
        /// 文档最后一次修改的时间
        /// </summary>
        ModifiedDate = 6008,
        /// <summary>
        /// 文档的主题
        /// </summary>
        Subject = 6009,
        /// <summary>
        /// 文档的标题
        /// </summary>
        Title = 6010,
        /// <summary>
        /// 最后修改文档者
        /// </summary>
        LastSavedBy = 6011,
        /// <summary>
        /// 文档的状态
        /// </summary>
        ContentStatus = 6012,
    }
    #endregion
}
