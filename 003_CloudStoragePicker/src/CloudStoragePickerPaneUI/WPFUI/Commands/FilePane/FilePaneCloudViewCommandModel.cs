/*
 * Bundles the nineteen commands that the cloud file pane binds to, each built once in the
 * constructor around a private execute and can-execute pair and exposed through a getter. Most
 * executes delegate to IFilePaneCloudViewModel or to objects it exposes (WpfNavigator,
 * ContextMenuViewModel, SearchViewModel). Enablement for the zip, unzip and document or photo
 * transform commands is read live from view-model flags, while the other seven always report they
 * can run. The eight transform commands share one entry point, FilePaneTransform, told apart only
 * by the integer value of a CloudServiceTransformWay member. Two commands unpack WPF controls from
 * their parameter before forwarding.
 */
using CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane;
using CloudStoragePickerPaneUI.WPFUI.Model;
using System.Reflection;
using System.Windows.Controls;

namespace CloudStoragePickerPaneUI.WPFUI.Commands.FilePane
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneCloudViewCommandModel
    {
        /// <summary>
        /// Every execute and most can-execute methods read through this reference, so it must be
        /// non-null before any command is queried or run.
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
        private ModelCommand _clickUnzipToButtonCommand;
        private ModelCommand _convertFromPDFCommand;
        private ModelCommand _convertToPDFCommand;
        private ModelCommand _combinePDFCommand;
        private ModelCommand _signPDFCommand;
        private ModelCommand _resizePhotosCommand;
        private ModelCommand _removePersonalDataCommand;
        private ModelCommand _convertPhotosCommand;
        private ModelCommand _watermarkCommand;
        private ModelCommand _moreOptionsCommand;
        private ModelCommand _hideFilePaneCommand;

        public FilePaneCloudViewCommandModel(IFilePaneCloudViewModel viewModel)
        {
            _viewModel = viewModel;
            // The assignment order here does not matter because no command refers to another; each
            // field is set exactly once and never reassigned.
            _expandPaneCommand = new ModelCommand(ExecuteExpandPane, CanExecuteExpandPane);
            _clickBackCommand = new ModelCommand(ExecuteClickBack, CanExecuteClickBack);
            _backFilePaneRootViewCommand = new ModelCommand(ExecuteBackFilePaneRootView, CanExecuteBackFilePaneRootView);
            _selectedBarCheckboxCommand = new ModelCommand(ExecuteSelectedBarCheckbox, CanExecuteSelectedBarCheckbox);
            _clickAddtoZipMainButtonCommand = new ModelCommand(ExecuteClickAddtoZipMainButton, CanExecuteClickAddtoZipMainButton);
            _clickAddtoZipDropButtonCommand = new ModelCommand(ExecuteClickAddtoZipDropButton, CanExecuteClickAddtoZipDropButton);
            _clickMovetoZipMenuCommand = new ModelCommand(ExecuteClickMovetoZip, CanExecuteClickMovetoZip);
            _clickUnzipToButtonCommand = new ModelCommand(ExecuteClickUnzipToButtonCommand, CanExecuteClickUnzipToButtonCommand);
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
            // Cancelling is routed to the navigator rather than the pane view model, so the list
            // operation it stops is owned by WpfNavigator.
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
            // The parameter must be an object array, typically from a multi-binding; a non-array
            // value makes this cast throw InvalidCastException.
            object[] btns = (object[])parameter;

            // Only an array of exactly two items is used: the first is taken as the left button
            // and the second as the right; any other length does nothing.
            if (btns.Length == 2)
            {
                var btn_left = btns[0] as Button;
                var btn_right = btns[1] as Button;

                // If either item is not a Button, the as-casts give null and the expand request is
                // skipped instead of passing a half-filled pair.
                if (btn_left != null && btn_right != null)
                {
                    _viewModel.ExpandPaneExecuteAction(btn_left, btn_right);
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
            // The parameter is ignored; hiding depends only on view-model state.
            _viewModel.HideFilePaneExecuteAction();
        }
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickAddtoZipMainButtonCommand
        {
            get { return _clickAddtoZipMainButtonCommand; }
        }

        private bool CanExecuteClickAddtoZipMainButton(object arg)
        {
            // Shares the EnableAddToZipButton flag with the move-to-zip command, so the main zip
            // button and the move menu are enabled or disabled together.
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
            // Same flag as the main zip button; changing one condition changes both commands.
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
            // Uses EnableManageFilesButton, not the add-to-zip flag, so the drop-down part can be
            // enabled while the main zip button is disabled.
            return _viewModel.EnableManageFilesButton;
        }

        private void ExecuteClickAddtoZipDropButton(object obj)
        {
            _viewModel.ClickAddtoZipDropButtonExecuteAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickUnzipToButtonCommand
        {
            get { return _clickUnzipToButtonCommand; }
        }

        private bool CanExecuteClickUnzipToButtonCommand(object arg)
        {
            // Enabled only while the list view model reports IsSelectedAllSupportUnzipArchives, so
            // the value must be current whenever the selection changes.
            return _viewModel.ListViewModel.IsSelectedAllSupportUnzipArchives;
        }

        private void ExecuteClickUnzipToButtonCommand(object obj)
        {
            _viewModel.ClickUnzipToButtonExecuteAction();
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

        /// <summary>
        /// The two parameter types carry opposite meanings, so each branch maps the checkbox state
        /// differently before one shared view-model call.
        /// </summary>
        private void ExecuteSelectedBarCheckbox(object obj)
        {
            // 전체선택:단일 선택 으로 바꼈을 때 (obj = CheckBox)
            // 단일선택:전체 선택 으로 바뀌었을 때 (obj = DataResource) 리스트 아이템중에 CheckBox 를 찾아야 합니다.
            // 이 때 CheckBox.Checked의 값과 반대로 쿼리합니다.
            if (obj is CheckBox)
            {
                var checkBox = obj as CheckBox;
                // IsChecked is a nullable bool; comparing with true maps both false and the
                // indeterminate null to false, for example null gives false.
                _viewModel.SelectedBarCheckboxExecuteAction(checkBox.IsChecked == true);
            }
            else if(obj is DataResource)
            {
                // BindingTarget is cast with as, so a DataResource whose target is not a CheckBox
                // falls through the null check and nothing happens.
                var checkBox = (obj as DataResource).BindingTarget as CheckBox;
                if (checkBox != null)
                {
                    // Worked case: IsChecked true passes false, IsChecked false passes true, and
                    // IsChecked null also passes false because null == false is false.
                    _viewModel.SelectedBarCheckboxExecuteAction(checkBox.IsChecked == false);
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
            // 검색중이라면 검색 종료
            if(_viewModel.CurrentFolder.IsSearchFolder)
            {
                _viewModel.SearchViewModel.ExitSearchExecuteAction(false);
                return;
            }

            // 일단 navigate가 아직 진행중일 수 있으니
            // 이전 검색 스레드와 이번에 navigate받는 검색 스레드가 경합할 수 있기때문에
            // 이전 검색 스레드를 중지시킴
            _viewModel.WpfNavigator.OnExitSearch(false);
            _viewModel.ContextMenuViewModel.BackExecuteAction();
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

        /// <summary>
        /// The parameter is ignored; the view model alone decides how to return to the root view.
        /// </summary>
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
            // Each transform command pairs a menu-visibility flag for enablement with one
            // CloudServiceTransformWay value for execution, so a hidden menu item also disables
            // its command.
            return _viewModel.IsShowConvertFromPDFMenuItem;
        }

        private void ExecuteConvertFromPDF(object obj)
        {
            // The enum is passed as its integer value, so FilePaneTransform receives an int and
            // must interpret it against the same enum.
            _viewModel.FilePaneTransform((int)CloudServiceTransformWay.PDF2Word);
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
            // Word2PDF is the value used for the convert-to-PDF command.
            _viewModel.FilePaneTransform((int)CloudServiceTransformWay.Word2PDF);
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
            // MergePDF is the value behind the combine command; the command name and the enum
            // member differ.
            _viewModel.FilePaneTransform((int)CloudServiceTransformWay.MergePDF);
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
            // SignPDF is passed the same way as the other transforms, with its cast to int.
            _viewModel.FilePaneTransform((int) CloudServiceTransformWay.SignPDF);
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
            // The resize command sends Compress, so a search for the enum member, not the command
            // name, finds this path.
            _viewModel.FilePaneTransform((int)CloudServiceTransformWay.Compress);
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
            // RemovePersonalData follows the same flag and enum pattern as the other transforms.
            _viewModel.FilePaneTransform((int)CloudServiceTransformWay.RemovePersonalData);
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
            // The convert-photos command sends PhotoConvert.
            _viewModel.FilePaneTransform((int)CloudServiceTransformWay.PhotoConvert);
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
            // The watermark command sends PhotoWatermark, read from the same enum as the PDF
            // transforms.
            _viewModel.FilePaneTransform((int)CloudServiceTransformWay.PhotoWatermark);
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand MoreOptionsCommand
        {
            get { return _moreOptionsCommand; }
        }

        private bool CanExecuteMoreOptions(object arg)
        {
            return true;
        }

        private void ExecuteMoreOptions(object obj)
        {
            // The parameter is ignored; MoreOptionsExecuteAction is called with no arguments.
            _viewModel.MoreOptionsExecuteAction();
        }
    }
}
