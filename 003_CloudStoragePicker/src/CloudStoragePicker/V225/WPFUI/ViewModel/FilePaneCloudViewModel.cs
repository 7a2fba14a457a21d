using WpfNavigateEntry = CloudStoragePicker.WpfNavigateEntry<CloudStoragePicker.V225.WPFUI.Model.WpfCloudFolder>;
using WpfNavigateEntries = CloudStoragePicker.WpfNavigateEntries<CloudStoragePicker.V225.WPFUI.Model.WpfCloudFolder>;
using FilePaneEditManager = CloudStoragePicker.V240.WPFUI.FilePaneEditManager;
using SortPropertyName = CloudStoragePicker.V230.WPFUI.SortPropertyName;
using ViewPropertyName = CloudStoragePicker.V230.WPFUI.ViewPropertyName;
using TableViewColumnsPropertyName = CloudStoragePicker.V230.WPFUI.TableViewColumnsPropertyName;

  namespace CloudStoragePicker.V225.WPFUI.ViewModel
  {
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.IO.Compression;
    using System.ServiceProcess;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    using CloudStoragePicker.PickerEntry;
    using CloudStoragePicker.V225.WPFUI.Commands;
    using CloudStoragePicker.V225.WPFUI.Controls;
    using CloudStoragePicker.V225.WPFUI.Controls.FilePaneCloudControls;
    using CloudStoragePicker.V225.WPFUI.Model;
    using CloudStoragePicker.V225.WPFUI.ViewModel;
    using Microsoft.Win32;
    using Forms = System.Windows.Forms;
    using WinMessageBox = System.Windows.MessageBox;


    /// <summary>
    /// A ViewModel for an expanded file pane in (Cloud) Picker
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers =true)]
    public partial class FilePaneCloudViewModel : FilePaneViewModelBase
    {
      #region Properties
      //
      public FilePaneEditManager          EditManager { get; private set; }
      //
      public CloudListViewControl         FilesSortListBox { get; set; }
      /// <summary>
      /// The control references here and above are plain auto-properties assigned from outside
      /// after construction and raise no change notification; FilesSortListBox is called directly
      /// by the view, column, sort and new-folder actions, so it must be set before any of them
      /// run.
      /// </summary>
      public ListBox                      NavigateListBox { get; set; }
      public CloudTreeViewControl         FilesTreeView { get; set; }
      public TreeViewItem                 FilesTreeViewItem { get; set; }
      //
      /// <summary>
      /// back/forward navigation - history entries
      /// </summary>
      public WpfNavigateEntries           HistoryEntries
      {
        // Returns the stored list as is; it is a separate list object from NavigateEntries, and
        // both are created empty by the constructor.
        get
        {
            return _historyEntries;
        }
        set
        {
            // Unlike NavigateEntries, this setter calls no Notify, so replacing the history list
            // does not refresh bindings; the reference check only skips assigning the same object
            // again.
            if (_historyEntries != value)
            {
                _historyEntries = value;
            }
        }
      }
      #endregion Properties

      #region Command Properties

      [System.Reflection.Obfuscation(Exclude = true)]
      public FilePaneCloudViewCommandModel ViewModelCommands 
      { 
        get 
        {
           // Created on first access and then cached, so every binding and caller shares one
           // FilePaneCloudViewCommandModel tied to this view model.
           if (_viewModelCommands == null)
              _viewModelCommands = new FilePaneCloudViewCommandModel(this);
           return _viewModelCommands;
        }
      }
      #endregion Command Providers

      #region Notifiable Properties
      /// <summary>
      /// does the item have a selected item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool HasItemSelected
      {
        get
        {
            return _hasItemSelected;
        }
        set
        {
            // Each notifiable setter in this class uses the same pattern: store and call Notify
            // with the property's own name only when the new value differs, so assigning an equal
            // value again is a no-op for bindings.
            if (_hasItemSelected != value)
            {
                _hasItemSelected = value;
                Notify("HasItemSelected");
            }
        }
      }
      /// <summary>
      /// Is selected item a single item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsSingleSelected
      {
        get
        {
            return _isSingleSelected;
        }
        set
        {
            if (_isSingleSelected != value)
            {
                _isSingleSelected = value;
                Notify("IsSingleSelected");
            }
        }
      }

      /// <summary>
      /// Is selected item a .zip file
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsSingleZipSelected
      {
        get
        {
          return _isSingleZipSelected;
        }
        set
        {
          // This setter does not touch IsSingleSelected or HasItemSelected; code that updates the
          // selection sets each flag on its own.
          if (_isSingleZipSelected != value)
          {
              _isSingleZipSelected = value;
              Notify("IsSingleZipSelected");
          }
        }
      }

      /// <summary>
      /// folder is currently selected
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool FolderSelected
      {
        get
        {
            return _isFolderSelected;
        }
        set
        {
            if (_isFolderSelected != value)
            {
                _isFolderSelected = value;
                Notify("FolderSelected");
            }
        }
      }
      /// <summary>
      /// Number of selected files 
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public int SelectedItemsCount
      {
        get
        {
            return _selectedItemsCount;
        }
        set
        {
            // Compared by value, so a selection change that keeps the same number of items, for
            // example swapping one selected file for another, raises no notification for this
            // property.
            if (_selectedItemsCount != value)
            {
                _selectedItemsCount = value;
                Notify("SelectedItemsCount");
            }
        }
      }
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsNarrow
      {
        get
        {
            return _isNarrow;
        }
        set
        {
            // A plain layout flag with the same store-and-notify setter; nothing in this class
            // reads it.
            if (_isNarrow != value)
            {
                _isNarrow = value;
                Notify("IsNarrow");
            }
        }
      }
      /// <summary>
      /// Whether the "Add To Zip" button is enabled or not
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool EnableAddToZipButton
      {
        get
        {
            return _enableAddToZipButton;
        }
        set
        {
            // Button enablement is held separately from the IsShowAddToZipMenuItem context-menu
            // flag; setting one does not change the other.
            if (_enableAddToZipButton != value)
            {
                _enableAddToZipButton = value;
                Notify("EnableAddToZipButton");
            }
        }
      }
      /// <summary>
      /// Whether the "Manage Files" button is enabled or not
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool EnableManageFilesButton
      {
        get
        {
            return _enableManageFilesButton;
        }
        set
        {
            if (_enableManageFilesButton != value)
            {
                _enableManageFilesButton = value;
                Notify("EnableManageFilesButton");
            }
        }
      }

      /// <summary>
      /// back/forward navigation - current navigate entries
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public WpfNavigateEntries NavigateEntries
      {
        get
        {
            return _navigateEntries;
        }
        private set
        {
            // The setter is private, so only this class can replace the list; the constructor
            // assigns it once on a new instance.
            if (_navigateEntries != value)
            {
                _navigateEntries = value;
                Notify("NavigateEntries");
            }
        }
      }
      /// <summary>
      /// back/forward navigation - history index
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public int HistoryIndex
      {
        get
        {
            return _historyIndex;
        }
        set
        {
            // Starts at -1 from the constructor; setting the index it already holds raises no
            // notification.
            if (_historyIndex != value)
            {
                _historyIndex = value;
                Notify("HistoryIndex");
            }
        }
      }
      /// <summary>
      /// current folder
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public WpfCloudFolder CurrentFolder
      {
        get
        {
            return _currentFolder;
        }
        set
        {
            // Reference comparison: assigning the same folder object does nothing, so neither the
            // watcher nor the tab is refreshed, while a different object with the same path still
            // goes through every step below.
            if (_currentFolder != value)
            {
                _currentFolder = value;
                // Notify runs before the watcher and tab updates, so bound controls already see
                // the new folder when those later steps execute.
                Notify("CurrentFolder");
                // Points the shared SystemWatcherManager at the new folder's SystemPath; its
                // Changed event was hooked to FileSystemWatcher_EventHandle in the constructor,
                // and in this class Enable is called with a path only from here.
                this._fileSystemWatcher.Enable(true, _currentFolder.SystemPath);

                // Asks the owning FilePaneViewModel for the tab that hosts this pane; when it
                // returns null the tab update is skipped.
                WpfTabItem doc = (_filePaneViewModel).GetRelatedTabItem(this);

                if(doc != null)
                    doc.UpdateTabItem(CurrentFolder);

                
            }
        }
      }

      
      /// <summary>
      /// TreeView visibility
      /// </summary>
      private Boolean _treeViewVisible = true;
      /// <summary>
      /// The field initializer makes this true first; the constructor then sets it to false for
      /// PickerType.Open pickers before any other setup.
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public Boolean TreeViewVisible
      {
        get
        {
            return _treeViewVisible;
        }
        set
        {
            if (_treeViewVisible != value)
            {
                _treeViewVisible = value;
                Notify("TreeViewVisible");
            }
        }
      }
      //
      /// <summary>
      /// TreeView entries
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public WpfTreeEntries TreeViewEntries
      {
        get
        {
            return _treeViewEntries;
        }
        set
        {
            if (_treeViewEntries != value)
            {
                // The constructor writes the backing field directly from
                // WpfDataManager.Instance.TreeViewEntires, which raises no notification; later
                // assignments through this setter do notify.
                _treeViewEntries = value;
                Notify("TreeViewEntries");
            }
        }
      }

      /// <summary>
      /// Breadcrumb Tool Tip
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public string BreadcrumbBarToolTip
      {
        get
        {
            return _breadcrumbBarToolTip;
        }
        set
        {
            // Starts as String.Empty from the constructor rather than null; string comparison here
            // is by value, so setting equal text raises nothing.
            if (_breadcrumbBarToolTip != value)
            {
                _breadcrumbBarToolTip = value;
                Notify("BreadcrumbBarToolTip");
            }
        }
      }

      /// <summary>
      /// Back Button Tool Tip
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public string BackButtonToolTip
      {
        get
        {
            return _backButtonToolTip;
        }
        set
        {
            // Also initialised to String.Empty in the constructor, with the same value-based
            // change check.
            if (_backButtonToolTip != value)
            {
                _backButtonToolTip = value;
                Notify("BackButtonToolTip");
            }
        }
      }

      /// <summary>
      /// whether to show Open context menu item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowOpenMenuItem
      {
        get
        {
            return _isShowOpenMenuItem;
        }
        set
        {
            // The context-menu flags from here on only record whether an item is shown; they
            // perform no action and share the store-and-notify setter.
            if (_isShowOpenMenuItem != value)
            {
                _isShowOpenMenuItem = value;
                Notify("IsShowOpenMenuItem");
            }
        }
      }
      /// <summary>
      /// whether to show OpenAsZipFile context menu item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowOpenAsZipFileMenuItem
      {
        get
        {
            return _isShowOpenAsZipFileMenuItem;
        }
        set
        {
            if (_isShowOpenAsZipFileMenuItem != value)
            {
                _isShowOpenAsZipFileMenuItem = value;
                Notify("IsShowOpenAsZipFileMenuItem");
            }
        }
      }
      /// <summary>
      /// whether to show AddToZip context menu item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowAddToZipMenuItem
      {
        get
        {
            return _isShowAddToZipMenuItem;
        }
        set
        {
            if (_isShowAddToZipMenuItem != value)
            {
                _isShowAddToZipMenuItem = value;
                Notify("IsShowAddToZipMenuItem");
            }
        }
      }
      /// <summary>
      /// whether to show "Replace Zip/Zips With File/Files Content" context menu item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowReplaceZipsWithFileContentMenuItem
      {
        get
        {
            return _isShowReplaceZipsWithFileContentMenuItem;
        }
        set
        {
            if (_isShowReplaceZipsWithFileContentMenuItem != value)
            {
                _isShowReplaceZipsWithFileContentMenuItem = value;
                Notify("IsShowReplaceZipsWithFileContentMenuItem");
            }
        }
      }

      /// <summary>
      /// whether to show "Replace Files With Zipped Files" context menu item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowReplaceFilesWithZippedFilesMenuItem
      {
        get
        {
            return _isShowReplaceFilesWithZippedFilesMenuItem;
        }
        set
        {
            if (_isShowReplaceFilesWithZippedFilesMenuItem != value)
            {
                _isShowReplaceFilesWithZippedFilesMenuItem = value;
                Notify("IsShowReplaceFilesWithZippedFilesMenuItem");
            }
        }
      }

      /// <summary>
      /// whether to show AddTargetToZip context menu item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowAddTargetToZipMenuItem
      {
        get
        {
            return _isShowAddTargetToZipMenuItem;
        }
        set
        {
            if (_isShowAddTargetToZipMenuItem != value)
            {
                _isShowAddTargetToZipMenuItem = value;
                Notify("IsShowAddTargetToZipMenuItem");
            }
        }
      }
      /// <summary>
      /// whether to show PinToRoot context menu item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowPinToRootMenuItem
      {
        get
        {
            return _isShowPinToRootMenuItem;
        }
        set
        {
            if (_isShowPinToRootMenuItem != value)
            {
                _isShowPinToRootMenuItem = value;
                Notify("IsShowPinToRootMenuItem");
            }
        }
      }
      /// <summary>
      /// whether to show Edit context menu item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowEditMenuItem
      {
        get
        {
            return _isShowEditMenuItem;
        }
        set
        {
            if (_isShowEditMenuItem != value)
            {
                _isShowEditMenuItem = value;
                Notify("IsShowEditMenuItem");
            }
        }
      }
      /// <summary>
      /// whether to show Print context menu item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowPrintMenuItem
      {
        get
        {
            return _isShowPrintMenuItem;
        }
        set
        {
            if (_isShowPrintMenuItem != value)
            {
                _isShowPrintMenuItem = value;
                Notify("IsShowPrintMenuItem");
            }
        }
      }
      /// <summary>
      /// whether to show StopSharing context menu item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IShowStopSharingMenuItem
      {
        get
        {
            // Read-only and computed on every get from the type of the current folder's Entry,
            // with no backing field and no Notify of its own; CurrentFolder must be set before it
            // is read.
            return (_currentFolder.Entry is VirtualSharedFilesFolder);
        }
      }

      /// <summary>
      /// whether to show OpenWith context menu item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowOpenWithMenuItem
      {
        get
        {
            return _isShowOpenWithMenuItem;
        }
        set
        {
            if (_isShowOpenWithMenuItem != value)
            {
                _isShowOpenWithMenuItem = value;
                Notify("IsShowOpenWithMenuItem");
            }
        }
      }
      /// <summary>
      /// whether to show ZipAndShare context menu item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowZipAndShareMenuItem
      {
        get
        {
            return _isShowZipAndShareMenuItem;
        }
        set
        {
            if (_isShowZipAndShareMenuItem != value)
            {
                _isShowZipAndShareMenuItem = value;
                Notify("IsShowZipAndShareMenuItem");
            }
        }
      }
      /// <summary>
      /// whether to show ShareCloudLink context menu item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowShareCloudLinkMenuItem
      {
        get
        {
            return _isShowShareCloudLinkMenuItem;
        }
        set
        {
            if (_isShowShareCloudLinkMenuItem != value)
            {
                _isShowShareCloudLinkMenuItem = value;
                Notify("IsShowShareCloudLinkMenuItem");
            }
        }
      }
      /// <summary>
      /// whether to show ShareCloudLinkToEmail context menu item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowShareCloudLinkToEmailMenuItem
      {
        get
        {
            return _isShowShareCloudLinkToEmailMenuItem;
        }
        set
        {
            if (_isShowShareCloudLinkToEmailMenuItem != value)
            {
                _isShowShareCloudLinkToEmailMenuItem = value;
                Notify("IsShowShareCloudLinkToEmailMenuItem");
            }
        }
      }
      /// <summary>
      /// whether to show ShareCloudLinkToIM context menu item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowShareCloudLinkToIMMenuItem
      {
        get
        {
            return _isShowShareCloudLinkToIMMenuItem;
        }
        set
        {
            if (_isShowShareCloudLinkToIMMenuItem != value)
            {
                _isShowShareCloudLinkToIMMenuItem = value;
                Notify("IsShowShareCloudLinkToIMMenuItem");
            }
        }
      }
      /// <summary>
      /// whether to show ShareCloudLinkToSM context menu item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowShareCloudLinkToSMMenuItem
      {
        get
        {
            return _isShowShareCloudLinkToSMMenuItem;
        }
        set
        {
            if (_isShowShareCloudLinkToSMMenuItem != value)
            {
                _isShowShareCloudLinkToSMMenuItem = value;
                Notify("IsShowShareCloudLinkToSMMenuItem");
            }
        }
      }
      /// <summary>
      /// whether to show ShareCloudLinkToWC context menu item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowShareCloudLinkToWCMenuItem
      {
        get
        {
            return _isShowShareCloudLinkToWCMenuItem;
        }
        set
        {
            if (_isShowShareCloudLinkToWCMenuItem != value)
            {
                _isShowShareCloudLinkToWCMenuItem = value;
                Notify("IsShowShareCloudLinkToWCMenuItem");
            }
        }
      }
      /// <summary>
      /// whether to show CopyCloudLinkToClipboard context menu item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowCopyCloudLinkToClipboardMenuItem
      {
        get
        {
            return _isShowCopyCloudLinkToClipboardMenuItem;
        }
        set
        {
            if (_isShowCopyCloudLinkToClipboardMenuItem != value)
            {
                _isShowCopyCloudLinkToClipboardMenuItem = value;
                Notify("IsShowCopyCloudLinkToClipboardMenuItem");
            }
        }
      }
      /// <summary>
      /// whether to show CopyMoveTo context menu item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowCopyMoveToMenuItem
      {
        get
        {
            return _isShowCopyMoveToMenuItem;
        }
        set
        {
            if (_isShowCopyMoveToMenuItem != value)
            {
                _isShowCopyMoveToMenuItem = value;
                Notify("IsShowCopyMoveToMenuItem");
            }
        }
      }
      /// <summary>
      /// whether to show Rename context menu item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowRenameMenuItem
      {
        get
        {
            return _isShowRenameMenuItem;
        }
        set
        {
            if (_isShowRenameMenuItem != value)
            {
                _isShowRenameMenuItem = value;
                Notify("IsShowRenameMenuItem");
            }
        }
      }
      /// <summary>
      /// whether to show Delete context menu item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowDeleteMenuItem
      {
        get
        {
            return _isShowDeleteMenuItem;
        }
        set
        {
            if (_isShowDeleteMenuItem != value)
            {
                _isShowDeleteMenuItem = value;
                Notify("IsShowDeleteMenuItem");
            }
        }
      }
      /// <summary>
      /// whether to show ScheduleDeletion context menu item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowScheduleDeletionMenuItem
      {
        get
        {
            return _isShowScheduleDeletionMenuItem;
        }
        set
        {
            if (_isShowScheduleDeletionMenuItem != value)
            {
                _isShowScheduleDeletionMenuItem = value;
                Notify("IsShowScheduleDeletionMenuItem");
            }
        }
      }
      /// <summary>
      /// whether to show RemoveFromFrequentFolders context menu item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowRemoveFromFrequentFoldersMenuItem
      {
        get
        {
            return _isShowRemoveFromFrequentFoldersMenuItem;
        }
        set
        {
            if (_isShowRemoveFromFrequentFoldersMenuItem != value)
            {
                _isShowRemoveFromFrequentFoldersMenuItem = value;
                Notify("IsShowRemoveFromFrequentFoldersMenuItem");
            }
        }
      }
      /// <summary>
      /// whether to show MapAsDrive context menu item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowMapAsDriveMenuItem
      {
        get
        {
            return _isShowMapAsDriveMenuItem;
        }
        set
        {
            if (_isShowMapAsDriveMenuItem != value)
            {
                _isShowMapAsDriveMenuItem = value;
                Notify("IsShowMapAsDriveMenuItem");
            }
        }
      }
      /// <summary>
      /// whether to show UnmapAsDrive context menu item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowUnmapAsDriveMenuItem
      {
        get
        {
            return _isShowUnmapAsDriveMenuItem;
        }
        set
        {
            if (_isShowUnmapAsDriveMenuItem != value)
            {
                _isShowUnmapAsDriveMenuItem = value;
                Notify("IsShowUnmapAsDriveMenuItem");
            }
        }
      }
      /// <summary>
      /// whether to show Undo context menu items
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowUndoMenuItem
      {
        get
        {
            return _isShowUndoMenuItem;
        }
        set
        {
            if (_isShowUndoMenuItem != value)
            {
                _isShowUndoMenuItem = value;
                Notify("IsShowUndoMenuItem");
            }
        }
      }

      /// <summary>
      /// whether to show Convert To PDF context menu items
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowConvertToPDFMenuItem
      {
        get
        {
            // Reads the disable-transform flags on every get and masks the ConvertToPDF bit; if
            // the flags value contains that bit the AND is nonzero and false is returned whatever
            // the stored flag says, otherwise the stored flag is returned.
            if ((PickerRegeditOperationForWPF.GetDisableTransform() & DisableTransformOperation.ConvertToPDF) > 0)
                return false;
            else
                return _isShowConvertToPDFMenuItem;

        }
        set
        {
            // The setter stores the requested value even while the transform is disabled, so the
            // stored flag becomes visible on a later read once the disable bit is clear; a change
            // in the disable flags alone calls no Notify.
            if (_isShowConvertToPDFMenuItem != value)
            {
                _isShowConvertToPDFMenuItem = value;
                Notify("IsShowConvertToPDFMenuItem");
            }
        }
      }

      /// <summary>
      /// whether to show Resize Photos context menu items
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowResizePhotosMenuItem
      {
        get
        {
            // Same mask check as the PDF item, using the ResizePhotos bit.
            if ((PickerRegeditOperationForWPF.GetDisableTransform() & DisableTransformOperation.ResizePhotos) > 0)
                return false;
            else
                return _isShowResizePhotosMenuItem;
        }
        set
        {
            if (_isShowResizePhotosMenuItem != value)
            {
                _isShowResizePhotosMenuItem = value;
                Notify("IsShowResizePhotosMenuItem");
            }
        }
      }

      /// <summary>
      /// whether to show Convert Photos context menu items
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowConvertPhotosMenuItem
      {
        get
        {
            // Same mask check, using the ConvertPhotos bit.
            if ((PickerRegeditOperationForWPF.GetDisableTransform() & DisableTransformOperation.ConvertPhotos) > 0)
                return false;
            else
                return _isShowConvertPhotosMenuItem;
        }
        set
        {
            if (_isShowConvertPhotosMenuItem != value)
            {
                _isShowConvertPhotosMenuItem = value;
                Notify("IsShowConvertPhotosMenuItem");
            }
        }
      }
      /// <summary>
      /// whether to show Remove Personal Data context menu items
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowRemovePersonalDataMenuItem
      {
        get
        {
            // Same mask check, using the RemovePersonalData bit.
            if ((PickerRegeditOperationForWPF.GetDisableTransform() & DisableTransformOperation.RemovePersonalData) > 0)
                return false;
            else
                return _isShowRemovePersonalDataMenuItem;
        }
        set
        {
            if (_isShowRemovePersonalDataMenuItem != value)
            {
                _isShowRemovePersonalDataMenuItem = value;
                Notify("IsShowRemovePersonalDataMenuItem");
            }
        }
      }
      /// <summary>
      /// Header text for the Undo menu item, compared by value before notifying; the constructor
      /// subscribes UndoOnChange to UndoContext.OnChange.
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public string UndoHeader
      {
        get
        {
            return _undoHeader;
        }
        set
        {
            if(_undoHeader != value)
            {
                _undoHeader = value;
                Notify("UndoHeader");
            }
        }
      }
      /// <summary>
      /// Header text for the Delete menu item, with the same value-based change check.
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public string DeleteHeader
      {
        get
        {
            return _deleteHeader;
        }
        set
        {
            if (_deleteHeader != value)
            {
                _deleteHeader = value;
                Notify("DeleteHeader");
            }
        }
      }
      /// <summary>
      /// Header text for the Schedule Deletion menu item, with the same value-based change check.
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public string ScheduleDeletionHeader
      {
        get
        {
            return _scheduleDeletionHeader;
        }
        set
        {
            if (_scheduleDeletionHeader != value)
            {
                _scheduleDeletionHeader = value;
                Notify("ScheduleDeletionHeader");
            }
        }
      }
      
      /// <summary>
      /// whether to show NewFolder context menu item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowNewFolderMenuItem
      {
        get
        {
            return _isShowNewFolderMenuItem;
        }
        set
        {
            if (_isShowNewFolderMenuItem != value)
            {
                _isShowNewFolderMenuItem = value;
                Notify("IsShowNewFolderMenuItem");
            }
        }
      }

      /// <summary>
      /// whether to show Properties context menu item
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsShowPropertiesMenuItem
      {
        get
        {
            return _isShowPropertiesMenuItem;
        }
        set
        {
            if (_isShowPropertiesMenuItem != value)
            {
                _isShowPropertiesMenuItem = value;
                Notify("IsShowPropertiesMenuItem");
            }
        }
      }
      /// <summary>
      /// whether default open item 
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public bool IsDefaultOpenItem
      {
        get
        {
            return _isDefaultOpenItem;
        }
        set
        {
            // Same store-and-notify setter as the menu flags.
            if (_isDefaultOpenItem != value)
            {
                _isDefaultOpenItem = value;
                Notify("IsDefaultOpenItem");
            }
        }
      }
      /// <summary>
      /// Created once in the constructor behind a private setter, so the collection object bound to
      /// the menu stays the same; as an ObservableCollection, adding or removing elements updates
      /// the menu without a property notification.
      /// </summary>
      [System.Reflection.Obfuscation(Exclude = true)]
      public ObservableCollection<FrameworkElement> OpenWithMenuItems { get; private set; }

      #endregion Notifiable Properties

      #region Constructor
      /// <summary>
      /// Initializes a new instance of the <see cref="FilePaneCloudViewModel"/> class that is the wrapper
      /// of the list view control (CloudListBox)
      /// </summary>
      public FilePaneCloudViewModel(FilePaneViewModel filePaneViewModel, Task<WpfCloudFolder> folderTask
        , Picker picker, Action<bool> adjustPaneCursor, String[] initSelectItems
        , Action<bool, EventHandler, bool> backButtonAnimation, Action enterFolderAnimation
        , Action adjustAddtoZipDropdownMenu)
        : base(filePaneViewModel, adjustPaneCursor)
      {
        // The tree pane is hidden only for Open pickers; every other picker type keeps the default
        // of true.
        TreeViewVisible = picker.Type != PickerType.Open;
        //
        _cts = new CancellationTokenSource();
        // The token is taken once from _cts and stored; _linkedCts is linked to it, so cancelling
        // _cts also cancels _linkedCts, while cancelling _linkedCts alone leaves _cts untouched.
        _cancellationToken = _cts.Token;
        _linkedCts = CancellationTokenSource.CreateLinkedTokenSource(_cancellationToken);
        // The folder arrives as a task rather than a value; the constructor only stores it and
        // does not await it.
        _folderTask = folderTask;
        _picker = picker;
        // The names to select are stored exactly as passed in.
        _initSelectItems = initSelectItems;
        // init history navigation
        if (NavigateEntries == null)
            NavigateEntries = new WpfNavigateEntries();
        // On a new instance both backing fields start null, so these checks always create the two
        // lists here.
        if (HistoryEntries == null)
            HistoryEntries = new WpfNavigateEntries();
        // Starts at -1, which is below any valid index into a list.
        HistoryIndex = -1;
        // sort comparer initialized at pane construction
        _filesSortListBoxComparer = new FilesSortListBoxComparer(RootContext.SortPropertyName, RootContext.IsAscendingSort);
        // callbacks for back navigation button animation
        this._backButtonAnimation = backButtonAnimation;
        // The three callbacks are only stored here; this constructor invokes none of them.
        this._enterFolderAnimation = enterFolderAnimation;
        this._adjustAddtoZipDropdownMenu = adjustAddtoZipDropdownMenu;
        // drop down menu header initializations
        BreadcrumbBarToolTip = String.Empty;
        // Both tooltips start as empty strings so bindings never receive null at first display.
        BackButtonToolTip = String.Empty;
        //
        OpenWithMenuItems = new System.Collections.ObjectModel.ObservableCollection<FrameworkElement>();
        //
        EditManager = new FilePaneEditManager(this.FinishEdit);
        //
        // remove related tab when deleted
        //  only needs to be added once
        FilePaneNotifier.Instance.OnDeletedHandler += FilePane_OnDeletedHandler;
        // update related tab when renamed
        FilePaneNotifier.Instance.OnRenamedHandler += FilePane_OnRenamedHandler;
        //handle file watch events
        this._fileSystemWatcher = new SystemWatcherManager();
        // FilePaneNotifier.Instance and UndoContext are shared publishers, so each pane built here
        // receives every deleted, renamed and undo notification they raise and stays referenced by
        // them while subscribed; the watcher's Changed handler is attached once per instance.
        this._fileSystemWatcher.Changed += new FileSystemEventHandler(this.FileSystemWatcher_EventHandle);
        // always update undo context items to reflect current undo context
        UndoContext.OnChange += UndoOnChange;
        // tree view entry hierarchy
        _treeViewEntries = WpfDataManager.Instance.TreeViewEntires;
      }

      #endregion Constructor

      #region PrivateFields

      private Boolean _hasItemSelected;
      private Boolean _isSingleSelected;
      private Boolean _isSingleZipSelected;
      private Boolean _isFolderSelected;
      private Int32 _selectedItemsCount;
      private Boolean _isNarrow;
      private Boolean _enableAddToZipButton;
      private Boolean _enableManageFilesButton;      
      //
      private Boolean _isShowOpenMenuItem;
      private Boolean _isShowOpenAsZipFileMenuItem;
      private Boolean _isShowAddToZipMenuItem;
      private Boolean _isShowReplaceZipsWithFileContentMenuItem;
      private Boolean _isShowReplaceFilesWithZippedFilesMenuItem;
      private Boolean _isShowAddTargetToZipMenuItem;      
      private Boolean _isShowPinToRootMenuItem;      
      private Boolean _isShowEditMenuItem;
      private Boolean _isShowPrintMenuItem;
      private Boolean _isShowOpenWithMenuItem;
      private Boolean _isShowZipAndShareMenuItem;
      private Boolean _isShowShareCloudLinkMenuItem;
      private Boolean _isShowShareCloudLinkToEmailMenuItem;
      private Boolean _isShowShareCloudLinkToIMMenuItem;
      private Boolean _isShowShareCloudLinkToSMMenuItem;
      private Boolean _isShowShareCloudLinkToWCMenuItem;
      private Boolean _isShowCopyCloudLinkToClipboardMenuItem;
      private Boolean _isShowCopyMoveToMenuItem;
      private Boolean _isShowRenameMenuItem;
      private Boolean _isShowDeleteMenuItem;
      private Boolean _isShowScheduleDeletionMenuItem;
      private Boolean _isShowRemoveFromFrequentFoldersMenuItem;
      private Boolean _isShowMapAsDriveMenuItem;
      private Boolean _isShowUnmapAsDriveMenuItem;
      private Boolean _isShowNewFolderMenuItem;
      private Boolean _isShowPropertiesMenuItem;
      private Boolean _isDefaultOpenItem;
      private Boolean _isShowUndoMenuItem;
      private Boolean _isShowConvertToPDFMenuItem;
      private Boolean _isShowResizePhotosMenuItem;
      private Boolean _isShowConvertPhotosMenuItem;
      private Boolean _isShowRemovePersonalDataMenuItem;
      /// <summary>
      /// Backing field for CurrentFolder; it stays null until the setter first runs.
      /// </summary>
      private WpfCloudFolder _currentFolder;
      private WpfNavigateEntries _navigateEntries;
      private WpfNavigateEntries _historyEntries;
      private WpfTreeEntries _treeViewEntries;
      private String _breadcrumbBarToolTip;
      private String _backButtonToolTip;
      private String _undoHeader;
      private String _deleteHeader;
      private String _scheduleDeletionHeader;
      /// <summary>
      /// _cts and its token are readonly and fixed for the life of the pane; _linkedCts is not
      /// readonly, so it can be replaced.
      /// </summary>
      private readonly CancellationTokenSource _cts;
      private readonly CancellationToken _cancellationToken;
      private CancellationTokenSource _linkedCts;
      private Task<WpfCloudFolder> _folderTask;
      private Picker _picker;
      /// <summary>
      /// Built once in the constructor from RootContext's sort name and direction.
      /// </summary>
      private FilesSortListBoxComparer _filesSortListBoxComparer;
      private String[] _initSelectItems;
      private Action<Boolean, EventHandler, Boolean> _backButtonAnimation;
      private Action _enterFolderAnimation;
      private Action _adjustAddtoZipDropdownMenu;
      /// <summary>
      /// Backing field for HistoryIndex, set to -1 through the property in the constructor.
      /// </summary>
      private Int32 _historyIndex;
      //
      private FilePaneCloudViewCommandModel _viewModelCommands = null;
      /// <summary>
      /// NewFolderExecuteAction sets _delayPreviewChangeRefresh to true before the new folder
      /// enters name-editing mode.
      /// </summary>
      private Boolean _delayPreviewChangeRefresh;
      private Boolean _previewChangeRefreshDelayed;
      /// <summary>
      /// Public field rather than a property; it holds the SystemWatcherManager created in the
      /// constructor and is enabled by the CurrentFolder setter and paused by
      /// NewFolderExecuteAction.
      /// </summary>
      public SystemWatcherManager _fileSystemWatcher;
      //
      #endregion

      #region ViewByChecked
      /// <summary>
      /// ViewBy means the left-check icon changed in menu header
      /// </summary>
      public void ViewByTallRowsExcuteAction()
      {
        // Each ViewBy wrapper passes one fixed ViewPropertyName to ViewByExcuteAction.
        ViewByExcuteAction(ViewPropertyName.TallRows);
      }

      /// <summary>
      /// ViewBy means the left-check icon changed in menu header
      /// </summary>
      public void ViewByTableExcuteAction()
      {
        ViewByExcuteAction(ViewPropertyName.Table);
      }

      /// <summary>
      /// ViewBy means the left-check icon changed in menu header
      /// </summary>
      public void ViewByIconExcuteAction()
      {
        ViewByExcuteAction(ViewPropertyName.Icon);
      }

      /// <summary>
      /// Applies a view in a fixed order: RootContext first, then the list control, then storage
      /// under HostApp.GlobalKey, then the host callback with the enum as an int; nothing checks
      /// whether the view already matches, so choosing the current view repeats every step.
      /// </summary>
      public void ViewByExcuteAction(ViewPropertyName viewProperty)
      {
        RootContext.ViewPropertyName = viewProperty;
        FilesSortListBox.ChangeView( viewProperty);
        PickerRegeditOperationForWPF.SetWpfDefaultViewProperty((int)RootContext.ViewPropertyName, HostApp.GlobalKey);
        RootContext.Callback.OnFilePaneSetViewExecute((int)viewProperty);
      }
      public void ColumnsByExecuteAction(TableViewColumnsPropertyName column, Boolean isShow)
      {
        // The check reads as (bit currently set) != isShow, so the body runs only when the request
        // changes the state; for example, showing a column that is already shown does nothing.
        if ((RootContext.ColumnsPropertyName & column ) != 0 != isShow)
        {
          FilesSortListBox.ShowColumn(column, isShow);
          
          var viewsColumn = RootContext.ColumnsPropertyName;
          // Showing ORs the bit in; hiding XORs it out, which clears a single-bit column because
          // the check above ensures it is set when isShow is false. Example: flags 0b0110, hiding
          // column 0b0100, gives 0b0110 ^ 0b0100 = 0b0010.
          if (isShow)
            viewsColumn |= column;
          else
            viewsColumn ^= column;
          RootContext.ColumnsPropertyName = viewsColumn;
          // Stored only after RootContext holds the new combined flags, so the stored value
          // matches what the list shows.
          PickerRegeditOperationForWPF.SetWpfDefaultColumnsProperty((int)RootContext.ColumnsPropertyName, HostApp.GlobalKey);
        }
      }
      #endregion

      #region SortByChecked
      /// <summary>
      /// Choosing the property already in use toggles direction, while choosing a different one
      /// keeps the current direction; isCloudPageLoad skips the toggle so a load can reapply a
      /// property without flipping it. Example: sorted by Name ascending, choosing Name gives Name
      /// descending; choosing Size next gives Size descending.
      /// </summary>
      public void SortByExecuteAction(SortPropertyName sortProperty, Boolean isCloudPageLoad = false)
      {
        if (!isCloudPageLoad && RootContext.SortPropertyName == sortProperty)
          RootContext.IsAscendingSort = !(RootContext.IsAscendingSort);
        else
          RootContext.SortPropertyName = sortProperty;
        // Re-sorts only after RootContext holds the new property and direction, then reports the
        // direction and the column to the host.
        SortListBoxFilesItem();
        if (RootContext.IsAscendingSort)
          RootContext.Callback.OnFilePaneSortAscendingExecute();
        else
          RootContext.Callback.OnFilePaneSortyDescendingExecute();
        // The column callback fires on every call, including when only the direction changed.
        RootContext.Callback.OnFilePaneSortColumnExecute((int)RootContext.SortPropertyName);
      }
      public void SortByNameExecuteAction()
      {
        // The four SortBy wrappers map menu choices onto SortPropertyName values; Date Modified
        // maps to Time.
        SortByExecuteAction(SortPropertyName.Name);
      }
      public void SortByDateModifiedExecuteAction()
      {
        SortByExecuteAction(SortPropertyName.Time);
      }
      public void SortByTypeExecuteAction()
      {
        SortByExecuteAction(SortPropertyName.Type);
      }
      public void SortBySizeExecuteAction()
      {
        SortByExecuteAction(SortPropertyName.Size);
      }
      public void SortByAscendingExecuteAction()
      {
        // Sets the direction explicitly rather than toggling, so choosing it twice leaves it
        // ascending; the column is not changed and only the direction callback fires.
        RootContext.IsAscendingSort = true;
        SortListBoxFilesItem();
        RootContext.Callback.OnFilePaneSortAscendingExecute();
      }
      public void SortByDescendingExecuteAction()
      {
        RootContext.IsAscendingSort = false;
        SortListBoxFilesItem();
        RootContext.Callback.OnFilePaneSortyDescendingExecute();
      }
      #endregion

      #region SelectByName
      /// <summary>
      /// Opens a modal dialog, converts the typed wildcard pattern with WildcardToRegex, and
      /// replaces the list box selection with each entry of CurrentFolder whose Name matches,
      /// ignoring case.
      /// </summary>
      public void SelectByNameExecuteAction(ListBox listBox)
      {
        SelectedByNameDialog dialog = new SelectedByNameDialog();
        // The WindowInteropHelper gives the WPF dialog this pane's Owner handle as its native
        // owner window.
        WindowInteropHelper windowInteropHelper = new WindowInteropHelper(dialog) { Owner = this.Owner };
        // ShowDialog returns a nullable bool; only an explicit true continues, so cancelling or
        // closing the dialog leaves the current selection untouched.
        if(dialog.ShowDialog() == true)
        {
          String pattern = dialog.FileNameTextBox.Text;
          pattern = WildcardToRegex(pattern);
          // Clearing comes before matching, so a pattern with no matches leaves nothing selected
          // and then shows the warning.
          listBox.SelectedItems.Clear();
          // Only the direct entries of the current folder are tested; nothing inside subfolders is
          // searched.
          foreach (WpfCloudEntry item in CurrentFolder.Entries)
          {
            if (Regex.IsMatch(item.Name, pattern, RegexOptions.IgnoreCase))
              listBox.SelectedItems.Add(item);
          }
          // The system error icon is converted from its HICON to a WPF BitmapSource because
          // FlatMessageBox takes a WPF image.
          if (listBox.SelectedItems.Count == 0)
          {
            var image = Imaging.CreateBitmapSourceFromHIcon(
                                  System.Drawing.SystemIcons.Error.Handle,
                                  System.Windows.Int32Rect.Empty,
                                  System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            FlatMessageBox.ShowDialog(this.Owner
              , CloudStoragePicker.Properties.Resources.WARNING_NO_MATCHES_FOUND
              , image, CloudStoragePicker.Properties.Resources.IDENTIFYKEY_OK);
          }
        }
      }
      #endregion
      #region NewFolder
      /// <summary>
      /// Adds a folder entry with a generated name to CurrentFolder.Entries, selects and focuses
      /// it, pauses the watcher and puts the entry into name-editing mode; the EditManager was
      /// built with FinishEdit as its completion callback.
      /// </summary>
      public void NewFolderExecuteAction(ListBox filesSortListBox)
      {
        // The flag is raised and the preview path is cleared before the new entry is added and
        // selected.
        _delayPreviewChangeRefresh = true;
        RootContext.Callback.PreviewHandlerPath(null);
        // GenerateNewFolderName(null) supplies the first name; the entry is built with the pane's
        // icon set and current view so it renders like its siblings.
        WpfCloudFolder wpfFolder = new WpfCloudFolder(GenerateNewFolderName(null), RootContext.IconImages,RootContext.ViewPropertyName);
        // The folder is only added to the in-memory Entries collection here; this method creates
        // nothing on disk.
        CurrentFolder.Entries.Add(wpfFolder);
        FilesSortListBox.SelectedItem = wpfFolder;
        FilesSortListBox.ScrollIntoView(FilesSortListBox.SelectedItem);
        // UpdateLayout makes the list generate item containers now; without it ContainerFromIndex
        // can return null for an item just added and the focus call on the next line would throw.
        // The watcher is paused after focusing and before editing mode is switched on.
        FilesSortListBox.UpdateLayout();
        ((FilesSortListBox.ItemContainerGenerator.ContainerFromIndex(FilesSortListBox.SelectedIndex) as ListBoxItem)).Focus();
        //
        _fileSystemWatcher.Pause();
        //
        wpfFolder.IsEditingNameMode = true;
      }
      #endregion NewFolder
    }
}
