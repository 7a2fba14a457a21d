using System;
using System.Runtime.InteropServices;

namespace WXFSGNPDF
{
    /// <summary>
    /// Within this code only OUT_OF_MEMORY is ever set. NONE is the field default.
    /// </summary>
    public enum ConversionErrorNum
    {
        /// <summary>
        /// Zero is the default value of an unset field, so a SignPDF that recorded no error reports
        /// NONE.
        /// </summary>
        NONE = 0,
        OUT_OF_MEMORY,
    }

    /// <summary>
    /// Remembered answer to the already-signed prompt, kept by the caller between files.
    /// </summary>
    public enum TaskDialogChoice
    {
        /// <summary>
        /// Zero means no answer is remembered, and the dialog is shown.
        /// </summary>
        NONE = 0,
        /// <summary>
        /// Signs every later already-signed file without asking.
        /// </summary>
        SIGN_NEW_CERTIFICATE,
        /// <summary>
        /// Set when skip is chosen with the checkbox ticked.
        /// </summary>
        SKIP,
        /// <summary>
        /// Set when a skipped file's temp copy is deleted. Reusing it also sets
        /// verificationChecked.
        /// </summary>
        SKIPSIGNEDFILE
    }

    /// <summary>
    /// 枚举类 转换结果
    /// </summary>
    public enum OperateResult
    {
        /// <summary>
        /// Output in SignPDF returns only SUCCESS or FAIL.
        /// </summary>
        WCPO_RESULT_SUCCESS = 0,
        WCPO_RESULT_CANCEL = 1,
        WCPO_RESULT_UNKNOWN = 2,
        WCPO_RESULT_FAIL = 3,
    }

    /// <summary>
    /// 提供一个和COM交互的接口
    /// </summary>
    #region 供WinCOM调用的接口
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("980B5488-4803-4A23-9AC1-EA3D4B8F6048")]//GUID
    public interface WXFSGNPDFInterface
    {
        /// <summary>
        /// 初始化许可证文件。
        /// 返回true表示初始化成功，false表示初始化失败，请在调用前先确认License是否存在
        /// </summary>
        [DispId(1)]
        bool InitLicense();

        /// <summary>
        /// 设置源文件路径
        /// 返回true表示设定成功，false表示设定失败，请在调用前先确认信息文件是否存在
        /// </summary>
        /// <param name="sourceFile">源文件路径</param>
        /// <returns>设置成功还是失败</returns>
        [DispId(2)]
        bool SetSourceFile(IntPtr parent, String sourceFile);

        /// <summary>
        /// 进行转换，并返回转换的结果
        /// 请先初始化license和设定源文件，以及信息文件，才能开始转换
        /// 返回true表示转换成功，false表示转换失败
        /// </summary>
        /// <returns>转换成功还是失败</returns>
        [DispId(3)]
        bool Transform(string password, string reason, string location);

        /// <summary>
        /// 获得错误码
        /// </summary>
        /// <returns></returns>
        [DispId(4)]
        int GetErrorCode();

        /// <summary>
        /// 获得错误详细描述
        /// </summary>
        /// <returns></returns>
        [DispId(5)]
        String GetErrorDescription();

        /// <summary>
        /// 终止转换
        /// </summary>
        [DispId(6)]
        void Abort();

        /// <summary>
        /// 设置签名
        /// </summary>
        /// <param name="CertFile"></param>
        [DispId(7)]
        void SetCertFile(
                        string CertFile,
                        string issuer,
                        string certStoreName,
                        string certSerialNumber,
                        bool isFromWindowsStore);

        /// <summary>
        /// 转换前对文件进行的处理
        /// </summary>
        [DispId(8)]
        bool IsFileValid(string targetFilePath);

        /// <summary>
        /// 重置对话框的返回值
        /// </summary>
        [DispId(9)]
        void ResetTaskDialogChoice();

        /// <summary>
        /// 密码验证
        /// </summary>
        [DispId(10)]
        bool VerfiyPassword(string filePath, string password);

        /// <summary>
        /// 证书的存在性检验
        /// </summary>
        /// <param name="certFromWinStore"></param>
        /// <param name="certPath"></param>
        /// <param name="certStoreName"></param>
        /// <param name="certIssuer"></param>
        /// <param name="serialNumber"></param>
        /// <returns></returns>
        [DispId(11)]
        bool CheckCertificateExists(
                                                    bool certFromWinStore,
                                                    string certPath,
                                                    string certStoreName,
                                                    string certIssuer,
                                                    string serialNumber
                                                );
        /// <summary>
        /// 文件转换跳过
        /// </summary>
        /// <returns></returns>
        [DispId(12)]
        bool IsFileSkiped();
    };
    #endregion
}
