namespace WXFSGNPDF.ConvertUtil
{
    /// <summary>
    /// Only the most recent SignPDF is kept in the static field; each call replaces it.
    /// </summary>
    public class ConvertFactory
    {
        /// <summary>
        /// 创建签名对象
        /// 转换PDF目标文件为PDF
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static IConvert CreateConvertion(string filePath,TransParam param)
        {
            convert=new SignPDF(filePath, param);
            return convert;
        }
        /// <summary>
        /// 签名对象
        /// 转换PDF目标文件为PDF
        /// </summary>
        private static SignPDF convert;
    }
}
