/*
 * Holds the password the dialog hands back, plus a warning-visibility value.
 */
using System.Windows;

namespace WXFSGNPDF.SgnPDFDlg.ViewModel
{
    class PDFFilePasswordViewModel
    {
        public string PassWord
        {
            get; set;
        }

        public Visibility ShowWarningMessage { get; set; }

        public PDFFilePasswordViewModel()
        {
        }
    }
}
