/*
 * Exposes the file pane's toolbar, selection bar, back navigation and file-transform actions as
 * ModelCommand objects for XAML binding, all forwarding to the IFilePaneCloudViewModel given at
 * construction. The constructor builds each command once from a private execute and can-execute
 * pair, and each property returns that instance. The can-execute results come from view-model
 * flags for the zip and transform commands, while the other commands are always enabled. The six
 * transform commands all call FilePaneTransform and differ only in the TransformType they pass.
 * Only the expand-pane and selection-checkbox commands inspect their parameters.
 */
namespace CloudStoragePickerPaneUI.V250.WPFUI.Commands.FilePane
{
    using CloudStoragePickerPaneUI.V250.WPFUI;
    using CloudStoragePickerPaneUI.V250.WPFUI.Model;
    using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane;
    using System.Reflection;
    using System.Windows.Controls;

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneCloudViewCommandModel
    {
        #region Member Variables
        /// <summary>
        /// Every handler reads this view model or its sub-models (WpfNavigator,
        /// ContextMenuViewModel, SearchViewModel, CurrentFolder) without null checks, so these must
        /// be set before a command runs.
        /// </summary>
        private IFilePaneCloudViewModel _viewModel;
        private ModelCommand _expandPaneCommand;
        private ModelCommand _clickBackCommand;
        private ModelCommand _backFilePaneRootViewCommand;
        private ModelCommand _cancelListCommand;
        private ModelCommand _selectedBarCheckboxCommand;
        private ModelCommand _clickAddtoZipMainButtonCommand;
        private ModelCommand _clickAddtoZipDropButtonCommand;
        private ModelCommand _clickMovetoZipMenuCommand;
        private ModelCommand _convertToPDFCommand;
        private ModelCommand _combinePDFCommand;
        private ModelCommand _signPDFCommand;
        private ModelCommand _resizePhotosCommand;
        private ModelCommand _removePersonalDataCommand;
        private ModelCommand _convertPhotosCommand;
        private ModelCommand _watermarkCommand;
        private ModelCommand _moreOptionsCommand;
        private ModelCommand _hideFilePaneCommand;
        #endregion

        #region Constructors
        public FilePaneCloudViewCommandModel(IFilePaneCloudViewModel viewModel)
        {
            _viewModel = viewModel;
            // Every command field is assigned here. A new command needs a field, an assignment in
            // this constructor and a property; if the assignment is left out, its property returns
            // null.
            _expandPaneCommand = new ModelCommand(ExecuteExpandPane, CanExecuteExpandPane);
            _clickBackCommand = new ModelCommand(ExecuteClickBack, CanExecuteClickBack);
            _backFilePaneRootViewCommand = new ModelCommand(ExecuteBackFilePaneRootView, CanExecuteBackFilePaneRootView);
            _selectedBarCheckboxCommand = new ModelCommand(ExecuteSelectedBarCheckbox, CanExecuteSelectedBarCheckbox);
            _clickAddtoZipMainButtonCommand = new ModelCommand(ExecuteClickAddtoZipMainButton, CanExecuteClickAddtoZipMainButton);
            _clickAddtoZipDropButtonCommand = new ModelCommand(ExecuteClickAddtoZipDropButton, CanExecuteClickAddtoZipDropButton);
            _clickMovetoZipMenuCommand = new ModelCommand(ExecuteClickMovetoZip, CanExecuteClickMovetoZip);
            _cancelListCommand = new ModelCommand(ExecuteCancelList, CanExecuteCancelList);
            _convertToPDFCommand = new ModelCommand(ExecuteConvertToPDF, CanExecuteConvertToPDF);
            _combinePDFCommand = new ModelCommand(ExecuteCombinePDF, CanExecuteCombinePDF);
            _signPDFCommand = new ModelCommand(ExecuteSignPDF, CanExecuteSignPDF);
            _convertPhotosCommand = new ModelCommand(ExecuteConvertPhotos, CanExecuteConvertPhotos);
            _watermarkCommand = new ModelCommand(ExecuteWatermark, CanExecuteWatermark);
            _resizePhotosCommand = new ModelCommand(ExecuteResizePhotos, CanExecuteResizePhotos);
            _removePersonalDataCommand = new ModelCommand(ExecuteRemovePersonalData, CanExecuteRemovePersonalData);
            _moreOptionsCommand = new ModelCommand(ExecuteMoreOptions, CanExecuteMoreOptions);
            _hideFilePaneCommand = new ModelCommand(ExecuteHideFilePane, CanExecuteHideFilePane);
        }

        #endregion

        #region Public Properties -- Bindable Command

        [Obfuscation(Exclude = true)]
        public ModelCommand CancelListCommand
        {
            get { return _cancelListCommand; }
        }

        #endregion

        #region Command -- CancelListCommand
        private bool CanExecuteCancelList(object arg)
        {
            return true;
        }

        private void ExecuteCancelList(object obj)
        {
            // Cancel goes through the navigator exposed by the view model, not through a method on
            // the view model itself.
            this._viewModel.WpfNavigator.CancelListExecuteAction();
        }
        #endregion

        [Obfuscation(Exclude = true)]
        public ModelCommand ExpandPaneCommand
        {
            get { return _expandPaneCommand; }
        }

        #region Command -- ExpandPaneCommand
        private bool CanExecuteExpandPane(object parameter)
        {
            return true;
        }

        private void ExecuteExpandPane(object parameter)
        {
            // The parameter must be an object array. Any other type makes this cast throw, and a
            // null parameter leaves buttons null, so the Length check throws.
            var buttons = (object[])parameter;

            // Arrays of any other length are ignored. Position matters: index 0 is taken as the
            // expand button and index 1 as the shrink button, and because both are only checked as
            // Button, a swapped pair would be passed on swapped.
            if (buttons.Length == 2)
            {
                var expandButton = buttons[0] as Button;
                var shrinkButton = buttons[1] as Button;

                // If either element is not a Button, nothing happens.
                if (expandButton != null && shrinkButton != null)
                    this._viewModel.ExpandPaneExecuteAction(expandButton, shrinkButton);
            }
        }
        #endregion

        #region Command -- HidePaneCommand
        [Obfuscation(Exclude = true)]
        public ModelCommand HideFilePaneCommand
        {
            get { return _hideFilePaneCommand; }
        }

        private bool CanExecuteHideFilePane(object parameter)
        {
            return true;
        }

        private void ExecuteHideFilePane(object parameter)
        {
            this._viewModel.HideFilePaneExecuteAction();
        }
        #endregion

        #region Command -- ClickAddtoZipMainButtonCommand
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickAddtoZipMainButtonCommand
        {
            get { return _clickAddtoZipMainButtonCommand; }
        }

        private bool CanExecuteClickAddtoZipMainButton(object arg)
        {
            // This uses the same flag as CanExecuteClickMovetoZip, so the add-to-zip main button
            // and the move-to-zip menu command are enabled or disabled together.
            return this._viewModel.ContextMenuViewModel.EnableAddToZipButton;
        }

        private void ExecuteClickAddtoZipMainButton(object obj)
        {
            this._viewModel.ClickAddtoZipMainButtonExecuteAction();
        }
        #endregion

        #region Command -- ClickMovetoZipMenuCommand
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickMovetoZipMenuCommand
        {
            get { return _clickMovetoZipMenuCommand; }
        }

        private bool CanExecuteClickMovetoZip(object arg)
        {
            return this._viewModel.ContextMenuViewModel.EnableAddToZipButton;
        }

        private void ExecuteClickMovetoZip(object obj)
        {
            this._viewModel.MoveToZipExecuteAction();
        }
        #endregion

        #region Command -- ClickAddtoZipDropButtonCommand
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickAddtoZipDropButtonCommand
        {
            get { return _clickAddtoZipDropButtonCommand; }
        }

        private bool CanExecuteClickAddtoZipDropButton(object arg)
        {
            // Unlike the main button, the drop button depends on the view model's own
            // EnableManageFilesButton, so it can be enabled while the context menu's add-to-zip
            // flag is false.
            return this._viewModel.EnableManageFilesButton;
        }

        private void ExecuteClickAddtoZipDropButton(object obj)
        {
            this._viewModel.ClickAddtoZipDropButtonExecuteAction();
        }
        #endregion

        #region Command -- SelectedBarCheckboxCommand
        [Obfuscation(Exclude = true)]
        public ModelCommand SelectedBarCheckboxCommand
        {
            get { return _selectedBarCheckboxCommand; }
        }

        private bool CanExecuteSelectedBarCheckbox(object arg)
        {
            return true;
        }

        private void ExecuteSelectedBarCheckbox(object obj)
        {
            // Two parameter shapes are accepted, and they map the checkbox state in opposite ways.
            // A CheckBox passes its own state: checked gives true, and unchecked or indeterminate
            // gives false. A DataResource passes the inverse of its target's state: unchecked
            // gives true, and checked or indeterminate gives false. Parameters of any other type
            // do nothing.
            if (obj is CheckBox)
            {
                var btn = obj as CheckBox;
                // GetValueOrDefault turns the indeterminate (null) state into false.
                this._viewModel.SelectedBarCheckboxExecuteAction(btn.IsChecked.GetValueOrDefault());

            }
            else if (obj is DataResource)
            {
                // BindingTarget is read from the DataResource; if that target is not a CheckBox,
                // the command does nothing.
                var t = (obj as DataResource).BindingTarget;
                var btn = t as CheckBox;
                if (btn != null)
                    this._viewModel.SelectedBarCheckboxExecuteAction(btn.IsChecked == false);
            }
        }
        #endregion

        #region Command -- ClickBackCommand
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickBackCommand
        {
            get { return _clickBackCommand; }
        }

        private bool CanExecuteClickBack(object arg)
        {
            return true;
        }

        private void ExecuteClickBack(object obj)
        {
            // In a search folder, back only exits the search through SearchViewModel and returns
            // early. It skips both the navigator's OnExitSearch and the context menu's back
            // action.
            if (this._viewModel.CurrentFolder.IsSearchFolder)
            {
                this._viewModel.SearchViewModel.ExitSearchExecuteAction(false);
                return;
            }
            // Outside a search folder, the navigator's OnExitSearch runs first and the context
            // menu's BackExecuteAction second, in this order.
            this._viewModel.WpfNavigator.OnExitSearch(isFromDisselectFile: false);
            this._viewModel.ContextMenuViewModel.BackExecuteAction();
        }
        #endregion

        #region Command -- BackFilePaneRootViewCommand
        [Obfuscation(Exclude = true)]
        public ModelCommand BackFilePaneRootViewCommand
        {
            get { return _backFilePaneRootViewCommand; }
        }

        private bool CanExecuteBackFilePaneRootView(object arg)
        {
            return true;
        }

        private void ExecuteBackFilePaneRootView(object obj)
        {
            this._viewModel.BackFilePaneRootViewAction();
        }
        #endregion

        #region Command -- ConvertToPDFCommand
        [Obfuscation(Exclude = true)]
        public ModelCommand ConvertToPDFCommand
        {
            get { return _convertToPDFCommand; }
        }

        private bool CanExecuteConvertToPDF(object arg)
        {
            // Each transform command is enabled exactly when its own IsShow…MenuItem property on
            // the view model is true.
            return _viewModel.IsShowConvertToPDFMenuItem;
        }

        private void ExecuteConvertToPDF(object obj)
        {
            // The six transform commands share FilePaneTransform; only the TransformType value
            // chooses which operation the view model performs.
            this._viewModel.FilePaneTransform(TransformType.ConvertToPDF);
        }
        #endregion

        #region Command -- CombinePDFCommand
        [Obfuscation(Exclude = true)]
        public ModelCommand CombinePDFCommand
        {
            get { return _combinePDFCommand; }
        }

        private bool CanExecuteCombinePDF(object arg)
        {
            return _viewModel.IsShowCombinePDFMenuItem;
        }

        private void ExecuteCombinePDF(object obj)
        {
            this._viewModel.FilePaneTransform(TransformType.CombinePDF);
        }
        #endregion

        #region Command -- SignPDFCommand
        [Obfuscation(Exclude = true)]
        public ModelCommand SignPDFCommand
        {
            get { return _signPDFCommand; }
        }

        private bool CanExecuteSignPDF(object arg)
        {
            return _viewModel.IsShowSignPDFMenuItem;
        }

        private void ExecuteSignPDF(object obj)
        {
            this._viewModel.FilePaneTransform(TransformType.SignPDF);
        }
        #endregion

        #region Command -- ResizePhotosCommand
        [Obfuscation(Exclude = true)]
        public ModelCommand ResizePhotosCommand
        {
            get { return _resizePhotosCommand; }
        }

        private bool CanExecuteResizePhotos(object arg)
        {
            return _viewModel.IsShowResizePhotosMenuItem;
        }

        private void ExecuteResizePhotos(object obj)
        {
            this._viewModel.FilePaneTransform(TransformType.ResizePhotos);
        }
        #endregion

        #region Command -- RemovePersonalDataCommand
        [Obfuscation(Exclude = true)]
        public ModelCommand RemovePersonalDataCommand
        {
            get { return _removePersonalDataCommand; }
        }

        private bool CanExecuteRemovePersonalData(object arg)
        {
            return _viewModel.IsShowRemovePersonalDataMenuItem;
        }

        private void ExecuteRemovePersonalData(object obj)
        {
            this._viewModel.FilePaneTransform(TransformType.RemovePersonalData);
        }

        #endregion

        #region Command -- ConvertPhotosCommand
        [Obfuscation(Exclude = true)]
        public ModelCommand ConvertPhotosCommand
        {
            get { return _convertPhotosCommand; }
        }

        private bool CanExecuteConvertPhotos(object arg)
        {
            return _viewModel.IsShowConvertPhotosMenuItem;
        }

        private void ExecuteConvertPhotos(object obj)
        {
            this._viewModel.FilePaneTransform(TransformType.ConvertPhotos);
        }
        #endregion

        #region Command -- WatermarkCommand
        [Obfuscation(Exclude = true)]
        public ModelCommand WatermarkCommand
        {
            get { return _watermarkCommand; }
        }

        private bool CanExecuteWatermark(object arg)
        {
            return _viewModel.IsShowWatermarkMenuItem;
        }

        private void ExecuteWatermark(object obj)
        {
            this._viewModel.FilePaneTransform(TransformType.Watermark);
        }
        #endregion

        #region Command -- MoreOptionsCommand
        [Obfuscation(Exclude = true)]
        public ModelCommand MoreOptionsCommand
        {
            get { return _moreOptionsCommand; }
        }

        private bool CanExecuteMoreOptions(object arg)
        {
            // The result is always true, so the more-options command is never disabled.
            return true;
        }

        private void ExecuteMoreOptions(object obj)
        {
            this._viewModel.MoreOptionsExecuteAction();
        }
        #endregion
    }
}
