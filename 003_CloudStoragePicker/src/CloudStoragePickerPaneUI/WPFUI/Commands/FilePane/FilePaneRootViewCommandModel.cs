/*
 * Exposes the file pane's root-view commands: recent, cloud and pinned entries, the rename text
 * box, list-box keys, pane buttons and undo. The constructor builds each command once from a
 * matching execute method and can-execute method. Each handler forwards to an action on the view
 * model given to the constructor, read back as the inherited _viewModel and cast to
 * FilePaneRootViewModel on every call, so any other view model type makes execution throw
 * InvalidCastException. Handlers that take an entry or control check the parameter's type and do
 * nothing on null or a mismatch. Every can-execute method except the undo one returns true.
 */
using System.Linq;
using System.Reflection;
using CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane; 
using System.Windows;
using System.Windows.Controls;

using CloudStoragePickerPaneUI.WPFUI.Model;
using CloudStoragePickerPaneUI.WPFUI.ViewModel;

namespace CloudStoragePickerPaneUI.WPFUI.Commands.FilePane {
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	class FilePaneRootViewCommandModel : CommandModelBase {
		#region Command Fields.
		/// <summary>
		/// Each command field is assigned once in the constructor and read only through its
		/// get-only property, so a binding sees the same command object for the life of this
		/// instance.
		/// </summary>
		private ModelCommand _listBoxF2Command;
		private ModelCommand _editTextBoxEscapeCommand;
		private ModelCommand _eitTextBoxReturnCommand;
		private ModelCommand _recentZipListBoxEnterCommand;
		private ModelCommand _recentZipListBoxDownCommand;

		private ModelCommand _recentOpenCommand;
		private ModelCommand _recentRemoveCommand;
		private ModelCommand _recentPinToQuickAccessCommand;
		private ModelCommand _recentCopyMoveToCommand;
		private ModelCommand _recentRenameCommand;
		private ModelCommand _recentDeleteCommand;
		private ModelCommand _recentPropertiesCommand;

		private ModelCommand _cloudOpenCommand;
		private ModelCommand _cloudLogoutCommand;
		private ModelCommand _cloudLoginCommand;
		private ModelCommand _cloudRemoveCommand;
		private ModelCommand _clickCloudCommand;
        private ModelCommand _cloudEditNicknameCommand;
        private ModelCommand _refreshQuotaCommand;
        private ModelCommand _emptyTrashCommand;

        private ModelCommand _cloudListBoxEnterCommand;
        private ModelCommand _cloudListBoxUpCommand;
        private ModelCommand _cloudListBoxDownCommand;
		
		private ModelCommand _expandPaneCommand;
		private ModelCommand _hideFilePaneCommand;
        private ModelCommand _addCloudButtonCommand;

        private ModelCommand _undoCommand;

        private ModelCommand _pinOpenCommand;
        private ModelCommand _unpinCommand;

        private ModelCommand _pinListBoxEnterCommand;
        private ModelCommand _pinListBoxUpCommand;
        private ModelCommand _pinListBoxDownCommand;


        #endregion

        /// <summary>
        /// The viewModel argument goes to the base constructor, and the handlers below reach it
        /// through the inherited _viewModel; it must be a FilePaneRootViewModel for any command to
        /// run.
        /// </summary>
        public FilePaneRootViewCommandModel(ViewModelBase viewModel) : base(viewModel) {
			_listBoxF2Command = new ModelCommand(this.ExecuteListBoxF2, this.CanExecuteListBoxF2);
			_recentZipListBoxEnterCommand = new ModelCommand(this.ExecuteRecentListBoxEnter, this.CanExecuteRecentListBoxEnter);
			_recentZipListBoxDownCommand = new ModelCommand(this.ExecuteRecentListBoxDown, this.CanExecuteRecentListBoxDown);
			_editTextBoxEscapeCommand = new ModelCommand(this.ExecuteEditTextBoxEscape, this.CanExecuteEditTextBoxEscape);
			_eitTextBoxReturnCommand = new ModelCommand(this.ExecuteEditTextBoxReturn, this.CanExecuteEditTextBoxReturn);
			
			_recentOpenCommand = new ModelCommand(this.ExecuteRecentOpen, this.CanExecuteRecentOpen);
			_recentRemoveCommand = new ModelCommand(this.ExecuteRecentRemove, this.CanExecuteRecentRemove);
			_recentPinToQuickAccessCommand = new ModelCommand(this.ExecuteRecentPinToQuickAccess, this.CanExecuteRecentPinToQuickAccess);
			_recentCopyMoveToCommand = new ModelCommand(this.ExecuteRecentCopyMoveTo, this.CanExecuteRecentCopyMoveTo);
			_recentRenameCommand = new ModelCommand(this.ExecuteRecentRename, this.CanExecuteRecentRename);
			_recentDeleteCommand = new ModelCommand(this.ExecuteRecentDelete, this.CanExecuteRecentDelete);
			_recentPropertiesCommand = new ModelCommand(this.ExecuteRecentProperties, this.CanExecuteRecentProperties);

			_cloudOpenCommand = new ModelCommand(this.ExecuteCloudOpen, this.CanExecuteCloudOpen);
			_cloudLogoutCommand = new ModelCommand(this.ExecuteCloudLogout, this.CanExecuteCloudLogout);
			_cloudLoginCommand = new ModelCommand(this.ExecuteCloudLogin, this.CanExecuteCloudLogin);
			_cloudRemoveCommand = new ModelCommand(this.ExecuteCloudRemove, this.CanExecuteCloudRemove);
			_clickCloudCommand = new ModelCommand(this.ExecuteClickCloud, this.CanExecuteClickCloud);
            _cloudEditNicknameCommand = new ModelCommand(this.ExecuteCloudEditNickname, this.CanExecuteCloudEditNickname);
            _refreshQuotaCommand = new ModelCommand(this.ExecuteRefreshQuota, this.CanExecuteRefreshQuota);
            _emptyTrashCommand = new ModelCommand(this.ExecuteEmptyTrash, this.CanExecuteEmptyTrash);

            _cloudListBoxEnterCommand = new ModelCommand(this.ExecuteCloudListBoxEnter, this.CanExecuteCloudListBoxEnter);
            _cloudListBoxUpCommand = new ModelCommand(this.ExecuteCloudListBoxUp, this.CanExecuteCloudListBoxUp);
            _cloudListBoxDownCommand = new ModelCommand(this.ExecuteCloudListBoxDown, this.CanExecuteCloudListBoxDown);


            _expandPaneCommand = new ModelCommand(this.ExecuteExpandPane, this.CanExecuteExpandPane);
			_hideFilePaneCommand = new ModelCommand(this.ExecuteHideFilePane, this.CanExecuteHideFilePane);
            _addCloudButtonCommand = new ModelCommand(this.ExecuteAddCloudButton, this.CanExecuteAddCloudButton);

            _undoCommand = new ModelCommand(this.ExecuteUndo, this.CanExecuteUndo);

            _pinOpenCommand = new ModelCommand(this.ExecutePinOpen, this.CanExecutePinOpen);
            _unpinCommand = new ModelCommand(this.ExecuteUnpin, this.CanExecuteUnpin);

            _pinListBoxEnterCommand = new ModelCommand(this.ExecutePinEnter, this.CanExecutePinEnter);
            _pinListBoxUpCommand = new ModelCommand(this.ExecutePinListBoxUp, this.CanExecutePinListBoxUp);
            _pinListBoxDownCommand = new ModelCommand(this.ExecutePinListBoxDown, this.CanExecutePinListBoxDown);
        }

		#region ListBox work flow of F2 Event.
		/// <summary>
		/// Recent and Cloud list edit work flow Event.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public ModelCommand ListBoxF2Command {
			get { return _listBoxF2Command; }
		}
		
