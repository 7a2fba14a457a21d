/*
 * Combobox item that filters the file list by a size category fixed when it is built. The
 * constructor picks the item's label from the category, and the click passes the stored category
 * to ListViewModel.FilterFilesBySize.
 */
using System.Reflection;
using GalroVel.Properties;

namespace GalroVel.ViewModel.ComboBoxViewModels
{
    /// <summary>
    /// Implements the file size filter combobox model.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class FileSizeFilterViewModel : ComboBoxBaseViewModels
    {
        /// <summary>
        /// Set once in the constructor and read on every click.
        /// </summary>
        private FileSizeFilterType _filterType;

        public FileSizeFilterViewModel(FileSizeFilterType filterType)
        {
            switch (filterType)
            {
                // This case sets the labels but does not assign _filterType, so the field keeps
                // its default enum value.
                case FileSizeFilterType.All:
                    Content = Resources.FILE_SIZE_FILTER_ALL;
                    Description = Resources.FILE_SIZE_FILTER_ALL;
                    break;
                case FileSizeFilterType.Tiny:
                    Content = Resources.FILE_SIZE_FILTER_TINY;
                    Description = Resources.FILE_SIZE_FILTER_TINY;
                    _filterType = filterType;
                    break;
                case FileSizeFilterType.Small:
                    Content = Resources.FILE_SIZE_FILTER_SMALL;
                    Description = Resources.FILE_SIZE_FILTER_SMALL;
                    _filterType = filterType;
                    break;
                case FileSizeFilterType.Medium:
                    Content = Resources.FILE_SIZE_FILTER_MEDIUM;
                    Description = Resources.FILE_SIZE_FILTER_MEDIUM;
                    _filterType = filterType;
                    break;
                case FileSizeFilterType.Large:
                    Content = Resources.FILE_SIZE_FILTER_LARGE;
                    Description = Resources.FILE_SIZE_FILTER_LARGE;
                    _filterType = filterType;
                    break;
                case FileSizeFilterType.Huge:
                    Content = Resources.FILE_SIZE_FILTER_HUGE;
                    Description = Resources.FILE_SIZE_FILTER_HUGE;
                    _filterType = filterType;
                    break;
                case FileSizeFilterType.Gigantic:
                    Content = Resources.FILE_SIZE_FILTER_GIGANTIC;
                    Description = Resources.FILE_SIZE_FILTER_GIGANTIC;
                    _filterType = filterType;
                    break;
                // An unrecognized value leaves Content and Description unset (null) but still
                // makes the item filter with All.
                default:
                    _filterType = FileSizeFilterType.All;
                    break;
            }
        }

        protected override bool CanExecute(object arg)
        {
            // Enabled only while the current folder has at least one entry.
            return ListViewNavigator.GalroVelInfo.CurrentFolder.Entries.Count > 0;
        }

        protected override void ExecuteAction(object obj)
        {
            // BGTViewModels must be set before the click, since the filter is applied through its
            // ListViewModel.
            BGTViewModels.ListViewModel.FilterFilesBySize(_filterType);
        }
    }
}
