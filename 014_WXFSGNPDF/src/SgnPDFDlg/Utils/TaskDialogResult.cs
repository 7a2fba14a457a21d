using System.Windows.Forms;

namespace WXFSGNPDF.SgnPDFDlg.Utils
{
    /// <summary>
    /// TaskDialog的返回结果
    /// </summary>
    public struct TaskDialogResult
    {
        /// <summary>
        /// 复选框: 验证检查复选框选中时为真
        /// </summary>
        public bool verificationChecked;
        /// <summary>
        /// 单选按钮结果
        /// </summary>
        public int radioButtonResult;
        /// <summary>
        /// 对话框返回值
        /// </summary>
        public DialogResult dialogResult;
    }
}
