/*
 * Wraps a hosted WinForms DateTimePicker in a WPF user control and mirrors its date into a two-way
 * bindable Value dependency property. Dates flow both ways: the picker's ValueChanged event writes
 * Value, and the Value change callback writes the date back into the picker and a text box,
 * replacing the placeholder text. A button click or the Space key opens the calendar by posting a
 * native window message to the picker's handle. Keyboard handlers move focus back to the WPF
 * button. Loaded and Unloaded subscribe to system parameter changes so the resource theme follows
 * Windows high contrast mode.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Keys = System.Windows.Forms.Keys;
using PreviewKeyDownEventArgs = System.Windows.Forms.PreviewKeyDownEventArgs;

namespace PIIScanner.WPFUI.Controls
{
    /// <summary>
    /// DatePicker.xaml 的交互逻辑
    /// </summary>
    public partial class DatePicker : UserControl
    {
        /// <summary>
        /// Binds two-way by default, so a plain XAML binding also receives dates picked in the
        /// calendar; the callback runs only when the stored value really changes.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(DateTime), typeof(DatePicker),
                new FrameworkPropertyMetadata(OnValuePropertyChanged) { BindsTwoWayByDefault = true });

        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_KILLFOCUS = 0x0008;

        private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var datePickerControl = (DatePicker)d;

            // The default DateTime is treated as no date: the placeholder stays visible and the
            // picker is left as it is.
            if (datePickerControl.Value != default(DateTime))
            {
                // Writing the picker raises its ValueChanged, which sets Value to the same date;
                // the round trip stops there because an equal value raises no property change.
                datePickerControl.wfDatePicker.Value = datePickerControl.Value;
                datePickerControl.dateTextBox.Text = datePickerControl.Value.ToString("d");
                datePickerControl.defaultText.Visibility = Visibility.Hidden;
                datePickerControl.dateTextBox.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// PostMessage only queues the message, so the picker handles it after the current WPF
        /// handler has returned.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        static extern bool PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        public DatePicker()
        {
            InitializeComponent();

            wfDatePicker.ValueChanged += WfDatePicker_ValueChanged;
        }

        private void WfDatePicker_ValueChanged(object sender, EventArgs e)
        {
            Value = (sender as System.Windows.Forms.DateTimePicker).Value;
        }

        #region properties

        public DateTime Value
        {
            get { return (DateTime)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        #endregion

        private void DateTime_Click(object sender, EventArgs e)
        {
            // A system key-down for the Down key is the Alt+Down gesture, which the WinForms
            // DateTimePicker answers by dropping down its calendar.
            PostMessage(wfDatePicker.Handle, WM_SYSKEYDOWN, (int)Keys.Down, 0);
        }

        private void PickerButton_Click(object sender, RoutedEventArgs e)
        {
            DateTime_Click(null, null);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    // Makes the hosted picker behave as if it had lost focus; marking the key
                    // handled stops WPF from routing Return any further.
                    PostMessage(wfDatePicker.Handle, WM_KILLFOCUS, 0, 0);
                    e.Handled = true;
                    break;
                case Key.Space:
                    // Focus is set first, so the picker already holds focus when it processes the
                    // queued open message.
                    wfDatePicker.Focus();
                    DateTime_Click(null, null);
                    e.Handled = true;
                    break;
                default:
                    break;
            }

            base.OnPreviewKeyDown(e);
        }

        private void wfDatePicker_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // KeyData includes modifier bits, so only the bare keys match; Shift+Tab or Alt+Space
            // fall through and leave focus in the picker.
            if (e.KeyData == Keys.Tab || e.KeyData == Keys.Escape || e.KeyData == Keys.Return || e.KeyData == Keys.Space)
            {
                pickerButton.Focus();
            }
        }

        #region high contrast mode support

        private void DatePicker_Loaded(object sender, RoutedEventArgs e)
        {
            // The event is static and keeps a reference to this control until Unloaded removes the
            // handler; each Loaded is paired with one removal.
            SystemParameters.StaticPropertyChanged += SystemParameters_StaticPropertyChanged;
            if (SystemParameters.HighContrast)
            {
                // Without high contrast, the resources already loaded stay as they are.
                SetTheme();
            }
        }

        private void DatePicker_Unloaded(object sender, RoutedEventArgs e)
        {
            SystemParameters.StaticPropertyChanged -= SystemParameters_StaticPropertyChanged;
        }

        private void SystemParameters_StaticPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HighContrast")
            {
                SetTheme();
            }
        }

        private void SetTheme()
        {
            // Needs at least one merged dictionary in the control's resources; clearing its nested
            // dictionaries means exactly one theme dictionary remains after the Add below.
            Resources.MergedDictionaries[0].MergedDictionaries.Clear();

            string themeUri = "pack://application:,,,/WPFUI/Themes/{0}.xaml";

            string themeUriHighContrast = string.Format(themeUri, "HighContrastTheme");
            string themeUriDefault = string.Format(themeUri, "QuavoTorColorTheme");

            Uri sourceUri;

            if (SystemParameters.HighContrast)
            {
                sourceUri = new Uri(themeUriHighContrast, UriKind.RelativeOrAbsolute);
            }
            else
            {
                sourceUri = new Uri(themeUriDefault, UriKind.RelativeOrAbsolute);
            }

            Resources.MergedDictionaries[0].MergedDictionaries.Add(new ResourceDictionary { Source = sourceUri });
        }

        #endregion
    }
}
