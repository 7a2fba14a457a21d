/*
 * WPF value converters for bindings. Two of them turn a bool into a Visibility, optionally
 * inverted or using Hidden instead of Collapsed, and one picks a segment out of a pipe-delimited
 * string. Only BoolToVisibilityValueConverter converts back; the other two return null from
 * ConvertBack.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace UXNag.Utils
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class InvertBoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                         System.Globalization.CultureInfo culture)
        {
            // Convert.ToBoolean treats null as false, so a null binding value shows the element
            // while true collapses it.
            return System.Convert.ToBoolean(value) ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BoolToVisibilityValueConverter : IValueConverter
    {
        // Should the Visibility be calculated as Hidden instead of Collapsed
        public bool UseHiddenState { get; set; }
        private bool _invert = false;

        public bool Invert
        {
            get { return _invert; }
            set { _invert = value; }
        }

        public object Convert(object value, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            Visibility hiddenOrCollapsedVisibility;
            // Any non-null ConverterParameter forces Hidden whatever its value, so the hidden
            // element keeps its layout space.
            if (this.UseHiddenState || (parameter != null))
            {
                hiddenOrCollapsedVisibility = Visibility.Hidden;
            }
            else
            {
                hiddenOrCollapsedVisibility = Visibility.Collapsed;
            }

            // Example: value true with Invert set and no parameter yields Collapsed, and value
            // false yields Visible. The value must be a boxed bool, or the cast throws.
            if (this.Invert)
                return ((bool)value) ?
                   hiddenOrCollapsedVisibility : Visibility.Visible;
            else
                return ((bool)value) ?
                   Visibility.Visible : hiddenOrCollapsedVisibility;
        }

        public object ConvertBack(object value, Type targetType,
                object parameter, System.Globalization.CultureInfo culture)
        {
            // Hidden and Collapsed both count as not visible, so converting back loses which of
            // the two was shown.
            if (this.Invert)
                return (Visibility)value != Visibility.Visible;
            else
                return (Visibility)value == Visibility.Visible;
        }
    }
    
    [ValueConversion(typeof(string), typeof(string))]
    public class SplitStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                                         System.Globalization.CultureInfo culture)
        {
            string stringValue = (string)value;
            // The parameter must be a numeric string, since Int32.Parse throws otherwise. It is
            // the zero-based segment index.
            int index = Int32.Parse((string)parameter);
            if (!string.IsNullOrEmpty(stringValue))
            {
                string[] brokenString = stringValue.Split('|');
                // Example: value a|b|c with parameter 1 returns b. Parameter 3 or -1 falls through
                // to an empty string, as does a null or empty value.
                if (index >= 0 && index < brokenString.Length)
                {
                    return brokenString[index];
                }
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