		/// <summary>
		/// Always true, so F2 editing is never refused at this level; DoEditModeExecuteAction makes
		/// any further decision.
		/// </summary>
		private bool CanExecuteListBoxF2(object parameter) {
			return true;
		}

		/// <summary>
		/// The parameter is ignored, so which entry goes into edit mode is decided entirely by
		/// DoEditModeExecuteAction.
		/// </summary>
		private void ExecuteListBoxF2(object parameter) {
			((ViewModel.FilePane.FilePaneRootViewModel)this._viewModel).DoEditModeExecuteAction();
		}
		#endregion

		#region Recent ListBox Ative Event.
		/// <summary>
		/// RecentZip and current PickerZip listbox return(Enter) Event.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public ModelCommand RecentZipListBoxEnterCommand {
			get { return _recentZipListBoxEnterCommand;  }
		}

		private bool CanExecuteRecentListBoxEnter(object parameter) {
			return true;
		}
		
		/// <summary>
		/// Ignores the parameter; the view model's own state decides which recent item Enter acts
		/// on.
		/// </summary>
		private void ExecuteRecentListBoxEnter(object parameter) {
			((FilePaneRootViewModel)this._viewModel).EnterRecentListBoxExecuteAction();
		}

		/// <summary>
		/// Rectent and current PickerZip listbox down key event.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public ModelCommand RecentZipListBoxDownCommand {
			get { return _recentZipListBoxDownCommand; }
		}

		private bool CanExecuteRecentListBoxDown(object parameter) {
			return true;
		}

		/// <summary>
		/// Ignores the parameter; moving the selection down is done by
		/// DownRecentListBoxExecuteAction.
		/// </summary>
		private void ExecuteRecentListBoxDown(object parameter) {
			((FilePaneRootViewModel)this._viewModel).DownRecentListBoxExecuteAction();
		}

		/// <summary>
		/// RecentZip and current PickerZip listbox modification cancel(Escape key) event.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public ModelCommand EditTextBoxEscapeCommand {
			get { return _editTextBoxEscapeCommand; }
		}
		
		private bool CanExecuteEditTextBoxEscape(object parameter) {
			return true;
		}
		
		/// <summary>
		/// Needs a DataResource whose BindingTarget is a TextBox. Null, another parameter type or a
		/// target that is not a TextBox is skipped quietly, so the cancel never reaches the view
		/// model.
		/// </summary>
		private void ExecuteEditTextBoxEscape(object parameter) {
			DataResource data = parameter as DataResource;
            if(data != null) {
                TextBox textbox = data.BindingTarget as TextBox;
                if (textbox != null) {
                    ((FilePaneRootViewModel)this._viewModel).EscapeEditTextBoxExecuteAction(textbox);
                }
            }			
		}
		#endregion

		#region Recent PickerZip Right Menu Event.
		/// <summary>
		/// Recent PickerZip right menu open event.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public ModelCommand RecentOpenCommand {
			get { return _recentOpenCommand; }
		}

		private bool CanExecuteRecentOpen(object parameter) {
			return true;
		}
		
		/// <summary>
		/// The as-cast turns any parameter that is not a WpfRecentEntry into null, and the call is
		/// skipped; the same guard is used by every recent-entry menu handler below.
		/// </summary>
		private void ExecuteRecentOpen(object parameter) {
			WpfRecentEntry entry = parameter as WpfRecentEntry;
			if (entry != null) {
				((ViewModel.FilePane.FilePaneRootViewModel)this._viewModel).OpenRecentExecuteAction(entry);
			}
		}

		/// <summary>
		/// Recent right menu remove event from recent.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public ModelCommand RecentRemoveCommand {
			get { return _recentRemoveCommand; }
		}

		/// <summary>
		/// Recent PickerZip right menu pin to quick access event.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public ModelCommand RecentPinToQuickAccessCommand {
			get { return _recentPinToQuickAccessCommand; }
		}

		private bool CanExecuteRecentRemove(object parameter) {
			return true;
		}

		/// <summary>
		/// Removes the entry only when the parameter is a WpfRecentEntry; other values do nothing.
		/// </summary>
		private void ExecuteRecentRemove(object parameter) {
			WpfRecentEntry entry = parameter as WpfRecentEntry;
			if (entry != null) {
				((ViewModel.FilePane.FilePaneRootViewModel)this._viewModel).RemoveRecentExecuteAction(entry);
			}
		}
		
		private bool CanExecuteRecentPinToQuickAccess(object parameter) {
			return true;
		}
		
		/// <summary>
		/// Forwards the recent entry to PinToQuickAccessRecentExecuteAction; the property for this
		/// command is declared above next to RecentRemoveCommand.
		/// </summary>
		private void ExecuteRecentPinToQuickAccess(object parameter) {
			WpfRecentEntry entry = parameter as WpfRecentEntry;
			if (entry != null) {
				((ViewModel.FilePane.FilePaneRootViewModel)this._viewModel).PinToQuickAccessRecentExecuteAction(entry);
			}
		}

		/// <summary>
		/// Recent PickerZip right menu copy or move to event.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public ModelCommand RecentCopyMoveToCommand {
			get { return _recentCopyMoveToCommand; }
		}

		private bool CanExecuteRecentCopyMoveTo(object parameter) {
			return true;
		}
		
		/// <summary>
		/// Only a WpfRecentEntry reaches CopyMoveToRecentExecuteAction; the view model carries out
		/// the copy or move.
		/// </summary>
		private void ExecuteRecentCopyMoveTo(object parameter) {
			WpfRecentEntry entry = parameter as WpfRecentEntry;
			if (entry != null) {
				((ViewModel.FilePane.FilePaneRootViewModel)this._viewModel).CopyMoveToRecentExecuteAction(entry);
			}
		}

		/// <summary>
		/// Recent PickerZip right menu rename event.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public ModelCommand RecentRenameCommand {
			get { return _recentRenameCommand; }
		}

		private bool CanExecuteRecentRename(object parameter) {
			return true;
		}
		
		/// <summary>
		/// Starts renaming the clicked recent entry; the result comes back through the edit text
		/// box commands (Return and Escape).
		/// </summary>
		private void ExecuteRecentRename(object parameter) {
			WpfRecentEntry entry = parameter as WpfRecentEntry;
			if (entry != null) {
				((ViewModel.FilePane.FilePaneRootViewModel)this._viewModel).RenameRecentExecuteAction(entry);
			}
		}

		/// <summary>
		/// Recent PickerZip right menu delete event.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public ModelCommand RecentDeleteCommand {
			get { return _recentDeleteCommand; }
		}

		private bool CanExecuteRecentDelete(object parameter) {
			return true;
		}
		
		/// <summary>
		/// Forwards a WpfRecentEntry to DeleteRecentExecuteAction; any other parameter is ignored.
		/// </summary>
		private void ExecuteRecentDelete(object parameter) {
			WpfRecentEntry entry = parameter as WpfRecentEntry;
			if (entry != null) {
				((ViewModel.FilePane.FilePaneRootViewModel)this._viewModel).DeleteRecentExecuteAction(entry);
			}
		}

		/// <summary>
		/// Recent PickerZip right menu properties event.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public ModelCommand RecentPropertiesCommand {
			get { return _recentPropertiesCommand; }
		}

		private bool CanExecuteRecentProperties(object parameter) {
			return true;
		}
		
		/// <summary>
		/// Shows properties for a WpfRecentEntry; null or other types do nothing.
		/// </summary>
		private void ExecuteRecentProperties(object parameter) {
			WpfRecentEntry entry = parameter as WpfRecentEntry;
			if (entry != null) {
				((ViewModel.FilePane.FilePaneRootViewModel)this._viewModel).PropertiesRecentExecuteAction(entry);
			}
		}
		#endregion
		
		#region Edit Textbox lose focus return and tab key working flow
		/// <summary>
		/// Textbox modification return event.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public ModelCommand EditTextBoxReturnCommand {
			get { return _eitTextBoxReturnCommand; }
		}
		
		private bool CanExecuteEditTextBoxReturn(object parameter) {
			return true;
		}
		
		/// <summary>
		/// Unlike the Escape handler, this does not check the type of BindingTarget.
		/// DoEditBoxLoseFocusExecuteAction receives whatever object the binding supplied, which can
		/// be null.
		/// </summary>
		private void ExecuteEditTextBoxReturn(object parameter) {
			DataResource data = parameter as DataResource;
			if (data != null) {
				((ViewModel.FilePane.FilePaneRootViewModel)this._viewModel).DoEditBoxLoseFocusExecuteAction(data.BindingTarget);
			}
		}
		#endregion
		
		#region  Cloud Right Menu Event.
		/// <summary>
		/// Cloud right menu open event.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public ModelCommand CloudOpenCommand {
			get { return _cloudOpenCommand;  }
		}
		
		private bool CanExecuteCloudOpen(object parameter) {
			return true;
		}
		
		/// <summary>
		/// The context-menu Open and a left click (ExecuteClickCloud) both call
		/// LoginAndOpenCloudExecuteAction, so the same entry behaves the same by either route.
		/// </summary>
		private void ExecuteCloudOpen(object parameter) {
			WpfRootPickerEntry entry = parameter as WpfRootPickerEntry;
			if (entry != null) {
				((ViewModel.FilePane.FilePaneRootViewModel)this._viewModel).LoginAndOpenCloudExecuteAction(entry);
			}
		}

		/// <summary>
		/// Cloud right menu logout event.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public ModelCommand CloudLogoutCommand {
			get { return _cloudLogoutCommand; }
		}
		
		private bool CanExecuteCloudLogout(object parameter) {
			return true;
		}
		
		/// <summary>
		/// Passes the cloud entry to LogoutExecuteAction; a parameter that is not a
		/// WpfRootPickerEntry is ignored.
		/// </summary>
		private void ExecuteCloudLogout(object parameter) {
			WpfRootPickerEntry entry = parameter as WpfRootPickerEntry;
			if (entry != null) {
				((ViewModel.FilePane.FilePaneRootViewModel)this._viewModel).LogoutExecuteAction(entry);
			}
		}

		/// <summary>
		/// Cloud right menu login event.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public ModelCommand CloudLoginCommand {
			get { return _cloudLoginCommand; }
		}
		
		private bool CanExecuteCloudLogin(object parameter) {
			return true;
		}
		
		/// <summary>
		/// Calls LoginExecuteAction, which logs in without the open step that
		/// LoginAndOpenCloudExecuteAction adds.
		/// </summary>
		private void ExecuteCloudLogin(object parameter) {
			WpfRootPickerEntry entry = parameter as WpfRootPickerEntry;
			if (entry != null) {
				((ViewModel.FilePane.FilePaneRootViewModel)this._viewModel).LoginExecuteAction(entry);
			}
		}

		/// <summary>
		/// Cloud right menu cloud remove event.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public ModelCommand CloudRemoveCommand {
			get { return _cloudRemoveCommand; }
		}
		
		private bool CanExecuteCloudRemove(object parameter) {
			return true;
		}
		
		/// <summary>
		/// Removes the cloud entry through RemoveCloudExecuteAction, guarded by the same
		/// WpfRootPickerEntry type check.
		/// </summary>
		private void ExecuteCloudRemove(object parameter) {
			WpfRootPickerEntry entry = parameter as WpfRootPickerEntry;
			if (entry != null) {
				((ViewModel.FilePane.FilePaneRootViewModel)this._viewModel).RemoveCloudExecuteAction(entry);
			}
		}

		/// <summary>
		/// Click cloud left button Event.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public ModelCommand ClickCloudCommand {
			get { return _clickCloudCommand; }
		}
		
		private bool CanExecuteClickCloud(object parameter) {
			return true;
		}
		
		/// <summary>
		/// Same call as ExecuteCloudOpen, so a left click logs in if needed and opens the cloud.
		/// </summary>
		private void ExecuteClickCloud(object parameter) {
			WpfRootPickerEntry entry = parameter as WpfRootPickerEntry;
			if (entry != null) {
				((ViewModel.FilePane.FilePaneRootViewModel)this._viewModel).LoginAndOpenCloudExecuteAction(entry);
			}
		}


        [Obfuscation(Exclude = true)]
        public ModelCommand CloudEditNicknameCommand {
            get { return _cloudEditNicknameCommand; }
        }

        private bool CanExecuteCloudEditNickname(object parameter) {
            return true;
        }

        /// <summary>
        /// Forwards the cloud entry to CloudEditNicknameExecuteAction; non-entry parameters do
        /// nothing.
        /// </summary>
        private void ExecuteCloudEditNickname(object parameter) {
            WpfRootPickerEntry entry = parameter as WpfRootPickerEntry;
            if (entry != null) {
                ((ViewModel.FilePane.FilePaneRootViewModel)this._viewModel).CloudEditNicknameExecuteAction(entry);
            }
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand RefreshQuotaCommand {
            get { return _refreshQuotaCommand; }
        }
        public ModelCommand EmptyTrashCommand {
            get { return _emptyTrashCommand; }
        }


        private bool CanExecuteRefreshQuota(object parameter) {
            return true;
        }

        /// <summary>
        /// Asks the view model to refresh the quota of this cloud entry only; other parameter types
        /// are ignored.
        /// </summary>
        private void ExecuteRefreshQuota(object parameter) {
            WpfRootPickerEntry entry = parameter as WpfRootPickerEntry;
            if (entry != null) {
                ((ViewModel.FilePane.FilePaneRootViewModel)this._viewModel).DoRefreshQuotaExecuteAction(entry);
            }
        }

        private bool CanExecuteEmptyTrash(object parameter) {
            return true;
        }

        /// <summary>
        /// Passes the cloud entry to DoEmptyTrashExecuteAction; nothing happens unless the
        /// parameter is a WpfRootPickerEntry.
        /// </summary>
        private void ExecuteEmptyTrash(object parameter) {
            WpfRootPickerEntry entry = parameter as WpfRootPickerEntry;
            if (entry != null) {
                ((ViewModel.FilePane.FilePaneRootViewModel)this._viewModel).DoEmptyTrashExecuteAction(entry);
            }
        }


        #endregion

        #region Cloud ListBox Ative Event.
        /// <summary>
        /// Cloud listbox return(Enter) Event.
        /// </summary>
        [Obfuscation(Exclude = true)]
		public ModelCommand CloudListBoxEnterCommand {
			get { return _cloudListBoxEnterCommand;  }
		}

		private bool CanExecuteCloudListBoxEnter(object parameter) {
			return true;
		}
		
		/// <summary>
		/// Ignores the parameter; the view model knows which cloud item is current when Enter is
		/// pressed.
		/// </summary>
		private void ExecuteCloudListBoxEnter(object parameter) {
			((FilePaneRootViewModel)this._viewModel).EnterCloudListBoxExecuteAction();
		}

		[Obfuscation(Exclude = true)]
		public ModelCommand CloudListBoxUpCommand {
			get { return _cloudListBoxUpCommand; }
		}

		private bool CanExecuteCloudListBoxUp(object parameter) {
			return true;
		}

		/// <summary>
		/// Key handler with no parameter use; the move up is done by UpCloudListBoxExecuteAction.
		/// </summary>
		private void ExecuteCloudListBoxUp(object parameter) {
			((FilePaneRootViewModel)this._viewModel).UpCloudListBoxExecuteAction();
		}

		/// <summary>
		/// Cloud listbox down key event.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public ModelCommand CloudListBoxDownCommand {
			get { return _cloudListBoxDownCommand; }
		}

		private bool CanExecuteCloudListBoxDown(object parameter) {
			return true;
		}

		/// <summary>
		/// Key handler with no parameter use; the move down is done by
		/// DownCloudListBoxExecuteAction.
		/// </summary>
		private void ExecuteCloudListBoxDown(object parameter) {
			((FilePaneRootViewModel)this._viewModel).DownCloudListBoxExecuteAction();
		}
		#endregion

        #region Pin ListBox Event
        /// <summary>
        /// Pin list box Right menu OPEN Event.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand PinOpenCommand {
            get { return _pinOpenCommand; }
        }

        private bool CanExecutePinOpen(object parameter) {
            return true;
        }

        /// <summary>
        /// Opens a pinned entry; only a WpfPinEntry parameter is forwarded.
        /// </summary>
        private void ExecutePinOpen(object parameter) {
            WpfPinEntry entry = parameter as WpfPinEntry;
            if (entry != null) {
                ((FilePaneRootViewModel)this._viewModel).OpenPinExecuteAction(entry);
            }
        }

        /// <summary>
        /// Pin list box Right menu Unpin Event.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand UnpinCommand {
            get { return _unpinCommand; }
        }

        private bool CanExecuteUnpin(object parameter) {
            return true;
        }

        /// <summary>
        /// Unpins a WpfPinEntry through UnpinExecuteAction; null or other types do nothing.
        /// </summary>
        private void ExecuteUnpin(object parameter) {
            WpfPinEntry entry = parameter as WpfPinEntry;
            if (entry != null) {
                ((FilePaneRootViewModel)this._viewModel).UnpinExecuteAction(entry);
            }
        }

        /// <summary>
        /// Pin list box Enter Event.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand PinListBoxEnterCommand {
            get { return _pinListBoxEnterCommand; }
        }

        private bool CanExecutePinEnter(object parameter) {
            return true;
        }

        /// <summary>
        /// Ignores the parameter; Enter on the pin list is resolved by
        /// EnterPinListBoxExecuteAction.
        /// </summary>
        private void ExecutePinEnter(object parameter) {
            ((FilePaneRootViewModel)this._viewModel).EnterPinListBoxExecuteAction();
        }

        /// <summary>
        /// Pin list box Up Event.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand PinListBoxUpCommand {
            get { return _pinListBoxUpCommand; }
        }

        private bool CanExecutePinListBoxUp(object parameter) {
            return true;
        }

        /// <summary>
        /// Moves within the pin list through UpPinListBoxExecuteAction; the parameter is not read.
        /// </summary>
        private void ExecutePinListBoxUp(object parameter) {
            ((FilePaneRootViewModel)this._viewModel).UpPinListBoxExecuteAction();
        }

        /// <summary>
        /// Pin list box Down Event.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand PinListBoxDownCommand {
            get { return _pinListBoxDownCommand; }
        }

        private bool CanExecutePinListBoxDown(object parameter) {
            return true;
        }

        /// <summary>
        /// Moves within the pin list through DownPinListBoxExecuteAction; the parameter is not
        /// read.
        /// </summary>
        private void ExecutePinListBoxDown(object parameter) {
            ((FilePaneRootViewModel)this._viewModel).DownPinListBoxExecuteAction();
        }
        #endregion

        #region File Pane Button Event.
        /// <summary>
        /// Expanding size of file pane Event.
        /// </summary>
        [Obfuscation(Exclude = true)]
		public ModelCommand ExpandPaneCommand {
			get { return _expandPaneCommand; }
		}

		private bool CanExecuteExpandPane(object parameter) {
			return true;
		}

		/// <summary>
		/// Expects an object[] of exactly two items: a DragHilightButton at index 0 and a Button at
		/// index 1. A parameter that is not an object array fails at the cast, and a null parameter
		/// fails at Length. Any other length, or either item of the wrong type, returns without
		/// calling the view model. For example, an array of two DragHilightButton and Button
		/// objects is forwarded, but a swapped pair whose first item is a plain Button is ignored.
		/// </summary>
		private void ExecuteExpandPane(object parameter) {
			object[] argument = (object[])parameter;
			if (argument.Length == 2) {
				DragHilightButton dragButton = argument[0] as DragHilightButton;
				Button exitTipBtn = argument[1] as Button;
				if (dragButton != null && exitTipBtn != null) {
					((ViewModel.FilePane.FilePaneRootViewModel)this._viewModel).ExpandFilePaneExecuteAction(dragButton, exitTipBtn);
				}
			}
		}

		[Obfuscation(Exclude = true)]
		public ModelCommand HideFilePaneCommand {
			get { return _hideFilePaneCommand; }
		}

		private bool CanExecuteHideFilePane(object parameter) {
			return true;
		}

		/// <summary>
		/// Hides the pane through HideFilePaneExecuteAction; the parameter is not used.
		/// </summary>
		private void ExecuteHideFilePane(object parameter) {
			((ViewModel.FilePane.FilePaneRootViewModel)this._viewModel).HideFilePaneExecuteAction();
		}

        [Obfuscation(Exclude = true)]
        public ModelCommand AddCloudButtonCommand {
            get { return _addCloudButtonCommand; }
        }

        private bool CanExecuteAddCloudButton(object parameter) {
            return true;
        }

        /// <summary>
        /// Starts adding a cloud through AddCloudExecuteAction; the parameter is not used.
        /// </summary>
        private void ExecuteAddCloudButton(object parameter) {
            ((FilePaneRootViewModel)this._viewModel).AddCloudExecuteAction();
        }

        #endregion

        #region Undo and Redo Event.
        [Obfuscation(Exclude = true)]
        public ModelCommand UndoCommand {
            get { return _undoCommand; }
        }

        /// <summary>
        /// The only can-execute method here that is not constant: it returns whatever
        /// CanExecuteUndoAction on the view model reports at the time it is asked.
        /// </summary>
        private bool CanExecuteUndo(object arg) {
            return ((FilePaneRootViewModel)this._viewModel).CanExecuteUndoAction();
        }

        /// <summary>
        /// The parameter is ignored; UndoExecuteAction decides what to undo from the view model's
        /// own state.
        /// </summary>
        private void ExecuteUndo(object obj) {
            ((FilePaneRootViewModel)this._viewModel).UndoExecuteAction();
        }
        #endregion
    }
}
