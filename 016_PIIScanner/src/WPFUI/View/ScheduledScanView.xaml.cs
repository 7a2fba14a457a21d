/*
 * A dialog window that creates or edits a scheduled scan item. The caller builds it with an owner
 * window and must call InitDataContext before using it; calling ModifyCurrentScan afterwards
 * switches it to edit mode. The view model holds the form state. On save, the trimmed name is
 * checked for characters not allowed in file names and, in create mode only, for a duplicate that
 * ignores case; the result then goes to ScanItem and the dialog closes. While the window is
 * loaded, a system listener swaps the theme dictionaries whenever high contrast is turned on or
 * off.
 */
using PIIScanner.Properties;
using PIIScanner.WPFUI.Model;
using PIIScanner.WPFUI.Utils;
using PIIScanner.WPFUI.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using static PIIScanner.WPFUI.Utils.QuavoTorMethods;
using WizQtInterop.WizRPCInterop;

namespace PIIScanner.WPFUI.View
{
    /// <summary>
    /// Interaction logic for ScheduledScanView.xaml
    /// </summary>
    public partial class ScheduledScanView : Window
    {
        /// <summary>
        /// Created by InitDataContext and null until then, so ModifyCurrentScan and every click
        /// handler depend on that call having run.
        /// </summary>
        ScheduledScanViewModel _viewModel;
        List<string> _currentScannerNames;
        /// <summary>
        /// Assigned only by a successful save, so the caller should read it only after the dialog
        /// returns true.
        /// </summary>
        public ScheduledScanItem ScanItem;

        public ScheduledScanView(Window parent)
        {
            Owner = parent;
            Title = Properties.Resources.APP_NAME + " - " + Properties.Resources.TITLE_CREATE_SCANNER;
            InitializeComponent();
        }

        public void InitDataContext(List<string> scannerList)
        {
            _currentScannerNames = scannerList;
            _viewModel = new ScheduledScanViewModel(this);
            DataContext = _viewModel;
        }
        public void ModifyCurrentScan (ScheduledScanItem item)
        {
            // Edit mode makes ButtonSave_Click skip the duplicate-name check, so an edited item
            // can keep its own name.
            _viewModel.IsModify = true;
            Title = Properties.Resources.APP_NAME + " - " + Properties.Resources.TITLE_MODIFY_SCANNER;
            _viewModel.LoadScanItem(item);
        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            // Trimming comes before validation, so " Scan " is checked and saved as "Scan".
            _viewModel.ScanName = _viewModel.ScanName.Trim();
            //Check name invalid char
            if (_viewModel.ScanName.Any(ch => System.IO.Path.GetInvalidFileNameChars().Contains(ch)))
            {
                FlatMessageWindows.DisplayWarningMessage(new WindowInteropHelper(this).Handle, Properties.Resources.WARNING_NAME_INVALID_CHARS);
                return;
            }
            //Check duplicate name in create mode only
            if (!_viewModel.IsModify && _currentScannerNames.Any(x => x.ToLower().Equals(_viewModel.ScanName.ToLower())))
            {
                FlatMessageWindows.DisplayWarningMessage(new WindowInteropHelper(this).Handle, Properties.Resources.WARNING_DUPLICATE_NAME);
                return;
            }
            ScanItem = _viewModel.SaveScanItem();
            // Setting DialogResult closes a window that was opened with ShowDialog and returns
            // true to the caller.
            DialogResult = true;
        }
        private void AddFolderButton_Click(object sender, RoutedEventArgs e)
        {
            string strTitle = Properties.Resources.SELECT_FOLDERS_SCAN;
            string strOK = Properties.Resources.BTN_SELECT_FOLDER;
            WzCloudItem4 wzDefaultCloudItem = FileOperation.GetOpenPickerDefaultFolder();
            WzCloudItem4 folder = FileOperation.InitWzCloudItem();
            folder.profile.Id = ElviNixProviderIDs.SPID_UNKNOWN;
            // Only if the picker returns true is the chosen item's itemId added to the view model
            // as the folder's local path.
            bool b = DestinationFolderSelection(new WindowInteropHelper(this).Handle,
                strTitle,
                strOK,
                wzDefaultCloudItem,
                ref folder,
                false,
                true,
                true,
                false);
            if (b)
            {
                string localPath = folder.itemId;
                _viewModel.AddFolder(localPath);
            }
        }

        private void RemoveFolderButton_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, the view model is left untouched.
            if (FolderListBox.SelectedItems.Count == 0) return;
            // The view model gets a fixed array rather than the ListBox's live SelectedItems
            // collection, and CopyTo into string[] requires the list items to be strings.
            string[] folders = new string[FolderListBox.SelectedItems.Count];
            FolderListBox.SelectedItems.CopyTo(folders, 0);
            _viewModel.RemoveFolder(folders);
        }

        private void FolderListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the remove button enabled only while at least one folder is selected.
            _viewModel.IsRemoveFolderEnabled = (sender as ListBox).SelectedItems.Count > 0;
        }
        #region Theme handler
        private void ScheduledScanWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The subscription matches the unsubscribe in Unloaded, so the static event does not
            // keep holding this window after it closes.
            SystemParameters.StaticPropertyChanged += SystemParameters_StaticPropertyChanged;

            if (SystemParameters.HighContrast)
                SetHighContrastTheme();
        }

        private void ScheduledScanWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            SystemParameters.StaticPropertyChanged -= SystemParameters_StaticPropertyChanged;
        }

        private void SystemParameters_StaticPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // SetHighContrastTheme reads the current setting, so it picks the right theme whether
            // high contrast was switched on or off.
            if (e.PropertyName == "HighContrast")
                SetHighContrastTheme();
        }

        private void SetHighContrastTheme()
        {
            // Clearing first keeps only one theme loaded at a time; the XAML must define at least
            // one merged dictionary, or index 0 fails.
            Resources.MergedDictionaries[0].MergedDictionaries.Clear();
            if (SystemParameters.HighContrast)
            {
                var DictionaryHighContrast = new ResourceDictionary() { Source = new Uri(@"pack://application:,,,/WPFUI/Themes/HighContrastTheme.xaml") };
                Resources.MergedDictionaries[0].MergedDictionaries.Add(DictionaryHighContrast);
            }
            else
            {
                var DictionaryTheme = new ResourceDictionary() { Source = new Uri(@"pack://application:,,,/WPFUI/Themes/QuavoTorColorTheme.xaml") };
                Resources.MergedDictionaries[0].MergedDictionaries.Add(DictionaryTheme);
            }
        }
        #endregion
    }
}
