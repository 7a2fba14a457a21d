/*
 * Orders two file-pane entries by a chosen date column for a sortable table view. The shared group
 * comparison decides first. Within a group the selected date decides. Pairs where neither entry
 * has a date, or where the dates are equal, fall back to ascending name order whatever direction
 * was asked for.
 */
using System;
using CloudStorageService;
using CloudStoragePicker.V240.WPFUI.Model;

namespace CloudStoragePicker.V240.WPFUI
{
    static class WPFPickerEntryComparer
    {
        public static int CompareDate(WpfCloudEntry x, WpfCloudEntry y, TableViewColumnsPropertyName _dateName, bool ascending)
        {
            // Group order is negated with everything else when sorting descending, so the groups
            // themselves reverse.
            int group = PickerEntryComparer.CompareGroup(x.Entry, y.Entry);
            if (group != 0)
            {
                if (!ascending)
                    return -group;

                return group;
            }

            DateTime? xValue = null;
            DateTime? yValue = null;
            switch (_dateName)
            {
                case TableViewColumnsPropertyName.Column_Date_Created:
                    xValue = x.DateCreated;
                    yValue = y.DateCreated;
                    break;

                case TableViewColumnsPropertyName.Column_Date_Modified:
                // With no date column chosen, entries sort by the same Time value as the modified
                // column.
                case TableViewColumnsPropertyName.Column_Date_None:
                    xValue = x.Time;
                    yValue = y.Time;
                    break;

                case TableViewColumnsPropertyName.Column_Date_Taken:
                    xValue = x.DateTaken;
                    yValue = y.DateTaken;
                    break;
            }

            if (!xValue.HasValue && !yValue.HasValue)
                return PickerEntryComparer.CompareName(x.Entry, y.Entry, true);

            // An undated entry sorts before dated ones ascending and after them descending; for
            // example x undated and y dated gives -1 ascending and 1 descending.
            if (ascending)
            {
                if (!xValue.HasValue && yValue.HasValue)
                    return -1;
                if (xValue.HasValue && !yValue.HasValue)
                    return 1;
            }
            else
            {
                if (!xValue.HasValue && yValue.HasValue)
                    return 1;
                if (xValue.HasValue && !yValue.HasValue)
                    return -1;
            }
                        
            if (xValue != yValue)
            {
                group = xValue > yValue ? 1 : -1;
                if (!ascending)
                    return -group;

                return group;
            }
            else
            {
                //same date, then compare name
                return PickerEntryComparer.CompareName(x.Entry, y.Entry, true);
            }
        }
    }
}
