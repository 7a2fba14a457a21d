/*
 * Builds the command buttons listed in a dialog definition and switches which ones are shown as
 * the list moves between the normal and ignored-files views. The constructor maps each element id
 * to a command view model that shares this model's ListViewNavigator and BGTViewModels, and it
 * records the buttons whose definition hides them. Init, called after construction once
 * FilesVisibilityViewModel exists, subscribes to that model's button notification. From then on,
 * each change of ShowIgnoredFilesOnly recomputes every button's visibility.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using GalroVel.Model.ControlModel;
using GalroVel.ViewModel.CmdButtonViewModels;

namespace GalroVel.ViewModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class CmdButtonActionsViewModel : ControlBaseModel
    {
        /// <summary>
        /// Created on first access to CmdButtonsViewModels and filled in definition order.
        /// </summary>
        private ObservableCollection<CmdBaseViewModel> _cmdButtonsViewModels;
        /// <summary>
        /// Buttons whose definition sets visibility to false; kept so that returning to the normal
        /// view does not show them.
        /// </summary>
        private readonly HashSet<CmdBaseViewModel> _hiddenByDefinition = new HashSet<CmdBaseViewModel>();

        public CmdButtonActionsViewModel(DlgControlsGroup dlgControlsGroup, int rowIndex, ListViewNavigator listViewNavigator, IBGTViewModels bGTViewModels)
            : base(rowIndex, 0, listViewNavigator, bGTViewModels)
        {
            // Visibility here comes only from the definition, so until the first toggle the resume
            // button is shown whenever its definition allows it.
            CreateCmdButtonActionsViewModels(dlgControlsGroup);
        }

        [Obfuscation(Exclude = true)]
        public ObservableCollection<CmdBaseViewModel> CmdButtonsViewModels
        {
            get
            {
                // Never null to callers; the same instance is reused, so bindings see buttons
                // added later.
                if (_cmdButtonsViewModels == null)
                {
                    _cmdButtonsViewModels = new ObservableCollection<CmdBaseViewModel>();
                }

                return _cmdButtonsViewModels;
            }
        }

        /// <summary>
        /// If FilesVisibilityViewModel is not yet set, the subscription is skipped and visibility
        /// is never recomputed. A second call would run the handler twice per toggle.
        /// </summary>
        public void Init()
        {
            if (BGTViewModels.FilesVisibilityViewModel != null)
            {
                BGTViewModels.FilesVisibilityViewModel.NotifyCmdButtonEvent += OnShowIgnoredFilesOnlyChanged;
            }
        }

        /// <summary>
        /// Only the resume button belongs to the ignored-files view, and every other button belongs
        /// to the normal view. A button hidden by the visibility attribute of the dialog definition
        /// stays hidden in the normal view.
        /// </summary>
        private void OnShowIgnoredFilesOnlyChanged()
        {
            foreach (CmdBaseViewModel cmdBaseViewModel in CmdButtonsViewModels)
            {
                // Example: in the ignored-files view the resume button is shown and a delete
                // button is hidden. Back in the normal view the reverse holds, unless the delete
                // button is in _hiddenByDefinition.
                if(cmdBaseViewModel is ResumeShowSelectedFilesViewModel)
                {
                    cmdBaseViewModel.IsVisibility = BGTViewModels.FilesVisibilityViewModel.ShowIgnoredFilesOnly;
                }
                else
                {
                    cmdBaseViewModel.IsVisibility = !_hiddenByDefinition.Contains(cmdBaseViewModel) && !BGTViewModels.FilesVisibilityViewModel.ShowIgnoredFilesOnly;
                }
            }
        }

        private void CreateCmdButtonActionsViewModels(DlgControlsGroup dlgControlsGroup)
        {
            foreach (DlgControl dlgControl in dlgControlsGroup.dlgControls)
            {
                bool visibility = true;
                // Name and value must match exactly and case-sensitively, so only the string false
                // hides a button; any other value, or no attribute, leaves it visible.
                if (dlgControl.dlgAttributes.Count(attr => attr.name == "visibility" && attr.value == "false") > 0)
                {
                    visibility = false;
                }

                // Comparing the count after the switch with this value shows whether this element
                // added a button, since unknown ids add nothing.
                int countBefore = CmdButtonsViewModels.Count;
                switch (dlgControl.elementId)
                {
                    case "CSFCMD":
                        CmdButtonsViewModels.Add(new CleanSelectedFilesCmdViewModel()
                        {
                            ListViewNavigator = ListViewNavigator,
                            BGTViewModels = BGTViewModels,
                            IsVisibility = visibility
                        });
                        break;
                    case "SSFCMD":
                        CmdButtonsViewModels.Add(new StopShowSelectedFilesCmdViewModel()
                        {
                            ListViewNavigator = ListViewNavigator,
                            BGTViewModels = BGTViewModels,
                            IsVisibility = visibility
                        });
                        break;
                    case "SSDFCMD":
                        CmdButtonsViewModels.Add(new StopShowSelectedDuplicateFilesCmdViewModel()
                        {
                            ListViewNavigator = ListViewNavigator,
                            BGTViewModels = BGTViewModels,
                            IsVisibility = visibility
                        });
                        break;
                    case "RFCMD":
                        CmdButtonsViewModels.Add(new RestoreCmdViewModel()
                        {
                            ListViewNavigator = ListViewNavigator,
                            BGTViewModels = BGTViewModels,
                            IsVisibility = visibility
                        });
                        break;
                    case "DFCMD":
                        CmdButtonsViewModels.Add(new DeleteCmdViewModel()
                        {
                            ListViewNavigator = ListViewNavigator,
                            BGTViewModels = BGTViewModels,
                            IsVisibility = visibility
                        });
                        break;
                    case "WFCMD":
                        CmdButtonsViewModels.Add(new WipeCmdViewModel()
                        {
                            ListViewNavigator = ListViewNavigator,
                            BGTViewModels = BGTViewModels,
                            IsVisibility = visibility
                        });
                        break;
                    case "WTFCMD":
                        CmdButtonsViewModels.Add(new WipeTempFilesCmdViewModel()
                        {
                            ListViewNavigator = ListViewNavigator,
                            BGTViewModels = BGTViewModels,
                            IsVisibility = visibility
                        });
                        break;
                    case "DTFCMD":
                        CmdButtonsViewModels.Add(new DeleteTempFilesCmdViewModel()
                        {
                            ListViewNavigator = ListViewNavigator,
                            BGTViewModels = BGTViewModels,
                            IsVisibility = visibility
                        });
                        break;
                    case "DZSFCMD":
                        CmdButtonsViewModels.Add(new DeleteZenlaRoFilesCmdViewModel()
                        {
                            ListViewNavigator = ListViewNavigator,
                            BGTViewModels = BGTViewModels,
                            IsVisibility = visibility
                        });
                        break;
                    case "RTFCMD":
                        CmdButtonsViewModels.Add(new RecycleTempFilesCmdViewModel()
                        {
                            ListViewNavigator = ListViewNavigator,
                            BGTViewModels = BGTViewModels,
                            IsVisibility = visibility
                        });
                        break;
                    case "OSFCMD":
                        CmdButtonsViewModels.Add(new OrgSelectedFilesCmdViewModel()
                        {
                            ListViewNavigator = ListViewNavigator,
                            BGTViewModels = BGTViewModels,
                            IsVisibility = visibility
                        });
                        break;
                    case "RSSFCMD":
                        CmdButtonsViewModels.Add(new ResumeShowSelectedFilesViewModel()
                        {
                            ListViewNavigator = ListViewNavigator,
                            BGTViewModels = BGTViewModels,
                            IsVisibility = visibility
                        });
                        break;
                    case "DSFCMD":
                        CmdButtonsViewModels.Add(new DeleteSeletectedFilesCmdViewModel()
                        {
                            ListViewNavigator = ListViewNavigator,
                            BGTViewModels = BGTViewModels,
                            IsVisibility = visibility
                        });
                        break;
                    case "WSFCMD":
                        CmdButtonsViewModels.Add(new WipeSelectedFilesCmdViewModel()
                        {
                            ListViewNavigator = ListViewNavigator,
                            BGTViewModels = BGTViewModels,
                            IsVisibility = visibility
                        });
                        break;
                    default:
                        break;
                }

                // Example: a hidden DFCMD that arrives when three buttons exist raises the count
                // to four, so the button at index three is recorded; a hidden unknown id records
                // nothing.
                if (!visibility && CmdButtonsViewModels.Count > countBefore)
                {
                    _hiddenByDefinition.Add(CmdButtonsViewModels[CmdButtonsViewModels.Count - 1]);
                }
            }
        }
    }
}
