/*
 * Four name-check results numbered 1 to 4, so default(ValidateNameError), which is 0, matches none
 * of them.
 */
using System.Windows;

using CloudStoragePicker;
using CloudStoragePicker.V240;
using CloudStoragePicker.PickerEntry;

namespace CloudStoragePicker.V230.WPFUI.ViewModel
{
    internal enum ValidateNameError
    {
        AvailableFileName = 1,
        DuplicateFileName = 2,
        InvaildFileName = 3,
        EmptyFileName = 4
    }
}
