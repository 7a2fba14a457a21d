using System;

namespace CloudStoragePicker
{
    /// <summary>
    /// Layout helpers of the panes. Partial, so each part can declare the helpers it adds.
    /// </summary>
    public static partial class UIUtils
    {
        /// <summary>
        /// Layout values closer than this are taken as equal, so rounding in device-independent
        /// pixels does not flip a comparison.
        /// </summary>
        private const double LayoutEpsilon = 1.53E-06;

        private static bool AreClose(double value1, double value2)
        {
            if (value1 == value2)
                return true;
            double tolerance = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * LayoutEpsilon;
            double delta = value1 - value2;
            return -tolerance < delta && tolerance > delta;
        }

        /// <summary>
        /// value1 is less than value2 and not close to it.
        /// </summary>
        public static bool LessThan(double value1, double value2)
        {
            return value1 < value2 && !AreClose(value1, value2);
        }

        /// <summary>
        /// value1 is greater than value2 and not close to it.
        /// </summary>
        public static bool GreaterThan(double value1, double value2)
        {
            return value1 > value2 && !AreClose(value1, value2);
        }
    }
}
