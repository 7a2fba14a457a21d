/*
 * Declares a refreshable list with a read-write show-all switch and two yes-or-no queries about
 * its available items.
 */
namespace CloudStoragePickerPaneUI.V250.WPFUI.Controls
{
    /// <summary>
    /// List of convert items
    /// </summary>
    internal interface IConvertList
    {
        void Refresh();

        bool ShowAllConvert
        {
            get;
            set;
        }

        bool HasAvailableItems();

        bool IsAvailableItemsExceed();
    }
}
