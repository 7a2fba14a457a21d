/*
 * Multi-binding converter that reports whether two bound values have the same string form.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Controls;
using GalroVel.Model;
using GalroVel.CommonUtils;

namespace GalroVel.Controls
{
    public class NameCompareConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A count other than two, or any null, yields false. The ToString results are compared
            // ordinally, so 5 and "5" match.
            if (values.Length == 2 && values[0] != null && values[1] != null)
            {
                return (values[0].ToString() == values[1].ToString()) ? true : false;
            }
            else
            {
                return false;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
