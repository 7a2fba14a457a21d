/*
 * Turns input from the file pane's root view (list-box keys, context-menu picks, button clicks and
 * text-box keys) into calls on a FilePaneRootViewModel. The constructor pairs each Execute handler
 * with its CanExecute handler in a ModelCommand and stores it in a field. A read-only property
 * then exposes that field for binding. Each Execute handler checks the command parameter's shape,
 * returns silently if it does not match, and otherwise forwards the typed value to one view-model
 * action. Every CanExecute handler returns true except the undo one, which asks the view model.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Shell;

using CloudStoragePickerPaneUI.V250.WPFUI.Model;
using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel;
using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Commands.FilePane
{
	/// <summary>
	/// CommandModel for FilePane Pane root view.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
	internal class FilePaneRootViewCommandModel : CommandModelBase
	{
		/// <summary>
		/// Each of these fields is assigned once in the constructor and only read afterwards,
		/// through a property of matching purpose.
		/// </summary>
		private ModelCommand _listBoxF2Command;
		private ModelCommand _editTextBoxEscapeCommand;
		/// <summary>
		/// Backs EditTextBoxReturnCommand; the field name and the property name differ, so search
		/// by the property when tracing bindings.
		/// </summary>
		private ModelCommand _eitTextBoxReturnCommand;

		/// <summary>
		/// Keyboard commands for the Recent list; neither handler reads its parameter.
		/// </summary>
		private ModelCommand _recentZipListBoxEnterCommand;
		private ModelCommand _recentZipListBoxDownCommand;

		/// <summary>
		/// Context-menu and click commands for Recent entries; each Execute handler acts only when
		/// the parameter is a WpfRecentEntry.
		/// </summary>
		private ModelCommand _recentOpenCommand;
		private ModelCommand _recentRemoveCommand;
		private ModelCommand _recentPinToQuickAccessCommand;
		private ModelCommand _recentCopyMoveToCommand;
		private ModelCommand _recentRenameCommand;
		private ModelCommand _recentDeleteCommand;
		private ModelCommand _recentPropertiesCommand;

		/// <summary>
		/// Cloud account commands; each Execute handler acts only when the parameter is a
		/// WpfRootPickerEntry.
		/// </summary>
		private ModelCommand _cloudOpenCommand;
		private ModelCommand _cloudLogoutCommand;
		private ModelCommand _cloudLoginCommand;
		private ModelCommand _cloudRemoveCommand;
		private ModelCommand _clickCloudCommand;
		private ModelCommand _cloudEditNicknameCommand;
		private ModelCommand _refreshQuotaCommand;

		/// <summary>
		/// Keyboard commands for the account list; they ignore their parameter and call
		/// parameterless view-model actions.
		/// </summary>
		private ModelCommand _cloudListBoxEnterCommand;
		private ModelCommand _cloudListBoxUpCommand;
		private ModelCommand _cloudListBoxDownCommand;

		/// <summary>
		/// Pane-level buttons; only the expand command reads its parameter, which must be a
		/// two-element object array.
		/// </summary>
		private ModelCommand _expandPaneCommand;
		private ModelCommand _hideFilePaneCommand;
		private ModelCommand _addCloudButtonCommand;

		/// <summary>
		/// The only command whose availability depends on view-model state rather than a constant
		/// true.
		/// </summary>
		private ModelCommand _undoCommand;

		#region PIN
		/// <summary>
		/// Pinned-entry commands; the open and unpin handlers need a WpfPinEntry, while the three
		/// list-box key handlers take no parameter.
		/// </summary>
		private ModelCommand _pinOpenCommand;
		private ModelCommand _unpinCommand;
		private ModelCommand _pinListBoxEnterCommand;
		private ModelCommand _pinListBoxUpCommand;
		private ModelCommand _pinListBoxDownCommand;
		#endregion PIN


		#region [Constructor/Destructor]

		/// <summary>
		/// The view model goes to the base class. The handlers below reach it through the inherited
		/// _viewModel and cast it to FilePaneRootViewModel on every call, so the argument is
		/// expected to be that type.
		/// </summary>
		public FilePaneRootViewCommandModel(ViewModelBase viewModel)
			: base(viewModel)
		{
			// Each command is independent of the others, so the order of these assignments has no
			// effect; only the Execute and CanExecute pairing on each line matters.
			this._listBoxF2Command = new ModelCommand(ExecuteListBoxF2, CanExecuteListBoxF2);
			this._recentZipListBoxEnterCommand = new ModelCommand(ExecuteRecentListBoxEnter, CanExecuteRecentListBoxEnter);
			this._recentZipListBoxDownCommand = new ModelCommand(ExecuteRecentListBoxDown, CanExecuteRecentListBoxDown);

			this._editTextBoxEscapeCommand = new ModelCommand(ExecuteEditTextBoxEscape, CanExecuteEditTextBoxEscape);
			this._eitTextBoxReturnCommand = new ModelCommand(ExecuteEditTextBoxReturn, CanExecuteEditTextBoxReturn);
			this._recentOpenCommand = new ModelCommand(ExecuteRecentOpen, CanExecuteRecentOpen);
			this._recentRemoveCommand = new ModelCommand(ExecuteRecentRemove, CanExecuteRecentRemove);
			this._recentPinToQuickAccessCommand = new ModelCommand(ExecuteRecentPinToQuickAccess, CanExecuteRecentPinToQuickAccess);
			this._recentCopyMoveToCommand = new ModelCommand(ExecuteRecentCopyMoveTo, CanExecuteRecentCopyMoveTo);
			this._recentRenameCommand = new ModelCommand(ExecuteRecentRename, CanExecuteRecentRename);
			this._recentDeleteCommand = new ModelCommand(ExecuteRecentDelete, CanExecuteRecentDelete);
			this._recentPropertiesCommand = new ModelCommand(ExecuteRecentProperties, CanExecuteRecentProperties);

			this._cloudOpenCommand = new ModelCommand(ExecuteCloudOpen, CanExecuteCloudOpen);
			this._cloudLogoutCommand = new ModelCommand(ExecuteCloudLogout, CanExecuteCloudLogout);
			this._cloudLoginCommand = new ModelCommand(ExecuteCloudLogin, CanExecuteCloudLogin);
			this._cloudRemoveCommand = new ModelCommand(ExecuteCloudRemove, CanExecuteCloudRemove);
			this._clickCloudCommand = new ModelCommand(ExecuteClickCloud, CanExecuteClickCloud);
			this._cloudEditNicknameCommand = new ModelCommand(ExecuteCloudEditNickname, CanExecuteCloudEditNickname);
			this._refreshQuotaCommand = new ModelCommand(ExecuteRefreshQuota, CanExecuteRefreshQuota);

			this._cloudListBoxEnterCommand = new ModelCommand(ExecuteCloudListBoxEnter, CanExecuteCloudListBoxEnter);
			this._cloudListBoxUpCommand = new ModelCommand(ExecuteCloudListBoxUp, CanExecuteCloudListBoxUp);
			this._cloudListBoxDownCommand = new ModelCommand(ExecuteCloudListBoxDown, CanExecuteCloudListBoxDown);

			// ExpandPane, HideFilePane and AddCloudButton get their own region of handlers near
			// the end of the class.
			this._expandPaneCommand = new ModelCommand(ExecuteExpandPane, CanExecuteExpandPane);
			this._hideFilePaneCommand = new ModelCommand(ExecuteHideFilePane, CanExecuteHideFilePane);
			this._addCloudButtonCommand = new ModelCommand(ExecuteAddCloudButton, CanExecuteAddCloudButton);
			// Undo pairs ExecuteUndo with a CanExecute that queries the view model, unlike the
			// constant-true pairs above.
			this._undoCommand = new ModelCommand(ExecuteUndo, CanExecuteUndo);

			#region PIN
			// The pin commands follow the same pattern as the Recent and Cloud groups: typed-entry
			// handlers for open and unpin, parameterless handlers for the list-box keys.
			this._pinOpenCommand = new ModelCommand(ExecutePinOpen, CanExecutePinOpen);
			this._unpinCommand = new ModelCommand(ExecuteUnpin, CanExecuteUnpin);
			this._pinListBoxEnterCommand = new ModelCommand(ExecutePinEnter, CanExecutePinEnter);
			this._pinListBoxUpCommand = new ModelCommand(ExecutePinListBoxUp, CanExecutePinListBoxUp);
			this._pinListBoxDownCommand = new ModelCommand(ExecutePinListBoxDown, CanExecutePinListBoxDown);
			#endregion PIN
		}
		#endregion [Constructor/Destructor]


		#region LiatBox

		/// <summary>
		/// ディレクトリリストボックスF2押下時の処理実行を取得します。
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand ListBoxF2Command { get { return this._listBoxF2Command; } }

		/// <summary>
		/// ディレクトリリストボックスF2押下時の処理実行を取得します。
		/// </summary>
		/// <param name="parameter"></param>
		/// <returns></returns>
		private bool CanExecuteListBoxF2(object parameter)
		{
			// No condition is checked here, so F2 always reaches DoEditModeExecuteAction; any
			// decision about whether editing applies is left to that action.
			return true;
		}

		/// <summary>
		/// ディレクトリリストボックスF2押下時の処理実行を取得します。
		/// </summary>
		/// <param name="parameter"></param>
		private void ExecuteListBoxF2(object parameter)
		{
			(this._viewModel as FilePaneRootViewModel).DoEditModeExecuteAction();
		}

		/// <summary>
		/// 候補ボックス（Recent）エンター押下時の処理実行を取得します。
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand RecentZipListBoxEnterCommand { get { return this._recentZipListBoxEnterCommand; } }

		/// <summary>
		/// 候補ボックス（Recent）エンター押下時の処理実行を取得します。
		/// </summary>
		/// <param name="parameter"></param>
		/// <returns></returns>
		private bool CanExecuteRecentListBoxEnter(object parameter)
		{
			// Always enabled; the Enter handler passes no parameter, so the view model works from
			// its own state.
			return true;
		}

		/// <summary>
		/// 候補ボックス（Recent）エンター押下時の処理実行を取得します。
		/// </summary>
		/// <param name="parameter"></param>
		private void ExecuteRecentListBoxEnter(object parameter)
		{
			(this._viewModel as FilePaneRootViewModel).EnterRecentListBoxExecuteAction();
		}

		/// <summary>
		/// 候補ボックス（Recent）下押下時の処理実行を取得します。
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand RecentZipListBoxDownCommand { get { return this._recentZipListBoxDownCommand; } }

		/// <summary>
		/// 候補ボックス（Recent）下押下時の処理実行を取得します。
		/// </summary>
		/// <param name="parameter"></param>
		/// <returns></returns>
		private bool CanExecuteRecentListBoxDown(object parameter)
		{
			// Always enabled; like Enter, the Down handler ignores the command parameter.
			return true;
		}

		/// <summary>
		/// 候補ボックス（Recent）下押下時の処理実行を取得します。
		/// </summary>
		/// <param name="parameter"></param>
		private void ExecuteRecentListBoxDown(object parameter)
		{
			(this._viewModel as FilePaneRootViewModel).DownRecentListBoxExecuteAction();
		}

		/// <summary>
		/// テキストボックのエスケープキー押下時の処理実行を取得します。
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand EditTextBoxEscapeCommand { get { return this._editTextBoxEscapeCommand; } }

		/// <summary>
		/// テキストボックのエスケープキー押下時の処理実行を取得します。
		/// </summary>
		/// <param name="parameter"></param>
		/// <returns></returns>
		private bool CanExecuteEditTextBoxEscape(object parameter)
		{
			// Always enabled; the Execute handler below does all the filtering on the parameter's
			// shape.
			return true;
		}

		/// <summary>
		/// テキストボックのエスケープキー押下時の処理実行を取得します。
		/// </summary>
		/// <param name="parameter"></param>
		private void ExecuteEditTextBoxEscape(object parameter)
		{
			// The parameter must be a DataResource wrapping the bound element; any other object,
			// or null, ends the command with no effect.
			DataResource resource = parameter as DataResource;
			if (resource == null)
			{
				return;
			}

			// Only a TextBox target is accepted, because the view model's escape action takes the
			// TextBox itself; another control type is ignored.
			TextBox textBox = resource.BindingTarget as TextBox;
			if (textBox == null)
			{
				return;
			}

			(this._viewModel as FilePaneRootViewModel).EscapeEditTextBoxExecuteAction(textBox);
		}

		/// <summary>
		/// Recent ボタンの左クリック時の処理実行を取得します。
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand RecentOpenCommand { get { return this._recentOpenCommand; } }

		/// <summary>
		/// Recent ボタンの左クリック時の処理実行を取得
		/// </summary>
		/// <param name="parameter"></param>
		/// <returns></returns>
		private bool CanExecuteRecentOpen(object parameter)
		{
			// Always enabled; a wrong parameter is handled in Execute by returning early rather
			// than by disabling the command.
			return true;
		}

		/// <summary>
		/// Recent ボタンの左クリック時の処理実行
		/// </summary>
		/// <param name="parameter"></param>
		private void ExecuteRecentOpen(object parameter)
		{
			// The type pattern rejects both null and non-WpfRecentEntry values in one test and
			// binds the typed entry for the call below.
			if (!(parameter is WpfRecentEntry recentEntry))
			{
				return;
			}

			(this._viewModel as FilePaneRootViewModel).OpenRecentExecuteAction(recentEntry);
		}

		/// <summary>
		/// Recent 右メニュー「Remove From List」選択時の処理実行を取得
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand RecentRemoveCommand { get { return this._recentRemoveCommand; } }

		/// <summary>
		/// Recent 右メニュー「Pin To QuickAccess」選択時の処理実行を取得
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand RecentPinToQuickAccessCommand { get { return this._recentPinToQuickAccessCommand; } }
		
		/// <summary>
		/// Recent 右メニュー「Remove From List」CanExecuteハンドラ
		/// </summary>
		private bool CanExecuteRecentRemove(object parameter)
		{
			// Always enabled, as with the other Recent menu commands.
			return true;
		}

		/// <summary>
		/// Recent 右メニュー「Remove From List」ExecuteHandlerハンドラ
		/// </summary>
		private void ExecuteRecentRemove(object parameter)
		{

			// Same guard as the open handler: the entry to remove must arrive as a WpfRecentEntry,
			// or nothing happens.
			if (!(parameter is WpfRecentEntry recentEntry))
			{
				return;
			}

			(this._viewModel as FilePaneRootViewModel).RemoveRecentExecuteAction(recentEntry);
		}

		/// <summary>
		/// Recent 右メニュー「Pin To QuickAccess」CanExecuteハンドラ
		/// </summary>
		private bool CanExecuteRecentPinToQuickAccess(object parameter)
		{
			// Always enabled; whether an entry can be pinned is not checked in this class.
			return true;
		}

		/// <summary>
		/// Recent 右メニュー「Pin To QuickAccess」ExecuteHandlerハンドラ
		/// </summary>
		private void ExecuteRecentPinToQuickAccess(object parameter)
		{

			// Only a WpfRecentEntry is forwarded to PinToQuickAccessRecentExecuteAction; other
			// parameters are dropped silently.
			if (!(parameter is WpfRecentEntry recentEntry))
			{
				return;
			}

			(this._viewModel as FilePaneRootViewModel).PinToQuickAccessRecentExecuteAction(recentEntry);
		}

		/// <summary>
		/// Recent 右メニュー内の「ZipPath Copy / Move To」選択時の処理実行を取得
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand RecentCopyMoveToCommand { get { return this._recentCopyMoveToCommand; } }

		/// <summary>
		/// Recent 右メニュー内の「ZipPath Copy / Move To」CanExecuteハンドラ
		/// </summary>
		private bool CanExecuteRecentCopyMoveTo(object parameter)
		{
			// Always enabled; the copy/move handler relies on its own type check.
			return true;
		}

		/// <summary>
		/// Recent 右メニュー内の「ZipPath Copy / Move To」ExecuteHandlerハンドラ
		/// </summary>
		private void ExecuteRecentCopyMoveTo(object parameter)
		{
			// The entry is passed as-is to CopyMoveToRecentExecuteAction; choosing a destination
			// is not handled here.
			if (!(parameter is WpfRecentEntry recentEntry))
			{
				return;
			}

			(this._viewModel as FilePaneRootViewModel).CopyMoveToRecentExecuteAction(recentEntry);
		}

		/// <summary>
		/// Recent 右メニュー内の「Rename」選択時の処理実行を取得
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand RecentRenameCommand { get { return this._recentRenameCommand; } }

		/// <summary>
		/// Recent 右メニュー「Rename」CanExecuteハンドラ
		/// </summary>
		private bool CanExecuteRecentRename(object parameter)
		{
			// Always enabled; rename availability is not checked in this class.
			return true;
		}

		/// <summary>
		/// Recent 右メニュー「Rename」ExecuteHandlerハンドラ
		/// </summary>
		private void ExecuteRecentRename(object parameter)
		{
			// Forwards the WpfRecentEntry to RenameRecentExecuteAction; a null or mistyped
			// parameter makes the command a no-op.
			if (!(parameter is WpfRecentEntry recentEntry))
			{
				return;
			}

			(this._viewModel as FilePaneRootViewModel).RenameRecentExecuteAction(recentEntry);
		}

		/// <summary>
		/// Recent 右メニュー内の「Delete」選択時の処理実行を取得
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand RecentDeleteCommand { get { return this._recentDeleteCommand; } }

		/// <summary>
		/// Recent 右メニュー「Delete」CanExecuteハンドラ
		/// </summary>
		private bool CanExecuteRecentDelete(object parameter)
		{
			// Always enabled; this class adds no confirmation step before delete.
			return true;
		}

		/// <summary>
		/// Recent 右メニュー「Delete」ExecuteHandlerハンドラ
		/// </summary>
		private void ExecuteRecentDelete(object parameter)
		{
			// Forwards the WpfRecentEntry to DeleteRecentExecuteAction; with any other parameter
			// nothing is deleted.
			if (!(parameter is WpfRecentEntry recentEntry))
			{
				return;
			}

			(this._viewModel as FilePaneRootViewModel).DeleteRecentExecuteAction(recentEntry);
		}

		/// <summary>
		/// Recent 右メニュー内の「Properties」選択時の処理実行を取得
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand RecentPropertiesCommand { get { return this._recentPropertiesCommand; } }

		/// <summary>
		/// Recent 右メニュー[Prperties]CanExecuteハンドラ
		/// </summary>
		private bool CanExecuteRecentProperties(object parameter)
		{
			// Always enabled, like the other Recent menu commands.
			return true;
		}

		/// <summary>
		/// Recent 右メニュー[Prperties]ExecuteHandlerハンドラ
		/// </summary>
		private void ExecuteRecentProperties(object parameter)
		{
			// Forwards the WpfRecentEntry to PropertiesRecentExecuteAction; other parameter types
			// return early.
			if (!(parameter is WpfRecentEntry recentEntry))
			{
				return;
			}

			(this._viewModel as FilePaneRootViewModel).PropertiesRecentExecuteAction(recentEntry);
		}

		/// <summary>
		/// テキストボックの Enter 時の処理実行を取得します。
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand EditTextBoxReturnCommand { get { return this._eitTextBoxReturnCommand; } }

		/// <summary>
		/// テキストボックのEnter時の処理実行を取得します。
		/// </summary>
		/// <param name="parameter"></param>
		/// <returns></returns>
		private bool CanExecuteEditTextBoxReturn(object parameter)
		{
			// Always enabled; like Escape, the handler filters on the parameter instead.
			return true;
		}

		/// <summary>
		/// テキストボックのEnter時の処理実行を取得します。
		/// </summary>
		/// <param name="parameter"></param>
		private void ExecuteEditTextBoxReturn(object parameter)
		{
			// Only the wrapper type is checked. Unlike the Escape handler, BindingTarget is passed
			// through without a TextBox test, so the view model receives whatever object is bound,
			// including null.
			DataResource resource = parameter as DataResource;
			if ((resource == null))
			{
				return;
			}

			(this._viewModel as FilePaneRootViewModel).DoEditBoxLoseFocusExecuteAction(resource.BindingTarget);
		}

		#endregion LiatBox

		/// <summary>
		/// Cloud ボタンの左クリック「Open」選択時の処理実行を取得
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand CloudOpenCommand { get { return this._cloudOpenCommand; } }

		/// <summary>
		/// Cloud 右メニュー「Open」CanExecuteハンドラ
		/// </summary>
		private bool CanExecuteCloudOpen(object parameter)
		{
			// Always enabled; the login state is not consulted here even though the action may log
			// in first.
			return true;
		}

		/// <summary>
		/// Cloud 右メニュー「Open」ExecuteHandlerハンドラ
		/// </summary>
		private void ExecuteCloudOpen(object parameter)
		{
			// Cloud commands take a WpfRootPickerEntry; a parameter of any other type, or null,
			// ends the command.
			if (!(parameter is WpfRootPickerEntry cloudEntry))
			{
				return;
			}

			(this._viewModel as FilePaneRootViewModel).LoginAndOpenCloudExecuteAction(cloudEntry);
		}

		/// <summary>
		/// Cloud 右メニュー[Logout]選択時の処理実行を取得
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand CloudLogoutCommand { get { return this._cloudLogoutCommand; } }

		/// <summary>
		/// Cloud 右メニュー[Logout]CanExecuteハンドラ
		/// </summary>
		private bool CanExecuteCloudLogout(object parameter)
		{
			// Always enabled; it does not check whether the account is currently logged in.
			return true;
		}

		/// <summary>
		/// Cloud 右メニュー[Logout]ExecuteHandlerハンドラ
		/// </summary>
		private void ExecuteCloudLogout(object parameter)
		{
			// The account entry is forwarded to LogoutExecuteAction unchanged.
			if (!(parameter is WpfRootPickerEntry cloudEntry))
			{
				return;
			}

			(this._viewModel as FilePaneRootViewModel).LogoutExecuteAction(cloudEntry);
		}

		/// <summary>
		/// Cloud 右メニュー[Login]選択時の処理実行を取得
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand CloudLoginCommand { get { return this._cloudLoginCommand; } }

		/// <summary>
		/// Cloud 右メニュー[Login]CanExecuteハンドラ
		/// </summary>
		private bool CanExecuteCloudLogin(object parameter)
		{
			// Always enabled; logging in to an account that is already logged in is not prevented
			// here.
			return true;
		}

		/// <summary>
		/// Cloud 右メニュー[Login]ExecuteHandlerハンドラ
		/// </summary>
		private void ExecuteCloudLogin(object parameter)
		{
			// Forwards the account entry to LoginExecuteAction, which, unlike the open path, is
			// not followed by an open in this class.
			if (!(parameter is WpfRootPickerEntry cloudEntry))
			{
				return;
			}

			(this._viewModel as FilePaneRootViewModel).LoginExecuteAction(cloudEntry);
		}

		/// <summary>
		/// Cloud 右メニュー[Remove This Account]選択時の処理実行を取得
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand CloudRemoveCommand { get { return this._cloudRemoveCommand; } }

		/// <summary>
		/// Cloud 右メニュー[Remove This Account]CanExecuteハンドラ
		/// </summary>
		private bool CanExecuteCloudRemove(object parameter)
		{
			// Always enabled; removing an account is not gated in this class.
			return true;
		}

		/// <summary>
		/// Cloud 右メニュー[Remove This Account]ExecuteHandlerハンドラ
		/// </summary>
		private void ExecuteCloudRemove(object parameter)
		{
			// Forwards the account entry to RemoveCloudExecuteAction; other parameter types do
			// nothing.
			if (!(parameter is WpfRootPickerEntry cloudEntry))
			{
				return;
			}

			(this._viewModel as FilePaneRootViewModel).RemoveCloudExecuteAction(cloudEntry);
		}

		/// <summary>
		/// Cloud ボタンクリック時の処理実行を取得
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand ClickCloudCommand { get { return this._clickCloudCommand; } }

		/// <summary>
		/// Cloudボタンクリック時ハンドラ(左クリック)
		/// </summary>
		private bool CanExecuteClickCloud(object parameter)
		{
			// Always enabled, matching the menu Open command.
			return true;
		}

		/// <summary>
		/// Cloudボタンクリック時ハンドラ(左クリック)
		/// </summary>
		private void ExecuteClickCloud(object parameter)
		{
			// This calls the same LoginAndOpenCloudExecuteAction as the menu Open handler, so a
			// left click and the menu item behave identically for a given entry.
			if (!(parameter is WpfRootPickerEntry cloudEntry))
			{
				return;
			}

			(this._viewModel as FilePaneRootViewModel).LoginAndOpenCloudExecuteAction(cloudEntry);
		}

		/// <summary>
		/// 右メニューの[Edit Nickname]クリック時の処理実行を取得
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand CloudEditNicknameCommand { get { return this._cloudEditNicknameCommand; } }

		/// <summary>
		/// Cloudボタン右メニュー[Edit Nickname]クリック時ハンドラ
		/// </summary>
		private bool CanExecuteCloudEditNickname(object parameter)
		{
			// Always enabled; nickname rules are not checked here.
			return true;
		}

		/// <summary>
		/// Cloudボタン右メニュー[Edit Nickname]クリック時ハンドラ
		/// </summary>
		private void ExecuteCloudEditNickname(object parameter)
		{
			// Forwards the account entry to CloudEditNicknameExecuteAction for editing the
			// nickname.
			if (!(parameter is WpfRootPickerEntry cloudEntry))
			{
				return;
			}

			(this._viewModel as FilePaneRootViewModel).CloudEditNicknameExecuteAction(cloudEntry);
		}

		/// <summary>
		/// [Show Quota]の選択時ハンドラ
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand RefreshQuotaCommand { get { return this._refreshQuotaCommand; } }

		/// <summary>
		/// [Show Quota]の選択時ハンドラ
		/// </summary>
		private bool CanExecuteRefreshQuota(object parameter)
		{
			// Always enabled; whether quota can be fetched is not checked.
			return true;
		}

		/// <summary>
		/// [Show Quota]の選択時ハンドラ
		/// </summary>
		private void ExecuteRefreshQuota(object parameter)
		{
			// Uses an as-cast with a null test instead of a type pattern; the effect is the same,
			// and a non-WpfRootPickerEntry parameter returns early.
			WpfRootPickerEntry recentEntry = parameter as WpfRootPickerEntry;
			if (recentEntry == null)
			{
				return;
			}

			(this._viewModel as FilePaneRootViewModel).DoRefreshQuotaExecuteAction(recentEntry);
		}

		#region Cloud ListBox


		/// <summary>
		/// リストボックス（アカウントリスト）エンター押下時の処理実行を取得
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand CloudListBoxEnterCommand { get { return this._cloudListBoxEnterCommand; } }

		/// <summary>
		/// リストボックス（アカウントリスト）エンター押下時ハンドラ
		/// </summary>
		private bool CanExecuteCloudListBoxEnter(object parameter)
		{
			// Always enabled; the handler passes no parameter, so the view model must work from
			// its own current selection.
			return true;
		}

		/// <summary>
		/// リストボックス（アカウントリスト）エンター押下時ハンドラ
		/// </summary>
		private void ExecuteCloudListBoxEnter(object parameter)
		{
			(this._viewModel as FilePaneRootViewModel).EnterCloudListBoxExecuteAction();
		}
		/// <summary>
		/// リストボックス（アカウントリスト）上押下時の処理実行を取得
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand CloudListBoxUpCommand { get { return this._cloudListBoxUpCommand; } }

		/// <summary>
		/// リストボックス（アカウントリスト）上押下時ハンドラ
		/// </summary>
		private bool CanExecuteCloudListBoxUp(object parameter)
		{
			// Always enabled; Up, like Enter and Down, ignores its parameter.
			return true;
		}

		/// <summary>
		/// リストボックス（アカウントリスト）上押下時ハンドラ
		/// </summary>
		private void ExecuteCloudListBoxUp(object parameter)
		{
			(this._viewModel as FilePaneRootViewModel).UpCloudListBoxExecuteAction();
		}

		/// <summary>
		/// リストボックス（アカウントリスト）下押下時の処理実行を取得
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand CloudListBoxDownCommand { get { return this._cloudListBoxDownCommand; } }

		/// <summary>
		/// リストボックス（アカウントリスト）下押下時ハンドラ
		/// </summary>
		private bool CanExecuteCloudListBoxDown(object parameter)
		{
			// Always enabled; movement limits at the list ends are not handled in this class.
			return true;
		}

		/// <summary>
		/// リストボックス（アカウントリスト）下押下時ハンドラ
		/// </summary>
		private void ExecuteCloudListBoxDown(object parameter)
		{
			(this._viewModel as FilePaneRootViewModel).DownCloudListBoxExecuteAction();
		}

		#endregion Cloud ListBox

		#region PIN

		/// <summary>
		/// Pin ボタンの左クリック時の処理実行を取得します。
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand PinOpenCommand { get { return this._pinOpenCommand; } }

		/// <summary>
		/// Pin ボタンの左クリック時の処理実行を取得します。
		/// </summary>
		/// <param name="parameter"></param>
		/// <returns></returns>
		private bool CanExecutePinOpen(object parameter)
		{
			// Always enabled; a bad parameter is caught by the Execute handler's type check.
			return true;
		}

		/// <summary>
		/// Pin ボタンの左クリック時の処理実行を実行します。
		/// </summary>
		/// <param name="parameter"></param>
		private void ExecutePinOpen(object parameter)
		{
			// Pin commands act only on a WpfPinEntry; a null or other parameter returns without
			// calling the view model.
			if (!(parameter is WpfPinEntry pinEntry))
			{
				return;
			}

			(this._viewModel as FilePaneRootViewModel).OpenPinExecuteAction(pinEntry);
		}

		/// <summary>
		/// Pin 右メニュー「Unpin from QuickAccess」選択時の処理実行を取得します。
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand UnpinCommand { get { return this._unpinCommand; } }

		/// <summary>
		/// Pin 右メニュー「Unpin from QuickAccess」を判定
		/// </summary>
		/// <param name="parameter"></param>
		/// <returns></returns>
		private bool CanExecuteUnpin(object parameter)
		{
			// Always enabled, like the pin-open command.
			return true;
		}

		/// <summary>
		/// Pin 右メニュー「Unpin from QuickAccess」を実行します。
		/// </summary>
		/// <param name="parameter"></param>
		private void ExecuteUnpin(object parameter)
		{
			// Forwards the WpfPinEntry to UnpinExecuteAction; other parameters make the command a
			// no-op.
			if (!(parameter is WpfPinEntry pinEntry))
			{
				return;
			}

			(this._viewModel as FilePaneRootViewModel).UnpinExecuteAction(pinEntry);
		}

		/// <summary>
		/// リストボックスエンター時の処理実行を取得
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand PinListBoxEnterCommand { get { return this._pinListBoxEnterCommand; } }

		/// <summary>
		/// リストボックスエンター時ハンドラ
		/// </summary>
		private bool CanExecutePinEnter(object parameter)
		{
			// Always enabled; the Enter handler below passes nothing to the view model.
			return true;
		}

		/// <summary>
		/// リストボックスエンター時ハンドラ
		/// </summary>
		private void ExecutePinEnter(object parameter)
		{
			(this._viewModel as FilePaneRootViewModel).EnterPinListBoxExecuteAction();
		}

		/// <summary>
		/// リストボックス上押下時の処理実行を取得
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand PinListBoxUpCommand { get { return this._pinListBoxUpCommand; } }

		/// <summary>
		/// リストボックス上押下時ハンドラ
		/// </summary>
		private bool CanExecutePinListBoxUp(object parameter)
		{
			// Always enabled; the Up handler ignores its parameter.
			return true;
		}

		/// <summary>
		/// リストボックス上押下時ハンドラ
		/// </summary>
		private void ExecutePinListBoxUp(object parameter)
		{
			(this._viewModel as FilePaneRootViewModel).UpPinListBoxExecuteAction();
		}

		/// <summary>
		/// リストボックス下押下時の処理実行を取得
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand PinListBoxDownCommand { get { return this._pinListBoxDownCommand; } }

		/// <summary>
		/// リストボックス下押下時ハンドラ
		/// </summary>
		private bool CanExecutePinListBoxDown(object parameter)
		{
			// Always enabled; the Down handler ignores its parameter.
			return true;
		}

		/// <summary>
		/// リストボックス下押下時ハンドラ
		/// </summary>
		private void ExecutePinListBoxDown(object parameter)
		{
			(this._viewModel as FilePaneRootViewModel).DownPinListBoxExecuteAction();
		}
		#endregion PIN

		/// <summary>
		/// 下ドラッグボタンクリック時の処理実行を取得
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand ExpandPaneCommand { get { return this._expandPaneCommand; } }

		/// <summary>
		/// 下ドラッグボタンクリック時ハンドラ
		/// </summary>
		private bool CanExecuteExpandPane(object parameter)
		{
			// Always enabled; the handler checks the shape of the parameter array instead.
			return true;
		}

		/// <summary>
		/// 下ドラッグボタンクリック時ハンドラ
		/// </summary>
		private void ExecuteExpandPane(object parameter)
		{
			// Unlike the as-casts elsewhere, this is a direct cast, so the binding must supply an
			// object array, typically built by a multi-value converter.
			object[] objects = (object[])parameter;
			// Exactly two elements are required; for example, a three-element array returns here
			// before either element is inspected.
			if (objects.Length != 2)
			{
				return;
			}

			// Element 0 must be the DragHilightButton; if the elements arrive in the wrong order,
			// both checks fail and nothing happens.
			DragHilightButton dragHilightButton = objects[0] as DragHilightButton;
			if (dragHilightButton == null)
			{
				return;
			}

			// Element 1 must be a plain Button; both controls are handed to
			// ExpandFilePaneExecuteAction together.
			Button button = objects[1] as Button;
			if (button == null)
			{
				return;
			}

			(this._viewModel as FilePaneRootViewModel).ExpandFilePaneExecuteAction(dragHilightButton, button);
		}

		/// <summary>
		/// 開閉ボタンクリック時の処理実行を取得
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand HideFilePaneCommand { get { return this._hideFilePaneCommand; } }

		/// <summary>
		/// 開閉ボタンクリック時ハンドラ
		/// </summary>
		private bool CanExecuteHideFilePane(object parameter)
		{
			// Always enabled; hiding takes no parameter and is not gated.
			return true;
		}

		/// <summary>
		/// 開閉ボタンクリック時ハンドラ
		/// </summary>
		private void ExecuteHideFilePane(object parameter)
		{
			(this._viewModel as FilePaneRootViewModel).HideFilePaneExecuteAction();
		}

		/// <summary>
		/// Add Zip ボタン選択時の処理実行を取得
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand AddCloudButtonCommand { get { return this._addCloudButtonCommand; } }

		/// <summary>
		/// Add Zip ボタン選択時の処理実行を判定
		/// </summary>
		private bool CanExecuteAddCloudButton(object parameter)
		{
			// Always enabled; the add action receives no parameter.
			return true;
		}

		/// <summary>
		/// Add Zip ボタン選択時の処理実行
		/// </summary>
		private void ExecuteAddCloudButton(object parameter)
		{
			(this._viewModel as FilePaneRootViewModel).AddCloudExecuteAction();
		}

		/// <summary>
		/// テキストボックの CTRL+Z 押下時の処理実行を取得します。
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand UndoCommand { get { return this._undoCommand; } }

		/// <summary>
		/// テキストボックのCTRL+Z押下時の処理実行を取得します。
		/// </summary>
		/// <param name="arg"></param>
		/// <returns></returns>
		private bool CanExecuteUndo(object arg)
		{
			// The command's enabled state follows CanExecuteUndoAction, so Ctrl+Z does nothing
			// whenever the view model reports nothing to undo at the time it is queried.
			return (this._viewModel as FilePaneRootViewModel).CanExecuteUndoAction();
		}

		/// <summary>
		/// テキストボックのCTRL+Z押下時の処理実行を取得します。
		/// </summary>
		/// <param name="obj"></param>
		private void ExecuteUndo(object obj)
		{
			(this._viewModel as FilePaneRootViewModel).UndoExecuteAction();
		}
	}
}
