/*
 * Supplies the commands a cloud file pane view binds to, grouped as navigation (back, root view,
 * expand, hide, cancel list), the selection-bar checkbox, zip actions, and file transforms. Each
 * command is created once in the constructor and forwards to the injected IFilePaneCloudViewModel
 * or to one of its sub-objects: WpfNavigator, ContextMenuViewModel or SearchViewModel. Every
 * transform command calls the single FilePaneTransform method with a different TransformType value
 * cast to int. Each transform's can-execute reads the view model's matching IsShow…MenuItem flag,
 * so a transform is available exactly when its menu item is shown. The zip commands likewise read
 * enable flags from the view model instead of holding state of their own.
 */
using FilePaneTransformSelectMode = CloudStoragePickerPaneUI.TransformType;

using CloudStoragePickerPaneUI.V260.WPFUI.Model;
using CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.FilePane;

using System.Collections.Generic;
using System.Reflection;
using System.Windows.Controls;


namespace CloudStoragePickerPaneUI.V260.WPFUI.Commands.FilePane
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneCloudViewCommandModel
    {
        /// <summary>
        /// This is the only state shared by the commands. All predicates read it each time they are
        /// queried, so their results follow its current values.
        /// </summary>
        IFilePaneCloudViewModel _viewModel;

        ModelCommand _expandPaneCommand;
        ModelCommand _clickBackCommand;
        ModelCommand _backFilePaneRootViewCommand;
        ModelCommand _cancelListCommand;
        ModelCommand _selectedBarCheckboxCommand;
        ModelCommand _clickAddtoZipMainButtonCommand;
        ModelCommand _clickAddtoZipDropButtonCommand;

        ModelCommand _clickMovetoZipMenuCommand;
        ModelCommand _convertFromPDFCommand;
        ModelCommand _convertToPDFCommand;
        ModelCommand _combinePDFCommand;
        ModelCommand _signPDFCommand;
        ModelCommand _resizePhotosCommand;
        ModelCommand _removePersonalDataCommand;
        ModelCommand _convertPhotosCommand;
        ModelCommand _watermarkCommand;
        ModelCommand _moreOptionsCommand;
        ModelCommand _hideFilePaneCommand;

        public FilePaneCloudViewCommandModel(IFilePaneCloudViewModel viewModel)
        {
            _viewModel = viewModel;
            // Every command field is assigned here, in a different order from the declarations.
            // The properties below return these same instances for the lifetime of the object.
            _expandPaneCommand = new ModelCommand(ExecuteExpandPane, CanExecuteExpandPane);
            _clickBackCommand = new ModelCommand(ExecuteClickBack, CanExecuteClickBack);
            _backFilePaneRootViewCommand = new ModelCommand(ExecuteBackFilePaneRootView, CanExecuteBackFilePaneRootView);
            _selectedBarCheckboxCommand = new ModelCommand(ExecuteSelectedBarCheckbox, CanExecuteSelectedBarCheckbox);
            _clickAddtoZipMainButtonCommand = new ModelCommand(ExecuteClickAddtoZipMainButton, CanExecuteClickAddtoZipMainButton);
            _clickAddtoZipDropButtonCommand = new ModelCommand(ExecuteClickAddtoZipDropButton, CanExecuteClickAddtoZipDropButton);
            _clickMovetoZipMenuCommand = new ModelCommand(ExecuteClickMovetoZip, CanExecuteClickMovetoZip);
            _cancelListCommand = new ModelCommand(ExecuteCancelList, CanExecuteCancelList);
            _convertFromPDFCommand = new ModelCommand(ExecuteConvertFromPDF, CanExecuteConvertFromPDF);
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

        [Obfuscation(Exclude = true)]
        public ModelCommand CancelListCommand
        {
            get { return _cancelListCommand; }
        }

        private bool CanExecuteCancelList(object arg)
        {
            return true;
        }
        private void ExecuteCancelList(object obj)
        {
            // Cancelling the list goes through the navigator, not through a method on the pane
            // view model itself.
            _viewModel.WpfNavigator.CancelListExecuteAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ExpandPaneCommand
        {
            get { return _expandPaneCommand; }
        }

        private bool CanExecuteExpandPane(object parameter)
        {
            return true;
        }
        private void ExecuteExpandPane(object parameter)
        {
            // The parameter must be an object array, because the direct cast throws for any other
            // type. It is expected to come from a multi-binding that supplies two buttons.
            object[] parameters = (object[])parameter;
            if (parameters.Length == 2)
            {
                // The order matters: thumbnail button first, icon button second. If the array has
                // any other length, or either element is not a Button, nothing happens.
                Button thumbnailButton = parameters[0] as Button;
                Button iconButton = parameters[1] as Button;
                if (thumbnailButton != null && iconButton != null)
                {
                    _viewModel.ExpandPaneExecuteAction(thumbnailButton, iconButton);
                }
            }

        }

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
            _viewModel.HideFilePaneExecuteAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickAddtoZipMainButtonCommand
        {
            get { return _clickAddtoZipMainButtonCommand; }
        }

        private bool CanExecuteClickAddtoZipMainButton(object arg)
        {
            // The main add-to-zip button and the move-to-zip menu item share this flag from the
            // context menu view model, so they are enabled and disabled together.
            return _viewModel.ContextMenuViewModel.EnableAddToZipButton;
        }
        private void ExecuteClickAddtoZipMainButton(object obj)
        {
            _viewModel.ClickAddtoZipMainButtonExecuteAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickMovetoZipMenuCommand
        {
            get { return _clickMovetoZipMenuCommand; }
        }

        private bool CanExecuteClickMovetoZip(object arg)
        {
            return _viewModel.ContextMenuViewModel.EnableAddToZipButton;
        }

        private void ExecuteClickMovetoZip(object obj)
        {
            _viewModel.MoveToZipExecuteAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickAddtoZipDropButtonCommand
        {
            get { return _clickAddtoZipDropButtonCommand; }
        }



        private bool CanExecuteClickAddtoZipDropButton(object arg)
        {
            // The drop button depends on a different flag, EnableManageFilesButton. It can
            // therefore be enabled while the main zip button is disabled, and the reverse.
            return _viewModel.EnableManageFilesButton;
        }
        private void ExecuteClickAddtoZipDropButton(object obj)
        {
            _viewModel.ClickAddtoZipDropButtonExecuteAction();
        }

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
            // A CheckBox parameter passes its current state, and an indeterminate (null) state
            // becomes false.
            if (obj is CheckBox)
            {
                CheckBox cb = obj as CheckBox;
                _viewModel.SelectedBarCheckboxExecuteAction(cb.IsChecked.GetValueOrDefault());
            }
            else if (obj is DataResource)
            {
                // A DataResource parameter is unwrapped to its binding target. If that target is
                // not a CheckBox, the command does nothing.
                CheckBox cb = (obj as DataResource).BindingTarget as CheckBox;
                if (cb != null)
                {
                    // This branch passes the opposite of the checkbox state: unchecked gives true,
                    // while checked or indeterminate gives false.
                    _viewModel.SelectedBarCheckboxExecuteAction(cb.IsChecked == false);
                }

            }  

        }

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
            // Inside a search folder, Back only leaves the search through the search view model.
            // Otherwise the navigator is first told that search has ended, and then the context
            // menu performs the back step. Both paths pass false.
            if (_viewModel.CurrentFolder.IsSearchFolder)
            {
                _viewModel.SearchViewModel.ExitSearchExecuteAction(false);
            }
            else
            {
                _viewModel.WpfNavigator.OnExitSearch(false);
                _viewModel.ContextMenuViewModel.BackExecuteAction();
            }

        }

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
            _viewModel.BackFilePaneRootViewAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ConvertFromPDFCommand
        {
            get { return _convertFromPDFCommand; }
        }


        private bool CanExecuteConvertFromPDF(object arg)
        {
            // Each transform command is enabled only while its menu item is flagged as shown, so
            // hiding the item also disables the command.
            return _viewModel.IsShowConvertFromPDFMenuItem;
        }
        private void ExecuteConvertFromPDF(object obj)
        {
            // The enum is passed as an int. FilePaneTransform therefore receives the numeric
            // value, and reordering TransformType members would change which transform runs.
            _viewModel.FilePaneTransform((int)FilePaneTransformSelectMode.ConvertFromPDF);
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ConvertToPDFCommand
        {
            get { return _convertToPDFCommand; }
        }

        private bool CanExecuteConvertToPDF(object arg)
        {
            return _viewModel.IsShowConvertToPDFMenuItem;
        }
        private void ExecuteConvertToPDF(object obj)
        {
            _viewModel.FilePaneTransform((int)FilePaneTransformSelectMode.ConvertToPDF);
        }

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
            _viewModel.FilePaneTransform((int)FilePaneTransformSelectMode.CombinePDF);
        }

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
            _viewModel.FilePaneTransform((int)FilePaneTransformSelectMode.SignPDF);
        }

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
            _viewModel.FilePaneTransform((int)FilePaneTransformSelectMode.ResizePhotos);
        }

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
            _viewModel.FilePaneTransform((int)FilePaneTransformSelectMode.RemovePersonalData);
        }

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
            _viewModel.FilePaneTransform((int)FilePaneTransformSelectMode.ConvertPhotos);
        }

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
            _viewModel.FilePaneTransform((int)FilePaneTransformSelectMode.Watermark);
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand MoreOptionsCommand
        {
            get { return _moreOptionsCommand; }
        }

        /// <summary>
        /// More options has no condition and is always enabled.
        /// </summary>
        private bool CanExecuteMoreOptions(object arg)
        {
            return true;
        }
        private void ExecuteMoreOptions(object obj)
        {
            _viewModel.MoreOptionsExecuteAction();
        }
    }
}
