using System;

namespace CloudStoragePicker
{
    /// <summary>
    /// The order the panes list picker entries in: by group first (drives, then folders, then
    /// files), then by name as Explorer orders names (case ignored, runs of digits compared as
    /// numbers, so "file2" comes before "file10").
    /// </summary>
    public static class PickerEntryComparer
    {
        /// <summary>
        /// Below 0 when x's group lists before y's.
        /// </summary>
        public static int CompareGroup(IPickerEntry x, IPickerEntry y)
        {
            return ((int)x.SortGroup).CompareTo((int)y.SortGroup);
        }

        /// <summary>
        /// Compares the display names; descending turns the order round.
        /// </summary>
        public static int CompareName(IPickerEntry x, IPickerEntry y, bool ascending)
        {
            int result = CompareLogical(NameOf(x), NameOf(y));
            return ascending ? result : -result;
        }

        static string NameOf(IPickerEntry entry)
        {
            return (string.IsNullOrEmpty(entry.DisplayName) ? entry.Name : entry.DisplayName) ?? string.Empty;
        }

        static int CompareLogical(string x, string y)
        {
            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    int si = i, sj = j;
                    while (si < x.Length && x[si] == '0') si++;
                    while (sj < y.Length && y[sj] == '0') sj++;
                    int ei = si, ej = sj;
                    while (ei < x.Length && char.IsDigit(x[ei])) ei++;
                    while (ej < y.Length && char.IsDigit(y[ej])) ej++;
                    // More significant digits is the larger number; equal lengths compare digit
                    // by digit.
                    int lengths = (ei - si).CompareTo(ej - sj);
                    if (lengths != 0)
                        return lengths;
                    int digits = string.CompareOrdinal(x, si, y, sj, ei - si);
                    if (digits != 0)
                        return Math.Sign(digits);
                    i = ei;
                    j = ej;
                }
                else
                {
                    int c = string.Compare(x, i, y, j, 1, StringComparison.CurrentCultureIgnoreCase);
                    if (c != 0)
                        return Math.Sign(c);
                    i++;
                    j++;
                }
            }
            return (x.Length - i).CompareTo(y.Length - j);
        }
    }
}
