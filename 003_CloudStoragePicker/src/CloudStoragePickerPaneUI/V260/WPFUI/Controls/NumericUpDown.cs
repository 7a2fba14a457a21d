/*
 * Shows a whole number as text in a text box, lets the user type only ASCII digits, and steps the
 * value with up and down buttons. The two button handlers share the same path: read the text, add
 * or subtract one, clamp the result to 16–32767 with StandardizationInput, write it back, then
 * focus and select the text. Typed text is filtered character by character but not clamped; only
 * the buttons apply the range.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Controls
{
    /// <summary>
    /// NumericUpDown.xaml の相互作用ロジック
    /// </summary>
    public partial class NumericUpDown : UserControl
    {
        /// <summary>
        /// Reads and writes the text box directly, so a value set here is neither checked for
        /// digits nor held to the 16–32767 range.
        /// </summary>
        public string Numeric {
            get { return this.NumericTextBox.Text; }
            set
            {
                this.NumericTextBox.Text = value;
            }
        }
        public NumericUpDown()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 入力可能であることをチェック
        /// </summary>
        /// <param name="inputText"></param>
        /// <returns></returns>
        private bool IsTextAllowed(String inputText) {
            // Only the ASCII digits '0' to '9' pass, so full-width digits are rejected. Empty
            // text returns true.
            foreach (char c in inputText.ToCharArray())
            { // 入力されたテキスト文字列を文字に分解し、
              //     半角数字かどうか検証する。
                if (c < '0' || c > '9') return false; // false:非半角数字の文字を検出
            }
            return true; // true:半角数字のみ
        }

        /// <summary>
        /// 入力した値が正しいかチェック
        /// </summary>
        private void StandardizationInput(ref int value)
        {
            // Clamps in place to the closed range 16 to 32767, e.g. 32768 becomes 32767 and 15
            // becomes 16.
            if (value > 32767)
            {
                value = 32767;
            }
            if(value < 16)
            {
                value = 16;
            }
        }

        /// <summary>
        /// 入力した内容の数値チェック
        /// </summary>
        private void PreviewTextInputHandler(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled to true stops the typed text from reaching the text box, so any
            // non-digit in e.Text rejects the whole input.
            e.Handled = !IsTextAllowed(e.Text); // false:OK  true: Cancel
        }

        /// <summary>
        /// 上矢印ボタンをクリック
        /// </summary>
        private void CustomUpButtonClick(object sender, RoutedEventArgs e)
        {
            int current;
            // If the text does not parse, current is 0, so Up gives 1, which is clamped to 16.
            int.TryParse(this.NumericTextBox.Text, out current);
            int value = current + 1;
            StandardizationInput(ref value);
            this.NumericTextBox.Text = value.ToString();
            // Focusing and selecting all lets the next keystroke replace the stepped value.
            this.NumericTextBox.Focus();
            this.NumericTextBox.SelectAll();
        }

        /// <summary>
        /// 下矢印ボタンをクリック
        /// </summary>
        private void CustomDownButtonClick(object sender, RoutedEventArgs e)
        {
            int current;
            int.TryParse(this.NumericTextBox.Text, out current);
            // Text "16" gives 15, which is clamped back to 16, so Down stops at the lower bound;
            // unparsable text gives -1 and also ends at 16.
            int value = current - 1;
            StandardizationInput(ref value);
            this.NumericTextBox.Text = value.ToString();
            this.NumericTextBox.Focus();
            this.NumericTextBox.SelectAll();
        }
    }
}
