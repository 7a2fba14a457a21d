/*
 * Value converters for bindings: a date shown with a format parameter, a radio button's checked
 * state compared with an enum name, and byte counts shown as readable sizes.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using GalroVel.Controller;
using GalroVel.Model;

namespace GalroVel.Controls
{
    internal class StringFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or default DateTime shows as blank. Any other value must be a DateTime for the
            // cast.
            if (value == null || ((DateTime)value) == default(DateTime))
            {
                return string.Empty;
            }

            // Certain cultures use a forward slash instead of a backslash in DateTime.
            return string.Format(CultureInfo.CurrentCulture, (string)parameter, value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class RadioButtonEnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            // Checked when the enum value's name equals the parameter string.
            return (((WzBGTCommand)value).ToString() == (string)parameter);
        }
        public object ConvertBack(object value, Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            // Only a button turning checked writes back its parameter. Unchecking returns
            // DoNothing, so the source keeps the other button's value.
            if (!value.Equals(true))
                return System.Windows.Data.Binding.DoNothing;

            return parameter;
        }
    }

    public class ByteFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object paremeter, CultureInfo culture)
        {
            // The value must be a boxed Int64; the unboxing cast fails for other numeric types.
            return Utils.FormatBytes((Int64)(value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
