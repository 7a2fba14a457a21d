/*
 * An integer spin control built around a text box. Typed input is filtered to ASCII digits, and
 * the up and down buttons step the value by one and clamp it to 16 through 32767. Only the buttons
 * clamp; digits typed directly are kept as they are.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace CloudStoragePicker.V230.WPFUI.Controls
{
    /// <summary>
    ///     Interaction logic for NumericUpDown.xaml
    /// </summary>
    public partial class NumericUpDown
    {
        public NumericUpDown()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raw text of the box, with no parsing or range check on get or set.
        /// </summary>
        public string Numeric
        {
            get {
                return NumericTextBox.Text;
            }
            set {
                NumericTextBox.Text = value;
            }
        }

        private bool IsTextAllowed(string inputText)
        {
            // An empty string passes, because there is no character to reject.
            foreach (char ch in inputText.ToCharArray())
            {
                if (ch < '0' || ch > '9')
                    return false;
            }
            return true;
        }

        private void StandardizationInput(ref int value)
        {
            if (value > 32767)
                value = 32767;
            if (value < 16)
                value = 16;
        }

        private void PreviewTextInputHandler(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void CustomUpButtonClick(object sender, RoutedEventArgs e)
        {
            int current;
            // Text that does not parse, including numbers too large for int, leaves current at 0,
            // so Up gives 1, which is clamped to 16.
            int.TryParse(NumericTextBox.Text, out current);
            int newValue = current + 1;
            StandardizationInput(ref newValue);
            NumericTextBox.Text = newValue.ToString();
            NumericTextBox.Focus();
            // Selecting the whole text lets the next typed digits replace the value.
            NumericTextBox.SelectAll();
        }

        private void CustomDownButtonClick(object sender, RoutedEventArgs e)
        {
            int current;
            int.TryParse(NumericTextBox.Text, out current);
            int newValue = current - 1;
            StandardizationInput(ref newValue);
            NumericTextBox.Text = newValue.ToString();
            NumericTextBox.Focus();
            NumericTextBox.SelectAll();
        }
    }
}
