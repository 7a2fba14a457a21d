/*
 * Exposes the cloud file pane's user actions as bindable ModelCommand objects, each pairing an
 * Execute handler with a CanExecute predicate. The constructor builds every command once from the
 * view model it receives, and the read-only properties hand out those same instances. Most
 * handlers forward straight to the IFilePaneCloudViewModel or to its WpfNavigator and
 * ContextMenuViewModel. A few first unpack the command parameter, pulling Buttons, a CheckBox or a
 * search keyword from it or from a DataResource's BindingTarget. The zip, transform and
 * search-close commands read their availability live from view-model flags, while every other
 * command always reports that it can run.
 */
using System;
using System.Reflection;
using System.Windows.Controls;

namespace CloudStoragePicker.V240.WPFUI.Commands.FilePane
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneCloudViewCommandModel
    {
        /// <summary>
        /// Single shared target for every handler; the constructor assigns it and it is not
        /// replaced afterwards, so all commands act on the same view model and its navigator and
        /// context-menu objects.
        /// </summary>
        private ViewModel.FilePane.IFilePaneCloudViewModel _viewModel;
        private ModelCommand _expandPaneCommand;
        private ModelCommand _clickBackCommand;
        private ModelCommand _openSearchCommand;
        private ModelCommand _clickSearchCommand;
        private ModelCommand _clickSearchCloseCommand;
        private ModelCommand _exitSearchCommand;
        private ModelCommand _backFilePaneRootViewCommand;
        private ModelCommand _cancelListCommand;
        private ModelCommand _selectedBarCheckboxCommand;
        private ModelCommand _clickAddtoZipMainButtonCommand;
        private ModelCommand _clickAddtoZipDropButtonCommand;
        private ModelCommand _convertToPDFCommand;
        private ModelCommand _combinePDFCommand;
        private ModelCommand _resizePhotosCommand;
        private ModelCommand _removePersonalDataCommand;
        private ModelCommand _convertPhotosCommand;
        private ModelCommand _watermarkCommand;
        private ModelCommand _moreOptionsCommand;
        private ModelCommand _hideFilePaneCommand;
        /// <summary>
        /// Every command is created here with its delegate pair, so each property getter returns
        /// one stable instance for the object's lifetime rather than a new command per binding
        /// read.
        /// </summary>
        public FilePaneCloudViewCommandModel (ViewModel.FilePane.IFilePaneCloudViewModel viewModel)
        {
            this._viewModel = viewModel;
            this._expandPaneCommand = new ModelCommand(new Action<object> (this.ExecuteExpandPane), new Func<object, bool>(this.CanExecuteExpandPane));
            this._openSearchCommand = new ModelCommand(new Action<object>(this.ExecuteOpenSearch), new Func<object, bool>(this.CanExecuteOpenSearch));
            this._clickSearchCommand = new ModelCommand(new Action<object>(this.ExecuteClickSearch), new Func<object, bool>(this.CanExecuteClickSearch));
            this._clickSearchCloseCommand = new ModelCommand(new Action<object>(this.ExecuteClickSearchClose), new Func<object, bool>(this.CanExecuteClickSearchClose));
            this._exitSearchCommand = new ModelCommand(new Action<object>(this.ExecuteExitSearchCommand), new Func<object, bool>(this.CanExecuteExitSearchCommand));
            this._clickBackCommand = new ModelCommand(new Action<object>(this.ExecuteClickBack), new Func<object, bool>(this.CanExecuteClickBack));
            this._backFilePaneRootViewCommand = new ModelCommand(new Action<object>(this.ExecuteBackFilePaneRootView), new Func<object, bool>(this.CanExecuteBackFilePaneRootView));
            this._selectedBarCheckboxCommand = new ModelCommand(new Action<object>(this.ExecuteSelectedBarCheckbox), new Func<object, bool>(this.CanExecuteSelectedBarCheckbox));
            this._clickAddtoZipMainButtonCommand = new ModelCommand(new Action<object>(this.ExecuteClickAddtoZipMainButton), new Func<object, bool>(this.CanExecuteClickAddtoZipMainButton));
            this._clickAddtoZipDropButtonCommand = new ModelCommand(new Action<object>(this.ExecuteClickAddtoZipDropButton), new Func<object, bool>(this.CanExecuteClickAddtoZipDropButton));
            this._cancelListCommand = new ModelCommand(new Action<object>(this.ExecuteCancelList), new Func<object, bool>(this.CanExecuteCancelList));
            this._convertToPDFCommand = new ModelCommand(new Action<object>(this.ExecuteConvertToPDF), new Func<object, bool>(this.CanExecuteConvertToPDF));
            this._combinePDFCommand = new ModelCommand(new Action<object>(this.ExecuteCombinePDF), new Func<object, bool>(this.CanExecuteCombinePDF));
            this._convertPhotosCommand = new ModelCommand(new Action<object>(this.ExecuteConvertPhotos), new Func<object, bool>(this.CanExecuteConvertPhotos));
            this._watermarkCommand = new ModelCommand(new Action<object>(this.ExecuteWatermark), new Func<object, bool>(this.CanExecuteWatermark));
            this._resizePhotosCommand = new ModelCommand(new Action<object>(this.ExecuteResizePhotos), new Func<object, bool>(this.CanExecuteResizePhotos));
            this._removePersonalDataCommand = new ModelCommand(new Action<object>(this.ExecuteRemovePersonalData), new Func<object, bool>(this.CanExecuteRemovePersonalData));
            this._moreOptionsCommand = new ModelCommand(new Action<object>(this.ExecuteMoreOptions), new Func<object, bool>(this.CanExecuteMoreOptions));
            this._hideFilePaneCommand = new ModelCommand(new Action<object>(this.ExecuteHideFilePane), new Func<object, bool>(this.CanExecuteHideFilePane));
        }

        public ModelCommand CancelListCommand
        {
            get
            {
                return this._cancelListCommand;
            }
        }

        private bool CanExecuteCancelList(object arg)
        {
            return true;
        }

        /// <summary>
        /// Delegates cancelling the listing to the navigator rather than the view model itself, so
        /// the view model's own state is not touched here.
        /// </summary>
        private void ExecuteCancelList(object obj)
        {
            this._viewModel.WpfNavigator.CancelListExecuteAction();
        }

        public ModelCommand ExpandPaneCommand
        {
            get
            {
                return this._expandPaneCommand;
            }
        }

        private bool CanExecuteExpandPane(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Expects the parameter to be an object array, typically from a multi-binding. It only
        /// acts when the array has exactly two elements and both are Buttons; the first is passed
        /// as the panel and the second as the button view. Any other length or element type makes
        /// the command do nothing.
        /// </summary>
        private void ExecuteExpandPane(object parameter)
        {
            object[] paramArray = (object[])parameter;
            if (paramArray.Length == 2)
            {
                Button panel = paramArray[0] as Button;
                Button buttonView = paramArray[1] as Button;

                if (panel != null && buttonView != null)
                    this._viewModel.ExpandPaneExecuteAction(panel, buttonView);
            }    
        }

        public ModelCommand HideFilePaneCommand
        {
            get
            {
                return this._hideFilePaneCommand;
            }
        }

        private bool CanExecuteHideFilePane(object parameter)
        {
            return true;
        }

        private void ExecuteHideFilePane(object parameter)
        {
            this._viewModel.HideFilePaneExecuteAction();
        }

        public ModelCommand ClickAddtoZipMainButtonCommand
        {
            get
            {
                return this._clickAddtoZipMainButtonCommand;
            }
        }

        /// <summary>
        /// Reads its flag from the context-menu view model, unlike the drop-button command, which
        /// is gated by the view model's EnableManageFilesButton; the two zip buttons can therefore
        /// be enabled independently.
        /// </summary>
        private bool CanExecuteClickAddtoZipMainButton(object arg)
        {
            return this._viewModel.ContextMenuViewModel.EnableAddToZipButton;
        }

        private void ExecuteClickAddtoZipMainButton(object obj)
        {
            this._viewModel.ClickAddtoZipMainButtonExecuteAction();
        }

        public ModelCommand ClickAddtoZipDropButtonCommand
        {
            get
            {
                return this._clickAddtoZipDropButtonCommand;
            }
        }

        private bool CanExecuteClickAddtoZipDropButton(object arg)
        {
            return this._viewModel.EnableManageFilesButton;
        }

        private void ExecuteClickAddtoZipDropButton(object obj)
        {
            this._viewModel.ClickAddtoZipDropButtonExecuteAction();
        }

        public ModelCommand SelectedBarCheckboxCommand
        {
            get
            {
                return this._selectedBarCheckboxCommand;
            }
        }

        private bool CanExecuteSelectedBarCheckbox(object arg)
        {
            return true;
        }

        /// <summary>
        /// Accepts either a CheckBox or a DataResource wrapping one, and the two paths derive the
        /// flag differently.
        /// </summary>
        private void ExecuteSelectedBarCheckbox(object obj)
        {
            if (obj is CheckBox)
            {
                CheckBox checkBox = obj as CheckBox;
                // GetValueOrDefault maps an indeterminate (null) state to false, so a checked box
                // passes true and an unchecked or indeterminate box passes false.
                this._viewModel.SelectedBarCheckboxExecuteAction(checkBox.IsChecked.GetValueOrDefault());
            }
            else if (obj is DataResource)
            {
                // If BindingTarget is not a CheckBox, the cast yields null and nothing is
                // forwarded.
                CheckBox checkBox = (obj as DataResource).BindingTarget as CheckBox;
                if (checkBox != null)
                {
                    // This path passes the inverse of the current state: true only when the box is
                    // explicitly unchecked. A box that is checked or indeterminate yields false,
                    // so for example IsChecked == true sends false here but would send true on the
                    // direct CheckBox path.
                    this._viewModel.SelectedBarCheckboxExecuteAction(checkBox.IsChecked == false);
                }
            }
        }

        public ModelCommand ClickBackCommand
        {
            get
            {
                return this._clickBackCommand;
            }
        }

        private bool CanExecuteClickBack(object arg)
        {
            return true;
        }

        /// <summary>
        /// Back behaves differently inside a search: from a search folder it only leaves the
        /// search, while elsewhere it first tells the navigator to exit search and then performs
        /// the context menu's back step, in that order.
        /// </summary>
        private void ExecuteClickBack(object obj)
        {
            if (this._viewModel.CurrentFolder.IsSearchFolder)
            {
                this._viewModel.ExitSearchExecuteAction(false);
            }
            else
            {
                this._viewModel.WpfNavigator.OnExitSearch(false);
                this._viewModel.ContextMenuViewModel.BackExecuteAction();
            }
        }

        public ModelCommand OpenSearchCommand
        {
            get
            {
                return this._openSearchCommand;
            }
        }

        private bool CanExecuteOpenSearch(object arg)
        {
            return true;
        }

        /// <summary>
        /// CanExecute always returns true, so the command stays enabled in the UI and the
        /// EnableOpenSearchButton flag is checked here at run time instead; when the flag is off
        /// the invocation is silently ignored.
        /// </summary>
        private void ExecuteOpenSearch(object obj)
        {
            if (!this._viewModel.EnableOpenSearchButton)
                return;

            this._viewModel.OpenSearchExecuteAction();
        }

        public ModelCommand ClickSearchCommand
        {
            get
            {
                return this._clickSearchCommand;
            }
        }

        private bool CanExecuteClickSearch(object arg)
        {
            return true;
        }

        /// <summary>
        /// The keyword comes either from a DataResource's BindingTarget or from the parameter
        /// itself.
        /// </summary>
        private void ExecuteClickSearch(object obj)
        {
            string keyword = string.Empty;

            DataResource dr = obj as DataResource;
            if (dr != null)
            {
                // The initial empty string is always overwritten; a BindingTarget that is not a
                // string yields null here, not an empty keyword.
                keyword = dr.BindingTarget as string;
            }
            else
            {
                // Likewise, a parameter that is neither a DataResource nor a string passes null to
                // the view model.
                keyword = obj as string;
            }

            this._viewModel.ClickSearchExecuteAction(keyword, false);
        }

        public ModelCommand ClickSearchCloseCommand
        {
            get
            {
                return this._clickSearchCloseCommand;
            }
        }

        /// <summary>
        /// Enabled only while the view model reports the search close button as shown.
        /// </summary>
        private bool CanExecuteClickSearchClose(object arg)
        {
            return this._viewModel.IsShowSearchCloseButton;
        }

        private void ExecuteClickSearchClose(object obj)
        {
            this._viewModel.ClickSearchCloseExecuteAction();
        }

        public ModelCommand ExitSearchCommand
        {
            get
            {
                return this._exitSearchCommand;
            }
        }

        private bool CanExecuteExitSearchCommand(object arg)
        {
            return true;
        }

        /// <summary>
        /// Unlike ClickBack, this always exits search regardless of whether the current folder is a
        /// search folder.
        /// </summary>
        private void ExecuteExitSearchCommand(object obj)
        {
            this._viewModel.ExitSearchExecuteAction(false);
        }

        public ModelCommand BackFilePaneRootViewCommand
        {
            get
            {
                return this._backFilePaneRootViewCommand;
            }
        }

        private bool CanExecuteBackFilePaneRootView(object arg)
        {
            return true;
        }

        private void ExecuteBackFilePaneRootView(object obj)
        {
            this._viewModel.BackFilePaneRootViewAction();
        }

        public ModelCommand ConvertToPDFCommand
        {
            get
            {
                return this._convertToPDFCommand;
            }
        }

        /// <summary>
        /// The transform commands share one pattern: a view-model visibility flag gates each
        /// command, and execution passes a fixed integer code to FilePaneTransform, which selects
        /// the operation.
        /// </summary>
        private bool CanExecuteConvertToPDF(object arg)
        {
            return this._viewModel.IsShowConvertToPDFMenuItem;
        }

        /// <summary>
        /// Sends code 3; the other transform handlers differ only in the code they send and the
        /// flag that enables them.
        /// </summary>
        private void ExecuteConvertToPDF(object obj)
        {
            this._viewModel.FilePaneTransform(3);
        }

        public ModelCommand CombinePDFCommand
        {
            get
            {
                return this._combinePDFCommand;
            }
        }

        private bool CanExecuteCombinePDF(object arg)
        {
            return this._viewModel.IsShowCombinePDFMenuItem;
        }

        /// <summary>
        /// Sends code 65, gated by IsShowCombinePDFMenuItem.
        /// </summary>
        private void ExecuteCombinePDF(object obj)
        {
            this._viewModel.FilePaneTransform(65);
        }

        public ModelCommand ResizePhotosCommand
        {
            get
            {
                return this._resizePhotosCommand;
            }
        }

        private bool CanExecuteResizePhotos(object arg)
        {
            return this._viewModel.IsShowResizePhotosMenuItem;
        }

        /// <summary>
        /// Sends code 42, gated by IsShowResizePhotosMenuItem.
        /// </summary>
        private void ExecuteResizePhotos(object obj)
        {
            this._viewModel.FilePaneTransform(42);
        }

        public ModelCommand RemovePersonalDataCommand
        {
            get
            {
                return this._removePersonalDataCommand;
            }
        }

        private bool CanExecuteRemovePersonalData(object arg)
        {
            return this._viewModel.IsShowRemovePersonalDataMenuItem;
        }

        /// <summary>
        /// Sends code 51, gated by IsShowRemovePersonalDataMenuItem.
        /// </summary>
        private void ExecuteRemovePersonalData(object obj)
        {
            this._viewModel.FilePaneTransform(51);
        }

        public ModelCommand ConvertPhotosCommand
        {
            get
            {
                return this._convertPhotosCommand;
            }
        }

        private bool CanExecuteConvertPhotos(object arg)
        {
            return this._viewModel.IsShowConvertPhotosMenuItem;
        }

        /// <summary>
        /// Sends code 50, gated by IsShowConvertPhotosMenuItem.
        /// </summary>
        private void ExecuteConvertPhotos(object obj)
        {
            this._viewModel.FilePaneTransform(50);
        }

        public ModelCommand WatermarkCommand
        {
            get
            {
                return this._watermarkCommand;
            }
        }

        private bool CanExecuteWatermark(object arg)
        {
            return this._viewModel.IsShowWatermarkMenuItem;
        }

        /// <summary>
        /// Sends code 5, gated by IsShowWatermarkMenuItem.
        /// </summary>
        private void ExecuteWatermark(object obj)
        {
            this._viewModel.FilePaneTransform(5);
        }

        public ModelCommand MoreOptionsCommand
        {
            get
            {
                return this._moreOptionsCommand;
            }
        }

        /// <summary>
        /// Always enabled, unlike the individual transform commands, so the more-options entry
        /// stays available even when every transform menu item is hidden.
        /// </summary>
        private bool CanExecuteMoreOptions(object arg)
        {
            return true;
        }

        /// <summary>
        /// The command parameter is ignored; the view model decides what the more-options action
        /// shows.
        /// </summary>
        private void ExecuteMoreOptions(object obj)
        {
            this._viewModel.MoreOptionsExecuteAction();
        }
    }
}
