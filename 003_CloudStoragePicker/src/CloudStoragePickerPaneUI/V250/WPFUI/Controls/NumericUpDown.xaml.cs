/*
 * A text box with up and down buttons that accepts only digits and steps its value within 16 to
 * 32767. PreviewTextInputHandler filters typed input. The button handlers parse the value, step
 * it, clamp it, write it back, then focus the box and select its text.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Controls
{
    /// <summary>
    ///     NumericUpDown.xaml 的交互逻辑
    /// </summary>
    public partial class NumericUpDown : UserControl
    {
        public NumericUpDown()
        {
            InitializeComponent();
        }

        public string Numeric
        {
            get => NumericTextBox.Text;
            set => NumericTextBox.Text = value;
        }

        bool IsTextAllowed(string inputText)
        {
            var newText = inputText.ToCharArray();
            foreach (var charKey in newText)
            {
                // Any character outside 0 to 9, including signs and separators, rejects the whole
                // input. An empty string passes.
                if (charKey < '0' || charKey > '9')
                    return false;
            }

            return true;
        }

        private void StandardizationInput(ref int value)
        {
            // Clamps in place, so 32768 becomes 32767 and 1 becomes 16.
            if (value > 32767) value = 32767;
            if (value < 16) value = 16;
        }

        private void PreviewTextInputHandler(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void CustomUpButtonClick(object sender, RoutedEventArgs e)
        {
            // Empty or unparsable text counts as 0, so the first click up gives 1, which is
            // clamped to 16.
            var tmpValue = (int.TryParse(NumericTextBox.Text, out var currentValue) ? currentValue : 0) + 1;
            StandardizationInput(ref tmpValue);
            NumericTextBox.Text = tmpValue.ToString();
            NumericTextBox.Focus();
            NumericTextBox.SelectAll();
        }

        private void CustomDownButtonClick(object sender, RoutedEventArgs e)
        {
            var tmpValue = (int.TryParse(NumericTextBox.Text, out var currentValue) ? currentValue : 0) - 1;
            StandardizationInput(ref tmpValue);
            NumericTextBox.Text = tmpValue.ToString();
            NumericTextBox.Focus();
            NumericTextBox.SelectAll();
        }
    }
}
