/*
 * Keeps one process-wide cache of the root entries for a WPF folder tree, plus the tree collection
 * bound to them, and keeps the two in step. InitWpfDataManager must run before Instance is read,
 * and the tree collection is filled lazily from GetRootPickerFolders on first access. A full
 * refresh rebuilds the roots from the factory, appends the optional frequent, shared-to-me and
 * shared-files roots, registers their parser clusters and replaces the tree contents. A partial
 * refresh dispatches by Operation to login, logout, nickname or shared-files handlers that edit
 * both collections by hand, while rename and delete notifications find tree nodes by recursive ID
 * search.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using CloudStoragePickerPaneUI.V260.WPFUI.Model;
using CloudStoragePicker;
using CloudStoragePicker.PickerEntry;
using System.Windows;
using static CloudStoragePicker.PickerEntryParser;
using DummyWpfRootPickerEntry = CloudStoragePickerPaneUI.WPFUI.Model.DummyWpfRootPickerEntry;
using SharedFilesRootPickerEntry = CloudStoragePickerPaneUI.WPFUI.Model.SharedFilesRootPickerEntry;
using WpfLoadingFolder = CloudStoragePickerPaneUI.V250.WPFUI.Model.WpfLoadingFolder;
using WpfRootEntryFactory = CloudStoragePickerPaneUI.WPFUI.Model.WpfRootEntryFactory;
using WpfRootPickerEntries = CloudStoragePickerPaneUI.WPFUI.Model.WpfRootPickerEntries;
using WpfRootPickerEntry = CloudStoragePickerPaneUI.WPFUI.Model.WpfRootPickerEntry;
using WpfTabItems = CloudStoragePickerPaneUI.V250.WPFUI.Model.WpfTabItems;
using CloudStorageService;

namespace CloudStoragePickerPaneUI.V260.WPFUI
{
	internal class WpfDataManager
	{
		#region フィールド
		/// <summary>
		/// Set only by InitWpfDataManager and never cleared, so the first root context passed in
		/// stays for the life of the process.
		/// </summary>
		private static WpfDataManager _instance;

		/// <summary>
		/// Supplies the display locations, capability, icon images and callback used by the
		/// factories, the frequent-folder enumeration and the shared-files dialog.
		/// </summary>
		private WpfFileRootContext _rootContext;

		/// <summary>
		/// Null until GetRootPickerFolders first runs. The tree holds its own wrappers, so every
		/// handler below has to edit this cache and the tree separately.
		/// </summary>
		private WpfRootPickerEntries _rootFolders;
		/// <summary>
		/// Created on first read of TreeViewEntires.
		/// </summary>
		private WpfTreeEntries _treeviewEntires;

		private WpfTabItems _tabItmes;
		#endregion

		#region プロパティ
		/// <summary>
		/// シングルインスタンス
		/// </summary>
		public static WpfDataManager Instance
		{
			get
			{
				// Throws instead of creating the instance, because the constructor needs a root
				// context that only InitWpfDataManager can supply.
				if (_instance == null)
				{
					//意図的にシングルテンパターンを許す
					throw new Exception("WpfDataManager not inited");
				}

				return _instance;
			}
		}

		/// <summary>
		/// T Treeviewのitemsターゲット
		///
		/// テスト済みオブザーバブルコレクション比較一覧テーブル
		///
		///  							      	add(1)  Remove(1)	Move(2)  | Replace(1)			  Reset(0) Count		Item(1)
		/// ItemsSource = Listbox<string>			Ａ		Ａ			Ｘ	    |	Ａ                    Ａ     Ａ			    Ａ
		/// ItemsSource = ResovleableList<string>	Ａ		Ａ			Ｘ	    |	Ｘ					 Ｘ         Ｘ            Ａ							
		/// ItemsSource = List<string>              Ｘ		Ｘ			Ｘ	    |	Ｘ                    Ｘ     Ａ			    Ａ
		/// ItemsSource = string[]                  Ｘ		Ｘ			Ｘ	    |	Ｘ                    Ｘ     Ａ			    Ａ
		/// ItemsSource = <string>				    Ａ		Ａ			Ｘ	    |	Ａ                    Ａ     Ａ			    Ａ
		/// ItemsSource = ObservableCollection      Ａ		Ａ			Ａ		|	Ａ					 Ａ		Ａ				Ａ
		/// ItemsSource = CollectionView			Ａ		Ａ			Ａ		|	Ａ					 Ａ		Ａ				Ｘ
		///
		/// </summary>
		public WpfTreeEntries TreeViewEntires
		{
			get
			{
				
					// The field is assigned before FillWith. FillWith calls GetRootPickerFolders,
					// which on a first build calls RefreshTreeViewRoot and reads this property
					// again; at that point it finds the new object and does not create a second
					// one.
					if (_treeviewEntires == null)
					{
						_treeviewEntires = new WpfTreeEntries();
						_treeviewEntires.FillWith(this.GetRootPickerFolders(false));
					}

				return _treeviewEntires;
			}
		}
		#endregion

		#region イベント
		#endregion

		public static void InitWpfDataManager(WpfFileRootContext rootContext)
		{
			// A second call is ignored, so a different context passed later has no effect.
			if (_instance == null)
			{
				_instance = new WpfDataManager(rootContext);
			}
		}

		private WpfDataManager(WpfFileRootContext rootContext)
		{
			_rootContext = rootContext;

			//イベント購読
			FilePaneNotifier.Instance.OnRenamedHandler += FilePane_OnRenamedHandler;

			// Subscribed once, since the constructor runs only when no instance exists yet.
			FilePaneNotifier.Instance.OnDeletedHandler += TreeView_OnDeletedHandler;

		}

		#region 公開メソッド
		/// <summary>
		/// ルートフォルダ一覧を取得する
		///
		/// ここで取れるのはディスプレイ用に編集済みのオブジェクト
		/// </summary>
		/// <param name="refreshRoot">ルートエントリ情報をリフレッシュするフラグ</param>
		/// <param name="pickers">リフレッシュするピッカー</param>
		/// <param name="operation">リフレッシュの操作</param>
		/// <returns></returns>
		public WpfRootPickerEntries GetRootPickerFolders(bool refreshRoot,
			Picker[] pickers = null, Operation operation = Operation.None)
		{
			// The non-short-circuit | evaluates all three conditions. A missing cache, refreshRoot
			// or Operation.Refresh forces a full rebuild and returns early, so any pickers
			// argument is ignored in that case.
			if (_rootFolders == null | refreshRoot | operation == Operation.Refresh)
			{
				//完全なリフレッシュ
				_rootFolders = WpfRootEntryFactory.CreateRootPickerFolders(_rootContext.PickerDisplayLocations, _rootContext.PickerCapability, _rootContext.IconImages);

				// Each optional root is added to the cache and registered with WpfParser, after
				// the factory roots, in the order frequent, shared-to-me, shared files.
				if (IsShowFrequentFolder())
				{
					//頻繁に使用するフォルダー
					var folders = CreateFrequentPickerFolders();
					_rootFolders.Add(new WpfRootPickerEntry(folders));
					WpfParser.AddParser(folders);
				}

				if (IsShowShared2MeRootFolder())
				{
					var folders = CreateShared2MeRootPickerFolders();
					_rootFolders.Add(new WpfRootPickerEntry(folders));
					WpfParser.AddParser(folders);
				}

				if (PickerRegeditOperationForWPF.IsShowSharedFiles())
				{
					VirtualSharedFilesFolder folders = CreateSharedFilesPickerFolders();
					_rootFolders.Add(new SharedFilesRootPickerEntry(folders));
					WpfParser.AddParser(folders);
				}

				// Replaces the whole tree contents with the rebuilt roots.
				this.RefreshTreeViewRoot(_rootFolders);

				return _rootFolders;
			}
			
			// && binds tighter than ||, so a partial refresh happens when pickers is non-empty or
			// the operation is ShowSharedFolder. In the second case a null picker is passed, so
			// pickers may be null. Only pickers[0] is used. Anything else, such as Authenticate
			// with no pickers, returns the cache unchanged.
			if (pickers != null && pickers.Length > 0 || operation == Operation.ShowSharedFolder)
			{
				//ログイン等部分的リフレッシュ
				this.RefreshSingleRootPickerFolder(operation == Operation.ShowSharedFolder ? null: pickers[0], operation);
			}

			return _rootFolders;
		}

		/// <summary>
		/// データ要素以下を更新
		/// 主にRichFilePaneのRootエントリキャッシュ、アイコンキャシュを更新
		/// </summary>
		/// <param name="picker"></param>
		/// <param name="operation"></param>
		private void RefreshSingleRootPickerFolder(Picker picker, Operation operation)
		{
			// None and any unlisted operation do nothing. Refresh never reaches here because
			// GetRootPickerFolders handles it first.
			switch (operation)
			{
				case Operation.Authenticate:
					//ログイン処理
					LoginRefreshSingleRootPickerFolder(picker);

					break;
				case Operation.Deauthenticate:
					//ログアウト処理
					this.LogOutRefreshSingleRootPickerFolder(picker);

					break;
				case Operation.SetName:
					//ニックネーム変更
					this.EditNicknameRefreshSingleRootPickerFolder(picker);

					break;
				case Operation.ShowSharedFolder:
					//共有フォルダ
					this.DisplaySharedFoldersRefreshSingleRootPickerFolder();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// ログイン
		/// </summary>
		/// <param name="picker"></param>
		private void LoginRefreshSingleRootPickerFolder(Picker picker)
		{
			//ここでwpfTreeEntry.InnerUIObjectは_rootFoldersと同じオブジェクトを参照していないため
			//なので、whereするときはinnerUIObjectの類比ではなく参照で行う
			var treeEntries = new List<WpfTreeEntry>();

			// Placeholder roots with this picker's creator ID are collected first and removed
			// afterwards, because removing inside the foreach would modify the collection being
			// enumerated.
			foreach (var entry in this.TreeViewEntires)
			{
				if (entry.InnerUIObject is DummyWpfRootPickerEntry && (entry.InnerUIObject as DummyWpfRootPickerEntry).PickerEntry.GetPickerCreatorId() == picker.PickerCreatorId)
				{
					treeEntries.Add(entry);
				}
			}

			foreach (var entry in treeEntries)
			{
				this.TreeViewEntires.Remove(entry);
			}

			var rootEntires = new List<WpfRootPickerEntry>();
			// Same two-pass removal for the cache, matched on the cache's own objects.
			foreach (var entry in _rootFolders)
			{
				if (entry is DummyWpfRootPickerEntry && entry.PickerEntry.GetPickerCreatorId() == picker.PickerCreatorId)
				{
					rootEntires.Add(entry);
				}
			}

			foreach (var entry in rootEntires)
			{
				_rootFolders.Remove(entry);
			}


			//Rootエントリを作る
			var root = WpfRootEntryFactory.CreateCloudRootFolders(picker, _rootContext.PickerDisplayLocations, _rootContext.PickerCapability, 
				_rootContext.IconImages, Operation.Authenticate);

			// Whatever the factory returns for the logged-in picker is appended to both the cache
			// and the tree. A null or empty result adds nothing.
			if (root != null && root.Count > 0)
			{
				//キャシュを増やして
				//UIデータ源を増やして
				foreach (var pickerEntry in root)
				{
					_rootFolders.Add(pickerEntry);
				}
				this.TreeViewEntires.AddWith(root);
			}

#region #40614 ログインしてるアカウントが増えたら、ニックネームを再計算
			// Refreshes display info for every cloud root with the same creator ID, not only the
			// new ones.
			LogInRefreshNickName(_rootFolders, picker);
#endregion

			//「私と共有」は、まだ1つのrootで複数のアカウントにサポート中
			if (IsShowShared2MeRootFolder())
			{
				//既に作成済み
				var shared2MeRoot =
				_rootFolders.SingleOrDefault(x => string.Equals(x.ID, VirtualShared2MeRootFolder.FolderId));
				// If the shared-to-me root already exists, it is refreshed only when this picker's
				// creator ID is in the supported list. If it does not exist, it is created now,
				// because IsShowShared2MeRootFolder can turn true with this login.
				if (shared2MeRoot != null)
				{
					var shared2MeVirtualRootFolder = shared2MeRoot.PickerEntry as VirtualShared2MeRootFolder;

					if (Array.Exists(VirtualShared2MeRootFolder.SharedToMeSupportedPickers, id => (int)id == picker.PickerCreatorId))
					{
						//オーブンサーバー中のクラウドシェアを初期化する必要がある
						shared2MeVirtualRootFolder.RefreshCloudServicePicker();

						//アイコンを更新
						shared2MeVirtualRootFolder.RefreshCloudServiceIcon();

						//「私と共有」一覧を初期化
						shared2MeVirtualRootFolder.RefreshCloudServiceShared2MeFolder();
					}
				}
				else
				{
					//Rootエントリを作る
					var shared2Me = CreateShared2MeRootPickerFolders();
					var root2 = new WpfRootPickerEntry(shared2Me);

					_rootFolders.Add(root2);
					this.TreeViewEntires.Add(new WpfTreeEntry(root2));

					//私と共有フォルダー
					WpfParser.AddParser(shared2Me as IParserRootFolderCluster);
				}
			}
		}

		/// <summary>
		/// ログアウト
		/// </summary>
		private void LogOutRefreshSingleRootPickerFolder(Picker picker)
		{
			// Removes the first tree entry whose ID is ShortDesc, a bar, then PickerAuthId. For
			// example, "X" and "7" give "X|7". The break right after Remove stops enumeration of
			// the changed collection, so at most one entry goes.
			foreach (var entry in this.TreeViewEntires)
			{
				
				if (entry.InnerUIObject.ID == picker.ShortDesc + "|" + picker.PickerAuthId)
				{
					this.TreeViewEntires.Remove(entry);
					break;
				}
			}

			foreach (var entry in _rootFolders)
			{
				
				// The same single match-and-break removal is applied to the cache.
				if (entry.ID == picker.ShortDesc + "|" + picker.PickerAuthId)
				{
					_rootFolders.Remove(entry);
					break;
				}
			}

			//Rootエントリを作る
            var root = WpfRootEntryFactory.CreateCloudRootFolders(picker, _rootContext.PickerDisplayLocations, _rootContext.PickerCapability, _rootContext.IconImages, Operation.Deauthenticate);


			// Entries the factory returns for the logged-out state are appended to both the cache
			// and the tree.
			if (root != null && root.Count > 0)
			{
				//UIデータ源を増やして
				foreach (var entry in root)
				{
					_rootFolders.Add(entry);
				}

				this.TreeViewEntires.AddWith(root);
			}

			#region #40614 ログインしてるアカウントが増えたら、ニックネームを再計算
			LogInRefreshNickName(_rootFolders, picker);
			#endregion

			//「私と共有」は、まだ1つのrootで複数のアカウントにサポート中
			var shared2MeRoot =
				_rootFolders.SingleOrDefault(x => string.Equals(x.ID, VirtualShared2MeRootFolder.FolderId));
			// After a supported picker is refreshed, the root is dropped from the cache and the
			// tree when IsShowShared2MeRootFolder turns false. That happens when the registry
			// setting is off or no supported picker remains.
			if (shared2MeRoot != null)
			{
				var shared2MeVirtualRootFolder = shared2MeRoot.PickerEntry as VirtualShared2MeRootFolder;
				if (Array.Exists(VirtualShared2MeRootFolder.SharedToMeSupportedPickers, id => (int)id == picker.PickerCreatorId))
				{
					//オーブンサーバー中のクラウドシェアを初期化する必要がある
					shared2MeVirtualRootFolder.RefreshCloudServicePicker();

					//「私と共有」一覧を初期化
					shared2MeVirtualRootFolder.RefreshCloudServiceShared2MeFolder();
				}
				if (!IsShowShared2MeRootFolder())
				{
					_rootFolders.Remove(shared2MeRoot);

					var item = this.TreeViewEntires.SingleOrDefault(x => string.Equals(x.InnerUIObject.ID, VirtualShared2MeRootFolder.FolderId));
					if (item != null)
					{
						this.TreeViewEntires.Remove(item);
					}
				}
			}
		}

		/// <summary>
		/// ニックネームが変更された
		/// </summary>
		private void EditNicknameRefreshSingleRootPickerFolder(Picker picker)
		{
			// Only the cached root's Name changes; the tree is not touched here.
			foreach (var entry in _rootFolders)
			{
				if (entry.ID == picker.ShortDesc + "|" + picker.PickerAuthId)
				{
					entry.Name = picker.AuthNickName;
					break;
				}
			}
		}

		private void DisplaySharedFoldersRefreshSingleRootPickerFolder()
		{
			// The shared-files root is removed from the tree, from the cache and from the parser,
			// and is then recreated only if the setting still asks for it. The recreated root is
			// added to the cache and to the tree.
			foreach (var entry in this.TreeViewEntires)
			{
				if (entry.InnerUIObject is SharedFilesRootPickerEntry)
				{
					this.TreeViewEntires.Remove(entry);
					break;
				}
			}

			WpfRootPickerEntry targetRoot = null;
			foreach (var entry in _rootFolders)
			{
				if (entry is SharedFilesRootPickerEntry)
				{
					targetRoot = entry;
					break;
				}
			}

			// Remove is called even when no shared-files root was found, but the parser cluster is
			// removed only for a root that existed.
			_rootFolders.Remove(targetRoot);

			if (targetRoot != null)
			{
				WpfParser.RemoveParser((targetRoot as SharedFilesRootPickerEntry).GetParserRootFolderCluster());
			}

			//再作成
			if (PickerRegeditOperationForWPF.IsShowSharedFiles())
			{
				var sharedFiles = CreateSharedFilesPickerFolders();
				var sharedFilesRoot = new SharedFilesRootPickerEntry(sharedFiles);
				_rootFolders.Add(sharedFilesRoot);
				this.TreeViewEntires.Add(new WpfTreeEntry(sharedFilesRoot));
				WpfParser.AddParser(sharedFiles);
			}
		}

		private void LogInRefreshNickName(WpfRootPickerEntries rootFolders, Picker picker)
		{
			//ログインIDが増えたので、ニックネームを再計算する必要がある
			foreach (var wpfRootPickerEntry in _rootFolders)
			{
				// Iterates the cache field. Entries with a matching creator ID that are not
				// CloudRootPickerFolder are skipped.
				if (wpfRootPickerEntry.PickerEntry.GetPickerCreatorId() == picker.PickerCreatorId)
				{
					var pickerEntry = wpfRootPickerEntry.PickerEntry as CloudRootPickerFolder;

					if (pickerEntry != null)
					{
						pickerEntry.RefreshDisplayInfo();

						wpfRootPickerEntry.UpdateCloudState(false);
					}
				}
			}
		}

		/// <summary>
		/// QuotaだけをRefreshする
		/// 
		/// TreeViewPane等のマウス呼び出し情報更新に使われるために用意
		/// </summary>
		public void RefreshQuota()
		{
			// Expects the cache to be built already, because the loop reads _rootFolders directly.
			// Only entries that report HasQuota are refreshed.
			foreach(var wpfRootPickerEntry in _rootFolders)
			{
				if (wpfRootPickerEntry.HasQuota)
				{
					wpfRootPickerEntry.RefreshQuota();
				}
			}
		}
		#endregion

		#region #41468 頻繁に使用するフォルダー
		private VirtualFrequentPickerFolder CreateFrequentPickerFolders()
		{
			Picker localPicker = PickerManager.Instance.GetLocalPicker(PickerType.Remote);

			const uint OrderInPickerTypeGroup = 1;

			// The frequent-folder lookup is passed as a delegate, so folder contents are fetched
			// when the folder asks for them, not here. The order value is passed as the string
			// "1".
			VirtualFrequentPickerFolder rootFolder =
							new VirtualFrequentPickerFolder(
								CloudStoragePicker.Properties.Resources.ROOT_NODE_FREQUENTFOLDERS,
								localPicker,
								CloudStoragePicker.Properties.Resources.FrequentFoldersIco,
								OrderInPickerTypeGroup.ToString(),
								_rootContext.IconImages,
								GetFrequentFolderFromQuavoTor);

			return rootFolder;
		}

		public WpfRootPickerEntry GetFrequentFoldersEntry()
		{
			// First throws InvalidOperationException when no frequent root is present, for example
			// when its setting is off. GetShared2MeRootEntry below uses FirstOrDefault and returns
			// null instead.
			return GetRootPickerFolders(false).First(folder => folder.PickerEntry is VirtualFrequentPickerFolder);
		}

		private System.Collections.Generic.List<FrequentFolder> GetFrequentFolderFromQuavoTor()
		{
			// Dispatcher.Invoke runs the enumeration synchronously on the application's UI thread
			// and blocks the caller until it finishes, so the delegate can be called from any
			// thread.
			return System.Windows.Application.Current.Dispatcher.Invoke(new Func<List<FrequentFolder>>(this.GetFrequentFolderFromQuavoTorInDispatcher));
		}

		private System.Collections.Generic.List<FrequentFolder> GetFrequentFolderFromQuavoTorInDispatcher()
		{
			System.Collections.Generic.List<FrequentFolder> frequentFolders = new System.Collections.Generic.List<FrequentFolder>();
			// Asks the callback for index 0, 1, 2 and so on, and stops at the first false. If
			// three folders exist, indexes 0 to 2 succeed, 3 fails, and the list holds three
			// items.
			for (int i = 0; ; i++)
			{
				FrequentFolder frequentFolder;
				if (!_rootContext.Callback.OnFilePaneGetFrequentFolder(i, out frequentFolder))
				{
					break;
				}
				frequentFolders.Add(frequentFolder);
			}
			return frequentFolders;
		}
		#endregion

		#region #41468 頻繁に使用するフォルダー
		private bool IsShowFrequentFolder()
		{
			return PickerRegeditOperationForWPF.IsShowFrequentFolder();

		}
		#endregion

		#region #40749 「私と共有」のルートフォルダーを追加
		private VirtualShared2MeRootFolder CreateShared2MeRootPickerFolders()
		{
			Picker localPicker = PickerManager.Instance.GetLocalPicker(PickerType.Remote);

			const uint OrderInPickerTypeGroup = 1;

			VirtualShared2MeRootFolder rootFolder =
							new VirtualShared2MeRootFolder(
								CloudStoragePicker.Properties.Resources.CLOUDFOLDER_SHARED,
								localPicker,
								CloudStoragePicker.Properties.Resources.SharedFolderIcon,
								OrderInPickerTypeGroup.ToString(),
								_rootContext.IconImages);

			return rootFolder;
		}

		public WpfRootPickerEntry GetShared2MeRootEntry()
		{
			return GetRootPickerFolders(false).FirstOrDefault(folder => folder.PickerEntry is VirtualShared2MeRootFolder);
		}

		private bool IsShowShared2MeRootFolder()
		{
			//レジ値が設定されているのを確かめる
			if (PickerRegeditOperationForPicker.IsShowCloudShared2MeFolder())
			{
				//「私と共有」は、まだ1つのrootで複数のアカウントにサポート中
				foreach (PickerId supported in VirtualShared2MeRootFolder.SharedToMeSupportedPickers)
				{
					// The registry check comes first. After that, any supported picker ID with at
					// least one picker is enough to return true.
					if (PickerManager.Instance.GetPickers((int)supported).Length > 0)
					{
						return true;
					}
				}
			}

			return false;
		}

		private VirtualSharedFilesFolder CreateSharedFilesPickerFolders()
		{
			Picker localPicker = PickerManager.Instance.GetLocalPicker(PickerType.Remote);

			// The order value here is the string "z", not a number.
			const string OrderInPickerTypeGroup = "z";

			// ShowSharedFilesDlg is passed in as the delegate the folder calls when it needs the
			// dialog.
			VirtualSharedFilesFolder rootFolder =
							new VirtualSharedFilesFolder(
								CloudStoragePickerPaneUI.Properties.Resources.ROOT_NODE_SHAREDFILES,
								localPicker,
								CloudStoragePickerPaneUI.Properties.Resources.SharedFiles,
								OrderInPickerTypeGroup,
								_rootContext.IconImages,
								ShowSharedFilesDlg);

			return rootFolder;
		}

		public WpfRootPickerEntry GetSharedFilesEntry()
		{
			return GetRootPickerFolders(false).First(folder => folder.PickerEntry is VirtualSharedFilesFolder);
		}

		#region 共有フォルダーOPEN
		/// <summary>
		/// WpfのGUIで呼出し可能な型
		/// </summary>
		/// <param name="sharedFilesFolder"></param>
		/// <returns></returns>
		private bool ShowSharedFilesDlg(VirtualSharedFilesFolder sharedFilesFolder)
		{
			// The dialog is shown only when the folder has no zenlaro account. Cancelling it
			// returns false.
			if (!sharedFilesFolder.HasZenlaRoAccount)
			{
				//まずはWpfのGUIで呼び出し試し
				var ret = _rootContext.Callback.ShowSharedFilesDialog();
				// Returns true when the account is already present or the dialog returns true.
				if (!ret)
				{
					//なし
					return false;
				}
			}

			return true;
		}
		#endregion
		#endregion

		/// <summary>
		/// Entry情報によってデータを更新を更新する
		/// </summary>
		/// <param name="entry"></param>
		public void UpdateEntry(WpfCloudEntry entry)
		{
			//とりあえず、同一IDのTreeViewEntry<WpfCloudEntry>のCloudStateを合わせて更新する

			WpfTreeEntry target = this.FindEntry(entry);
			// Entries not found in the tree are ignored. A found node is re-initialised from the
			// given entry.
			if (target != null)
			{
				target.Init(entry);
			}
		}

		/// <summary>
		/// ルートエントリをTreeViewのソースに設定する
		/// </summary>
		/// <param name="root"></param>
		public void RefreshTreeViewRoot(WpfRootPickerEntries root)
		{
			// replaceAll is true, so the previous roots are dropped, not merged.
			this.TreeViewEntires.ReplaceWith(root, replaceAll: true);
		}

		/// <summary>
		/// Entry情報がTreeViewの既存ツリーの中にあるかどうか
		/// </summary>
		/// <param name="entry"></param>
		public bool CheckIfInTreeData(WpfCloudEntry entry)
		{
			WpfTreeEntry result = this.FindEntry(entry);
			return result != null;
		}

		/// <summary>
		/// PickerFileオブジェクトに関連するTreeエントリを検索し、pathが指定されていればその経路を格納する
		/// </summary>
		/// <param name="entry"></param>
		private WpfTreeEntry FindEntry(UIObject entry, IList<WpfTreeEntry> path)
		{
			foreach (WpfTreeEntry wpfTreeEntry in this.TreeViewEntires)
			{
				WpfTreeEntry result = FindEntry(wpfTreeEntry, entry, path);
				if (result != null)
				{
					return result;
				}
			}

			return null;
		}

		private WpfTreeEntry FindEntry(WpfTreeEntry node, UIObject entry, IList<WpfTreeEntry> path)
		{
			// A node matches when its ID equals the target's and one of these holds: either object
			// is not a WpfCloudEntry, the target's picker is Local, or the full paths are equal
			// ignoring case. For example, "/A/b" and "/a/B" match, while "/A/b" and "/C/b" do not,
			// and the search goes on into children.
			if (node.InnerUIObject.ID == entry.ID)
			{
				var treeItemWpfFile = node.InnerUIObject as WpfCloudEntry;
				var targetWpfFile = entry as WpfCloudEntry;
				if (treeItemWpfFile == null
					|| targetWpfFile == null
					|| targetWpfFile.Picker.Type == PickerType.Local
					|| string.Equals(treeItemWpfFile.FullPath, targetWpfFile.FullPath, StringComparison.OrdinalIgnoreCase))
				{
					if (path != null)
					{
						path.Add(node);
					}
					return node;
				}
			}

			WpfTreeEntry childResult = null;
			// Loading placeholder nodes are not searched into.
			if (node.InnerUIObject is WpfLoadingFolder)
			{
				return childResult;
			}

			// Depth-first search, where the first match in child order wins. The matched node is
			// added to path first and each ancestor as the recursion unwinds, so path[0] is the
			// match and the last item is its root.
			foreach (WpfTreeEntry child in node.Entries)
			{
				childResult = FindEntry(child, entry, path);

				if (childResult != null)
				{
					if (path != null)
					{
						path.Add(node);
					}

					return childResult;
				}
			}

			return childResult;
		}

		/// <summary>
		/// PickerFileオブジェクトに関連する一連実体Pathを返す
		/// </summary>
		/// <param name="entry"></param>
		/// <returns></returns>
		public IList<WpfTreeEntry> FindPath(UIObject entry)
		{
			// Stays empty when no node matches.
			var path = new List<WpfTreeEntry>();
			// Any UIObject is searched, not only cloud entries.
			FindEntry(entry, path);
			return path;
		}

		/// <summary>
		/// PickerFileオブジェクトに関連するTreeエントリを返す
		/// </summary>
		/// <param name="entry"></param>
		/// <returns></returns>
		public WpfTreeEntry FindEntry(UIObject entry)
		{
			return FindEntry(entry, null);
		}

		/// <summary>
		/// ファイル/フォルダ名称が変更されている場合、ツリーフォルダの下位にあるフォルダ名を更新
		/// </summary>
		/// <param name="wpfRenamedEventArgs"></param>
		private void FilePane_OnRenamedHandler(WpfRenamedEventArgs wpfRenamedEventArgs)
		{
			var parentEntry = wpfRenamedEventArgs.ParentEntry;
			var oldEntryId = wpfRenamedEventArgs.OldEntryId;
			var newEntry = wpfRenamedEventArgs.NewEntry;

			// Nothing happens when the parent folder is not shown in the tree.
			var treeEntry = WpfDataManager.Instance.FindEntry(parentEntry);
			if (treeEntry == null)
			{
				return;
			}

			//変更前のエントリがツリーにあるのは見つかる
			var foundTreeEntries = treeEntry.Entries.Where(entry => entry.InnerUIObject.ID == oldEntryId).ToList();

			//変更前のファイルのリフレッシュ
			if (foundTreeEntries != null && foundTreeEntries.Count == 1)
			{
				WpfDataManager.Instance.UpdateEntry(parentEntry);
			}


			//名称変更後の情報のリフレッシュ
			var newTreeItem =  WpfDataManager.Instance.FindEntry(newEntry);


			var eventArgs1 = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, newTreeItem);
		   treeEntry.Entries.TriggerOnCollectionChanged(eventArgs1);


		   //CollectionAdd(Good)
		   var eventArgs2 = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newTreeItem);
			treeEntry.Entries.TriggerOnCollectionChanged(eventArgs2);
		}

		/// <summary>
		/// ファイル/フォルダが削除された場合、削除されたエントリをツリーフォルダから取り除く
		/// </summary>
		/// <param name="wpfDeletedEventArgs"></param>
		private void TreeView_OnDeletedHandler(WpfDeletedEventArgs wpfDeletedEventArgs)
		{
			var parentEntry = wpfDeletedEventArgs.ParentEntry;
			// Copied into a list because matched entries are removed from it during the scan
			// below.
			var deletedEntries = wpfDeletedEventArgs.DeletedEntries.ToList();

			var i = 0;
			// Sized for the worst case where every deleted entry matches a child. i counts the
			// actual matches.
			UIObject[] targetItem = new UIObject[deletedEntries.Count];
			WpfCloudEntry[] deletedEntry = new WpfCloudEntry[deletedEntries.Count];

			//削除されたエントリをフォルダツリーのエントリに合わせる
			var treeItems = parentEntry.Entries.ToList();
			// Each child is paired with the first deleted entry that has the same ID, and that
			// entry is then dropped, so it pairs at most once. Children A, B, C with deleted B, D
			// give i = 1 and the pair (B, B); D matches nothing.
			foreach (var item in treeItems)
			{
				foreach (var entry in deletedEntries)
				{
					if (item.ID == entry.ID)
					{
						deletedEntry[i] = entry;
						targetItem[i++] = item;
						deletedEntries.Remove(entry);
						break;
					}
				}
			}

			//フォルダを親として、子要素をツリーから削除する
			for (var j = 0; j < i; j++)
			{
				// When the deleted entry's own parent ID differs from parentEntry, its real parent
				// is wrapped, looked up in the tree and, if found, has the entry removed from its
				// Entries.
				if (deletedEntry[j].Entry.Parent.Id != parentEntry.ID)
				{//＠移動

					var deletedParent = new WpfCloudFolder(deletedEntry[j].Entry.Parent);
					var treeEntry = FindEntry(deletedParent);
					if(treeEntry != null)
					{
						(treeEntry.InnerUIObject as WpfCloudFolder).Entries.Remove(deletedEntry[j]);
					}
				}

				treeItems.Remove(targetItem[j]);
			}
			
			// The children are replaced with a new UIObjects built from the remaining list instead
			// of being edited in place. The UpdateEntry call then refreshes the tree node.
			parentEntry.Entries = new UIObjects(treeItems);

			//ツリーエントリを更新して、強制的にイベント発行
			WpfDataManager.Instance.UpdateEntry(parentEntry);
		}

		#region #39954 WPF化：画面部品（TabControl）
		/// <summary>
		/// TabItemsのキャッシュ
		/// </summary>
		public WpfTabItems TabItems
		{
			get
			{
				
					// Created on first read and independent of the root cache and the tree
					// entries.
					if (_tabItmes == null)
					{
						_tabItmes = new WpfTabItems();
					}

				return _tabItmes;
			}
		}
		#endregion
	}
}
