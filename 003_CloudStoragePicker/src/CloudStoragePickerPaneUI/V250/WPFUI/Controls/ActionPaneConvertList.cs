/*
 * Treats each row of a Grid as one convert option and shows or hides every element in that row
 * together. An option counts as available when the first element in its row is enabled. In the all
 * mode every available row is shown, while in the limited mode only the first four available rows
 * are shown. Visibility does not follow availability on its own, so Refresh must run after
 * IsEnabled changes.
 */
namespace CloudStoragePickerPaneUI.V250.WPFUI.Controls
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Linq;
    using System.Windows.Controls;

    /// <summary>
    /// Holds the elements that share one grid row and switches their Visibility as a group.
    /// </summary>
    public class ConvertItem
    {
        private List<UIElement> _uIElements;
        public ConvertItem(List<UIElement> list)
        {
            _uIElements = list;
        }
        public void Hide()
        {
            foreach (var element in _uIElements)
            {
                element.Visibility = Visibility.Collapsed;
            }
        }

        public void Show()
        {
            foreach (var element in _uIElements)
            {
                element.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Reads only the first element, so each row must have at least one child. Otherwise
        /// indexing the empty list throws.
        /// </summary>
        public bool IsAvailable { get { return _uIElements[0].IsEnabled; } }
    }

    public class ActionPaneConvertList : IConvertList
    {
        private List<ConvertItem> _converts = new List<ConvertItem>();

        /// <summary>
        /// The cap used by the limited mode and by IsAvailableItemsExceed.
        /// </summary>
        private readonly int _limitedConvertNumber = 4;

        /// <summary>
        /// Starts in the all mode, but nothing is shown or hidden until Refresh or the setter runs.
        /// </summary>
        private bool _showAllConvert = true;

        public ActionPaneConvertList(Grid grid)
        {
            // Elements with no Grid.Row set report row 0, so they join the first option. Elements
            // whose row index is at or past RowDefinitions.Count belong to no option.
            for (int rowNumber = 0; rowNumber < grid.RowDefinitions.Count; rowNumber++)
            {
                // The query captures rowNumber, so ToList must run inside the loop; a deferred
                // query would see the final value of the loop variable.
                var collections = grid.Children.Cast<UIElement>()
                              .Where(i => Grid.GetRow(i) == rowNumber);
                
                _converts.Add(new ConvertItem(collections.ToList()));
            }
        }

        private void ShowAll()
        {
            _showAllConvert = true;
            foreach(var item in _converts)
            {
                if(item.IsAvailable)
                {
                    item.Show();
                }
                else
                {
                    item.Hide();
                }
            }
        }
        /// <summary>
        /// Counts only available rows. For availability [yes, no, yes, yes, yes, yes], rows 0, 2, 3
        /// and 4 are shown, and rows 1 and 5 are hidden.
        /// </summary>
        private void ShowLimitedConverts()
        {
            int number = 0;
            _showAllConvert = false;
            foreach (var item in _converts)
            {
                if (!item.IsAvailable)
                {
                    item.Hide();
                    continue;
                }

                number++;
                if (number <= _limitedConvertNumber)
                {
                    item.Show();
                }
                else
                {
                    item.Hide();
                }
            }
        }

        /// <summary>
        /// Is Available Items Greater Than Limited Convert Number
        /// </summary>
        public bool IsAvailableItemsExceed()
        {
            // Returns true once a fifth available row is found. In the example above it returns
            // true after it reaches row 5.
            int number = 0;
            foreach (var item in _converts)
            {
                if (!item.IsAvailable)
                {
                    continue;
                }
                number++;
                if (number > _limitedConvertNumber)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Is Available Items Display on UI
        /// </summary>
        public bool HasAvailableItems()
        {
            foreach (var item in _converts)
            {
                if (item.IsAvailable)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reapplies the current mode so that visibility matches each row's current IsEnabled.
        /// </summary>
        public void Refresh()
        {
            if (_showAllConvert)
            {
                ShowAll();
            }
            else
            {
                ShowLimitedConverts();
            }
            return;
        }

        public bool ShowAllConvert {
            get
            {
                return _showAllConvert;
            }
            set
            {
                // Setting the same value does not refresh, so a change in availability alone needs
                // an explicit Refresh call.
                if (_showAllConvert != value)
                {
                    _showAllConvert = value;
                    Refresh();
                }
            }
        }
    }
}
