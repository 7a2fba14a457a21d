/*
 * Decides and carries out drag-and-drop onto cloud folders and files for the controls that are
 * given this helper. SetDragOverEffects and HandleDrop both run the same checks in
 * DispatchWorkAndSetEffect and differ only in the five delegates they pass. The drag-over
 * delegates work out Copy or Move from the modifier keys, while the drop delegates ask the view
 * model to do the work. The target decides which delegate runs: a folder picks between in-process
 * cloud data and external file lists, and a file picks between zip and link handling. After the
 * effect is set, each path also calls WpfDragDropHelper.
 */
using System.Windows;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.V260.WPFUI.Model;
using CloudStoragePickerPaneUI.V260.WPFUI.View.FilePane;
using CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.FilePane;
using CloudStorageService;
using System;
using ComDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;
using Path = System.IO.Path;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Controls.FilePaneCloudControls
{
    /// <summary>
    /// Holds the view model and view given at construction. Both can be set only from inside this
    /// class and are read by every handler.
    /// </summary>
    public class CloudDragDropListBoxHelper
    {
        public CloudDragDropListBoxHelper(IFilePaneCloudViewModel viewModel, FilePaneCloudView view)
        {
            ViewModel = viewModel;
            View = view;
        }

        public IFilePaneCloudViewModel ViewModel { get; private set; }
        public FilePaneCloudView View { get; private set; }

        public void All_DragEnter(object sender, DragEventArgs e)
        {
            WpfDragDropHelper.DragEnter(e, View, View);
            // Marking the routed event handled keeps later handlers on its route from processing
            // it.
            e.Handled = true;
        }

        public void All_DragLeave(object sender, DragEventArgs e)
        {
            WpfDragDropHelper.DragLeave();
            e.Handled = true;
        }

        public void HandleDrop(WpfCloudEntry targetEntry, DragEventArgs e)
        {
            // The second and third delegates both call ExternalDropToTargetFolder. So whether the
            // target picker is Both changes only the drag-over effect, not the drop action.
            DispatchWorkAndSetEffect(targetEntry,
                                     e,
                                     (folder, data, dragEventArgs) => ViewModel.InternalDropToTargetFolder(folder, data, dragEventArgs),
                                     (folder, data, dragEventArgs) => ViewModel.ExternalDropToTargetFolder(folder, data, dragEventArgs),
                                     (folder, data, dragEventArgs) => ViewModel.ExternalDropToTargetFolder(folder, data, dragEventArgs),
                                     (linkFile, data, dragEventArgs) => ViewModel.DropToLinkFile(linkFile, data, dragEventArgs),
                                     (zipFile, data, DragEventArgs) => ViewModel.DropToZipFile(zipFile, data, DragEventArgs));

            // Runs after the chosen delegate has set e.Effects.
            WpfDragDropHelper.Drop(e, View);
        }

        public void SetDragOverEffects(WpfCloudEntry targetEntry, DragEventArgs e)
        {
            DispatchWorkAndSetEffect(targetEntry,
                                     e,
                                     (folder, data, dragEventArgs) => DragOverEffectsForInternalCloudDrop(folder, data, dragEventArgs),
                                     (folder, data, dragEventArgs) => DragOverEffectsToCloudDrop(folder, data, dragEventArgs),
                                     (folder, data, dragEventArgs) => DragOverEffectsForLocalItemDrop(folder, data, dragEventArgs),
                                     (linkFile, data, dragEventArgs) => DragOverEffectsForLinkFileDrop(linkFile, data, dragEventArgs),
                                     (zipFile, data, DragEventArgs) => DragOverEffectsZipFileDrop(zipFile, data, DragEventArgs));

            // Called after the effect is computed, so the helper sees the final value.
            WpfDragDropHelper.DragOver(e, View);
        }

        private void DispatchWorkAndSetEffect(WpfCloudEntry targetEntry, DragEventArgs e,
                                              Func<WpfCloudFolder, IDataObject, DragEventArgs, DragDropEffects> internalToCloudDrag,
                                              Func<WpfCloudFolder, IDataObject, DragEventArgs, DragDropEffects> toCloudDrag, 
                                              Func<WpfCloudFolder, IDataObject, DragEventArgs, DragDropEffects> toLocalDrag, 
                                              Func<WpfCloudFile, IDataObject, DragEventArgs, DragDropEffects> toLinkFileDrag,
                                              Func<WpfCloudFile, IDataObject, DragEventArgs, DragDropEffects> toZipFileDrag)
        {
            // Starts at None so that every early return below refuses the drop.
            e.Effects = DragDropEffects.None;
            IDataObject dataObject = e.Data;

            // do not depend on the isSourceSet since in case of cut/Copying a file prior to start of drag,Source is not set. filepane also uses this condition for inprocess check
            bool isInprocessData = WpfDragDropHelper.IsInprocessData((ComDataObject)dataObject) && WpfDragDropHelper.GetDragSource((ComDataObject)dataObject) != null;

            // Folder targets accept in-process cloud items and external file lists. Any other
            // entry is cast to WpfCloudFile in the else branch.
            var folderTargetEntry = targetEntry as WpfCloudFolder;
            if (folderTargetEntry != null)
            {
                // Not support Upload/Create/Copy/Move any entry to cloud file system
                if (folderTargetEntry.PickerFolder == null || !folderTargetEntry.PickerFolder.SupportCreateFolder)
                {
                    return;
                }

                // not support Upload/Create/Copy/Move any entry to Cloud CD/DVD Folder
                try
                {
                    // Entry.Id is tried as a drive name. If DriveInfo throws, the empty catch lets
                    // the check pass, so only an id that resolves to a CD-ROM drive is refused
                    // here.
                    var dInfo = new System.IO.DriveInfo(folderTargetEntry.Entry.Id);
                    if (dInfo.DriveType == System.IO.DriveType.CDRom)
                    {
                        return;
                    }
                }
                catch
                {
                }

                if (isInprocessData)
                {
                    IWPFDragSource svc = WpfDragDropHelper.GetDragSource((ComDataObject)dataObject);

                    if (svc == null)
                    {
                        return;
                    }

                    // the same copy tag, data item is existed, or the item is not CloudEntry,not support
                    WpfCloudFolder sourceParent = svc.DragItemsParent;
                    // A null list, or any dragged item that fails the capability check, refuses
                    // the drop.
                    DownloadList downloadList = svc.DragItems;

                    if (null == downloadList || !CanDoDownloadListDragDrop(downloadList))
                    {
                        return;
                    }

                    // the same parent(3 cases: same picker+sameobject,different picker+sameobject,different picker+differentobject), not support to put itself into itself
                    if (((sourceParent != null) && (sourceParent.Entry.Id == folderTargetEntry.Entry.Id)) ||
                        ((null != downloadList) && (IsTargetEntryInSelectedEntries(
                            folderTargetEntry,
                            downloadList))))
                    {
                        return;
                    }

                    // Reached only after every refusal test has passed; the delegate chooses Copy
                    // or Move.
                    e.Effects = internalToCloudDrag(folderTargetEntry, dataObject, e);
                    return;
                }

                // External data needs a file list, and any other format leaves the effect at None.
                // PickerType.Both sends it to the cloud delegate, and every other type goes to the
                // local one.
                if (dataObject.GetDataPresent(DataFormats.FileDrop))
                {
                    e.Effects = folderTargetEntry.Picker.Type == PickerType.Both
                                    ? toCloudDrag(folderTargetEntry, dataObject, e)
                                    : toLocalDrag(folderTargetEntry, dataObject, e);
                }
            }
            else
            {
                if (isInprocessData)
                {
                    IWPFDragSource svc = WpfDragDropHelper.GetDragSource((ComDataObject)dataObject);

                    if (svc == null)
                    {
                        return;
                    }

                    // data content is not property,not support
                    DownloadList downloadList = svc.DragItems;

                    if (null == downloadList || !CanDoDownloadListDragDrop(downloadList))
                    {
                        return;
                    }

                    // not support to put entry into a existed selected itself
                    if (IsTargetEntryInSelectedEntries(targetEntry, downloadList))
                    {
                        return;
                    }
                }

                // Zip support is judged from the file name. For a zip, both in-process and
                // external data go to the zip delegate. Other files need a file list and go to the
                // link-file delegate, so in-process data without one keeps the effect at None.
                if (IsSupportDragIntoZipFile((((WpfCloudFile)targetEntry).Entry as IPickerFile)))
                {
                    e.Effects = toZipFileDrag((targetEntry as WpfCloudFile), dataObject, e);
                }
                else if (dataObject.GetDataPresent(DataFormats.FileDrop))
                {
                    e.Effects = toLinkFileDrag(targetEntry as WpfCloudFile, dataObject, e);
                }
            }
        }
 
        /// <summary>
        /// An empty list passes. The first item that fails stops the scan and returns false.
        /// </summary>
        private bool CanDoDownloadListDragDrop(DownloadList downloadList)
        {
            for (int i = 0; i < downloadList.Count; i++)
            {
                DownloadItem item = downloadList[i];
                if (!CanDoDownloadItemDragDrop(item))
                {
                    return false;
                }
            }
            return true;
        }

        private bool CanDoDownloadItemDragDrop(DownloadItem item)
        {
            // Asks for both capability flags combined into one mask.
            return CloudFileExtension.GetCapability(item.entry, EntryCapability.CanCopyMoveRename | EntryCapability.CanDownload);
        }

        /// <summary>
        /// Scans the dragged items in order and matches each id against the target's id. A match
        /// means the target itself is being dragged, and callers refuse that drop.
        /// </summary>
        private bool IsTargetEntryInSelectedEntries(WpfCloudEntry targetEntry, DownloadList downloadList)
        {
            for (int i = 0; i < downloadList.Count; i++)
            {
                DownloadItem item = downloadList[i];
                if (item.entry.Id == targetEntry.Entry.Entry.Id)
                {
                    return true;
                }
            }

            return false;
        }

        private DragDropEffects DragOverEffectsForLocalItemDrop(WpfCloudFolder targetFolder, IDataObject dataObject, DragEventArgs e)
        {
            // Passes the folder's system path so the path-root rule of the string overload
            // applies.
            return DragOverEffectsForLocalItemDrop(targetFolder.SystemPath, dataObject, e);
        }

        private DragDropEffects DragOverEffectsForLinkFileDrop(WpfCloudFile targetLinkFile, IDataObject dataObject, DragEventArgs e)
        {
            // Cloud to Cloud for Linkfile, handle it especially
            if (WpfDragDropHelper.IsInprocessData((ComDataObject)dataObject) && WpfDragDropHelper.GetDragSource((ComDataObject)dataObject) != null)
            {
                IWPFDragSource svc = WpfDragDropHelper.GetDragSource((ComDataObject)dataObject);

                if (svc == null)
                {
                    return DragDropEffects.None;
                }

                DownloadList downloadList = svc.DragItems;

                // Move needs Shift held and Move allowed by the source. Ctrl turns the result into
                // Copy even when Shift is also held.
                bool isMove = ((e.KeyStates & DragDropKeyStates.ShiftKey) == DragDropKeyStates.ShiftKey
                                && ((e.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move));
                // Ctrl key or Control - Shift key
                bool isCopyFlag = ((e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey);

                // Only the first dragged item's picker type is checked. If it is not Both, the
                // decision falls through to the path rule using the link's target path. Example:
                // Shift with no Ctrl, Move allowed and a known source parent gives Move; without a
                // known parent it gives Copy.
                if (downloadList.Count > 0 && downloadList[0].Picker.Type == PickerType.Both)
                {
                    if (!isMove || isCopyFlag || svc.DragItemsParent == null)
                    {
                        return DragDropEffects.Copy;
                    }
                    else
                    {
                        return DragDropEffects.Move;
                    }
                }
            }

            return DragOverEffectsForLocalItemDrop(((targetLinkFile.Entry as IPickerFile).TargetSystemPath), dataObject, e);
        }

        private DragDropEffects DragOverEffectsForLocalItemDrop(string targetFolderPath, IDataObject dataObject, DragEventArgs e)
        {
            bool isMove = ((e.KeyStates & DragDropKeyStates.ShiftKey) == DragDropKeyStates.ShiftKey
                            && (e.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move);
            // Ctrl key or Control - Shift key
            bool isCopyFlag = ((e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey);

            // Only the first dropped path's root is compared. Example: C:\a.txt onto D:\docs with
            // no keys gives Copy, but onto C:\docs it gives Move, because a same-root drop with no
            // modifier defaults to Move. Ctrl always gives Copy.
            string[] paths = dataObject.GetData(DataFormats.FileDrop) as string[];
            string rootpath = Path.GetPathRoot(paths[0]);
            string targetRootPath = Path.GetPathRoot(targetFolderPath);

            if ((rootpath != targetRootPath && !isMove) || isCopyFlag)
            {
                return DragDropEffects.Copy;
            }
            else
            {
                return DragDropEffects.Move;
            }
        }

        private DragDropEffects DragOverEffectsForInternalCloudDrop(WpfCloudFolder targetLocalFolder, IDataObject dataObject, DragEventArgs e)
        {
            IWPFDragSource svc = WpfDragDropHelper.GetDragSource((ComDataObject)dataObject);

            if (svc == null)
            {
                return DragDropEffects.None;
            }

            DownloadList downloadList = svc.DragItems;


            bool isMove = ((e.KeyStates & DragDropKeyStates.ShiftKey) == DragDropKeyStates.ShiftKey
                           && (e.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move);
            // Ctrl key or Control - Shift key
            bool isCopyFlag = ((e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey);

            // Only the first dragged item's auth id is compared with the target picker's auth id.
            bool isSamePicker = downloadList[0].pickerAuthId == targetLocalFolder.Picker.PickerAuthId;

            // Example: with no keys, a drag between different pickers gives Copy and a drag within
            // one picker gives Move. Ctrl, or an unknown source parent, always gives Copy.
            if ((!isSamePicker && !isMove) || isCopyFlag || svc.DragItemsParent == null)
            {
                return DragDropEffects.Copy;
            }
            else
            {
                return DragDropEffects.Move;
            }
        }

        private DragDropEffects DragOverEffectsToCloudDrop(WpfCloudFolder targetLocalFolder, IDataObject dataObject, DragEventArgs e)
        {
            bool isMove = ((e.KeyStates & DragDropKeyStates.ShiftKey) == DragDropKeyStates.ShiftKey
                           && (e.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move);

            // Ctrl and path roots play no part here; only Shift with Move allowed gives Move.
            if (isMove)
            {
                return DragDropEffects.Move;
            }
            else // All other key state and effect permission, copy
            {
                return DragDropEffects.Copy;
            }
        }

        private DragDropEffects DragOverEffectsZipFileDrop(WpfCloudFile zipFile, IDataObject dataObject, DragEventArgs e)
        {
            // Cloud to Cloud for zip file, handle it especially
            if (WpfDragDropHelper.IsInprocessData((ComDataObject)dataObject) && WpfDragDropHelper.GetDragSource((ComDataObject)dataObject) != null)
            {
                IWPFDragSource svc = WpfDragDropHelper.GetDragSource((ComDataObject)dataObject);

                if (svc == null)
                {
                    return DragDropEffects.None;
                }

                bool isMove = ((e.KeyStates & DragDropKeyStates.ShiftKey) == DragDropKeyStates.ShiftKey
                               && ((e.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move));
                // Ctrl key or Control - Shift key
                bool isCopyFlag = ((e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey);
                // Unlike folder targets, a zip with no modifier gives Copy even within one picker.
                // Move needs Shift without Ctrl, Move allowed and a known source parent.
                if (!isMove && !isCopyFlag)
                {
                    return DragDropEffects.Copy;
                }
                else
                {
                    bool isSamePicker = svc.DragItems[0].pickerAuthId == zipFile.Picker.PickerAuthId;

                    if ((!isSamePicker && !isMove) || isCopyFlag || svc.DragItemsParent == null)
                    {
                        return DragDropEffects.Copy;
                    }
                    else
                    {
                        return DragDropEffects.Move;
                    }
                }
            }


            // External data is judged against the path of the zip's parent folder.
            string targetFolderPath = ((zipFile.Entry as IPickerFile).Parent as IPickerFolder).SystemPath;
            return DragOverEffectsForExternalZipFileDrop(targetFolderPath, dataObject, e);
        }

        private DragDropEffects DragOverEffectsForExternalZipFileDrop(string targetFolderPath, IDataObject dataObject, DragEventArgs e)
        {
            bool isMove = ((e.KeyStates & DragDropKeyStates.ShiftKey) == DragDropKeyStates.ShiftKey
                            && (e.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move);
            // Ctrl key or Control - Shift key
            bool isCopyFlag = ((e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey);

            string[] paths = dataObject.GetData(DataFormats.FileDrop) as string[];
            // A missing or empty file list refuses the drop.
            if (paths == null || paths.Length == 0)
            {
                return DragDropEffects.None;
            }
            string rootpath = Path.GetPathRoot(paths[0]);
            string targetRootPath = Path.GetPathRoot(targetFolderPath);

            // Net result: Move only when Shift is held, Move is allowed and Ctrl is not; every
            // other combination gives Copy.
            if (!isMove && !isCopyFlag)
            {
                return DragDropEffects.Copy;
            }
            else if ((rootpath != targetRootPath && !isMove) || isCopyFlag)
            {
                return DragDropEffects.Copy;
            }
            else
            {
                return DragDropEffects.Move;
            }
        }

        public bool IsSupportDragIntoZipFile(IPickerFile file)
        {
            // Judged only from the entry's name, through FilesOpUtils.
            return FilesOpUtils.ValidateSupportDragIntoZipFormat(file.Entry.Name);
        }
    }
}
