namespace WXFSGNPDF.ConvertUtil
{
    /// <summary>
    /// 签名转换接口
    /// </summary>
    public interface IConvert
    {
        /// <summary>
        /// 输出目标文件
        /// </summary>
        OperateResult Output(TransParam param);

        /// <summary>
        /// 检查目标文件是否能够转换
        /// </summary>
        bool CheckDocument();

        /// <summary>
        /// 检查源文件是否已签名
        /// </summary>
        bool CheckSourceFile(TransParam param, ref TaskDialogChoice choice, ref bool verificationChecked);

        /// <summary>
        /// 获取转换错误号
        /// </summary>
        ConversionErrorNum GetConversionErrorNum();
    }
}
