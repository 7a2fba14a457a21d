/*
 * Decides the drag-and-drop effect for entries in file pane controls and carries out drops on
 * them. SetDragOverEffects and HandleDrop both go through DispatchWorkAndSetEffect. It resets the
 * effect to None, rejects invalid targets and sources, then picks one of five callbacks by target
 * kind (folder or file) and by data origin (an in-process drag source or an Explorer file list).
 * During drag-over the callbacks work out Copy or Move from modifier keys, drive roots and picker
 * auth ids. During a drop they pass the work to the view model, and each path then notifies
 * WpfDragDropHelper.
 */
using CloudStoragePicker.V240.WPFUI.Model;
using CloudStoragePicker.V240.WPFUI.ViewModel.FilePane;
using CloudStorageService;
using System;
using System.IO;
using ComIDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CloudStoragePicker.V240.WPFUI.View.FilePane;

namespace CloudStoragePicker.V240.WPFUI.Controls.FilePaneCloudControls
{
    /// <summary>
    /// Helper class to do common drag drop operation for the controls like listview/listview/breadcrumbcontrol.
    /// Usually, the controls have to subscribe the four event to support drag&drop reordering.
    /// DragEnter/DragLeave/DragOver/Drop
    /// To reduce the duplicated codes of the controls, put drag&drop reordering common logic in this helper class.
    /// </summary>
    public class CloudDragDropListBoxHelper
    {
        /// <summary>
        /// The view model receives the drop work, and the view is passed to WpfDragDropHelper on
        /// every drag event.
        /// </summary>
        public CloudDragDropListBoxHelper(IFilePaneCloudViewModel viewModel, FilePaneCloudView view)
        {
            ViewModel = viewModel;
            View = view;
        }

        public IFilePaneCloudViewModel ViewModel { get; private set; }

        public FilePaneCloudView View { get; private set; }

        /// <summary>
        /// Marks the event handled so that enter events on items are not processed again by
        /// containing elements.
        /// </summary>
        public void All_DragEnter(object sender, DragEventArgs e)
        {
            WpfDragDropHelper.DragEnter(e, this.View, this.View);

            e.Handled = true;
        }

        public void All_DragLeave(object sender, DragEventArgs e)
        {
            WpfDragDropHelper.DragLeave();

            e.Handled = true;
        }

        /// <summary>
        /// Shares the validation path with drag-over, so a drop is only carried out where drag-over
        /// would have allowed one. Both external-folder callbacks go to ExternalDropToTargetFolder,
        /// so local and cloud targets use the same drop method. Whatever effect the chosen view
        /// model method returns is left in e.Effects before WpfDragDropHelper.Drop runs.
        /// </summary>
        public void HandleDrop(WpfCloudEntry targetEntry, DragEventArgs e)
        {
            this.DispatchWorkAndSetEffect(targetEntry,
                e,
                (folder, data, dragEventArgs) => { return ViewModel.InternalDropToTargetFolder(folder, data, dragEventArgs); },
                (folder, data, dragEventArgs) => { return ViewModel.ExternalDropToTargetFolder(folder, data, dragEventArgs); },
                (folder, data, dragEventArgs) => { return ViewModel.ExternalDropToTargetFolder(folder, data, dragEventArgs); },
                (linkFile, data, dragEventArgs) => { return ViewModel.DropToLinkFile(linkFile, data, dragEventArgs); },
                (zipFile, data, DragEventArgs) => { return ViewModel.DropToZipFile(zipFile, data, DragEventArgs); } );

            WpfDragDropHelper.Drop(e, this.View);
        }

        public void SetDragOverEffects(WpfCloudEntry targetEntry, DragEventArgs e)
        {
            this.DispatchWorkAndSetEffect(targetEntry,
                e,
                (folder, data, dragEventArgs) => { return this.DragOverEffectsForInternalCloudDrop(folder, data, dragEventArgs); },
                (folder, data, dragEventArgs) => { return this.DragOverEffectsToCloudDrop(folder, data, dragEventArgs); },
                (folder, data, dragEventArgs) => { return this.DragOverEffectsForLocalItemDrop(folder, data, dragEventArgs); },
                (linkFile, data, dragEventArgs) => { return this.DragOverEffectsForLinkFileDrop(linkFile, data, dragEventArgs); },
                (zipFile, data, DragEventArgs) => { return this.DragOverEffectsZipFileDrop(zipFile, data, DragEventArgs); });

            // Runs after e.Effects is set, so the helper sees the effect chosen for this position.
            WpfDragDropHelper.DragOver(e, this.View);
        }

        /// <summary>
        /// Every early return leaves e.Effects at None, which refuses the drop. When no folder or
        /// file branch matches, for example external data without a file list, the effect also
        /// stays None.
        /// </summary>
        private void DispatchWorkAndSetEffect(WpfCloudEntry targetEntry, DragEventArgs e,
            Func<WpfCloudFolder, IDataObject, DragEventArgs, DragDropEffects> internalToCloudDrag,
            Func<WpfCloudFolder, IDataObject, DragEventArgs, DragDropEffects> toCloudDrag,
            Func<WpfCloudFolder, IDataObject, DragEventArgs, DragDropEffects> toLocalDrag,
            Func<WpfCloudFile, IDataObject, DragEventArgs, DragDropEffects> toLinkFileDrag,
            Func<WpfCloudFile, IDataObject, DragEventArgs, DragDropEffects> toZipFileDrag)
        {
            e.Effects = DragDropEffects.None;

            IDataObject dataObject = e.Data;
            // Counts as in-process only when the data is in-process and also carries a drag
            // source, so later calls to GetDragSource in this path are expected to return an
            // object.
            bool isInProcessData = WpfDragDropHelper.IsInprocessData((ComIDataObject)dataObject) &&
                                    WpfDragDropHelper.GetDragSource((ComIDataObject)dataObject) != null;
            WpfCloudFolder targetFolder = targetEntry as WpfCloudFolder;
            // LocalFolder can do following drag & drop operation.
            // 1. Drop the items from cloud.
            // 2. Drop the itmes from outside.
            if (targetFolder != null)
            {
                // A folder whose PickerFolder is missing or cannot create folders accepts no drop
                // at all.
                if (targetFolder.PickerFolder == null || !targetFolder.PickerFolder.SupportCreateFolder)
                    return;
                // The entry id is tried as a drive name so CD-ROM targets can be refused. Ids that
                // DriveInfo rejects throw, and the empty catch lets those folders go on to the
                // checks below.
                try
                {
                    System.IO.DriveInfo drive = new System.IO.DriveInfo(targetFolder.Entry.Id);
                    if (drive.DriveType == System.IO.DriveType.CDRom)
                        return;
                }
                catch
                {
                }
                if (isInProcessData)
                {
                    IWPFDragSource sourceObject = WpfDragDropHelper.GetDragSource((ComIDataObject)dataObject);
                    if (sourceObject == null)
                        return;
                    WpfCloudFolder currentFolder = sourceObject.DragItemsParent;
                    DownloadList selectedEntries = sourceObject.DragItems;
                    if (selectedEntries == null || !CanDoDownloadListDragDrop(selectedEntries))
                        return;
                    // Refuses a drop into the folder the items came from, or onto a folder that is
                    // itself among the dragged items.
                    if ((currentFolder != null && currentFolder.Entry.Id == targetFolder.Entry.Id) ||
                        (selectedEntries != null && IsTargetEntryInSelectedEntries(targetFolder, selectedEntries)))
                        return;
                    e.Effects = internalToCloudDrag(targetFolder, dataObject, e);
                    return;
                }
                else if (dataObject.GetDataPresent(DataFormats.FileDrop))
                {
                    // Drag & Drop from explorer, needs to sync the changes from local to cloud.
                    e.Effects = targetFolder.Picker.Type == (PickerType)LocationType.LocalFolder ? toLocalDrag(targetFolder, dataObject, e) : toCloudDrag(targetFolder, dataObject, e);
                }
            }
            else
            {
                // CloudFile/CloudFolder can do following drag&drop.
                // 1. Drop the items to link file.
                // 2. Copy or Move the items to the CloudFile or CloudFolder.
                if (isInProcessData)
                {
                    IWPFDragSource sourceObject = WpfDragDropHelper.GetDragSource((ComIDataObject)dataObject);
                    if (sourceObject == null)
                        return;
                    DownloadList selectedEntries = sourceObject.DragItems;
                    if (selectedEntries == null || !CanDoDownloadListDragDrop(selectedEntries))
                        return;
                    if (IsTargetEntryInSelectedEntries(targetEntry, selectedEntries))
                        return;
                }
                // Any target that is not a folder is treated as a WpfCloudFile. The zip check
                // comes before the file-list check, so a supported archive takes both in-process
                // and Explorer data, while other files only take data that carries a file list.
                if (this.IsSupportDragIntoZipFile((IPickerFile)((WpfCloudFile)targetEntry).Entry))
                {
                    e.Effects = toZipFileDrag(targetEntry as WpfCloudFile, dataObject, e);
                }
                else if (dataObject.GetDataPresent(DataFormats.FileDrop))
                {
                    e.Effects = toLinkFileDrag(targetEntry as WpfCloudFile, dataObject, e);
                }
            }
        }

        /// <summary>
        /// Stops at the first item that fails the capability check. An empty list passes.
        /// </summary>
        private bool CanDoDownloadListDragDrop(DownloadList downloadList)
        {
            for(int i=0;i<downloadList.Count;i++)
            {
                DownloadItem item = downloadList[i];
                if(!CanDoDownloadItemDragDrop(item))
                {
                    return false;
                }
            }
            return true;
        }

        private bool CanDoDownloadItemDragDrop(DownloadItem item)
        {
            // Passes the DownloadFile, UploadFile and Rename flags together in one call to the
            // entry's GetCapability.
            return item.entry.GetCapability(EntryCapability.DownloadFile | EntryCapability.UploadFile | EntryCapability.Rename);
        }

        /// <summary>
        /// Matches by entry Id, comparing against the entry wrapped inside the target's Entry.
        /// </summary>
        private bool IsTargetEntryInSelectedEntries(WpfCloudEntry targetEntry, DownloadList downloadList)
        {
            for (int i = 0; i < downloadList.Count; i++)
            {
                if (downloadList[i].entry.Id == targetEntry.Entry.Entry.Id)
                    return true;
            }
            return false;
        }

        private DragDropEffects DragOverEffectsForLocalItemDrop(WpfCloudFolder targetFolder, IDataObject dataObject, DragEventArgs e)
        {
            return DragOverEffectsForLocalItemDrop(targetFolder.SystemPath, dataObject, e);
        }

        /// <summary>
        /// For in-process items whose first entry belongs to a LocalFolder picker, the result is
        /// Copy unless ctrlKey holds, shiftKey does not, and the source has a parent folder. Every
        /// other case falls back to the drive comparison, using the path the link file points to.
        /// </summary>
        private DragDropEffects DragOverEffectsForLinkFileDrop(WpfCloudFile targetLinkFile, IDataObject dataObject, DragEventArgs e)
        {
            if (WpfDragDropHelper.IsInprocessData((ComIDataObject)dataObject) && WpfDragDropHelper.GetDragSource((ComIDataObject)dataObject) != null)
            {
                IWPFDragSource sourceObject = WpfDragDropHelper.GetDragSource((ComIDataObject)dataObject);
                if (sourceObject == null)
                    return DragDropEffects.None;
                DownloadList selectedEntries = sourceObject.DragItems;
                // ctrlKey here is true only when the Shift key state is set and the source allows
                // Move. shiftKey tests the Control key state.
                bool ctrlKey = ((e.KeyStates & DragDropKeyStates.ShiftKey) == DragDropKeyStates.ShiftKey) &&
                                ((e.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move);
                bool shiftKey = (e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey;
                if (selectedEntries.Count > 0 && selectedEntries[0].Picker.Type == (PickerType)LocationType.LocalFolder)
                {
                    if (!ctrlKey || shiftKey || sourceObject.DragItemsParent == null)
                        return DragDropEffects.Copy;
                    return DragDropEffects.Move;
                }
            }
            return this.DragOverEffectsForLocalItemDrop((targetLinkFile.Entry as IPickerFile).TargetSystemPath, dataObject, e);
        }

        /// <summary>
        /// Only the first dropped path is used to decide the effect. Example: dragging C:\a\x.txt
        /// onto C:\b gives roots C:\ and C:\, so the result is Move unless shiftKey holds. Dragging
        /// from D:\ gives Copy unless ctrlKey holds.
        /// </summary>
        private DragDropEffects DragOverEffectsForLocalItemDrop(string targetFolderPath, IDataObject dataObject, DragEventArgs e)
        {
            bool sameDrive;
            bool ctrlKey = ((e.KeyStates & DragDropKeyStates.ShiftKey) == DragDropKeyStates.ShiftKey) &&
                            ((e.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move);
            bool shiftKey = (e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey;
            string[] allItemPath = dataObject.GetData(DataFormats.FileDrop) as string[];
            string dragItemDriveLetter = System.IO.Path.GetPathRoot(allItemPath[0]);
            string targetDriveLetter = System.IO.Path.GetPathRoot(targetFolderPath);
            sameDrive = dragItemDriveLetter == targetDriveLetter;
            if (!(sameDrive || ctrlKey) || shiftKey)
            {
                return DragDropEffects.Copy;
            }
            //move models, can support: drag & drop in the same cloud.
            return DragDropEffects.Move;
        }

        /// <summary>
        /// Move needs the first dragged item's pickerAuthId to equal the target picker's id, or
        /// ctrlKey to hold. shiftKey must not hold and the source must have a parent folder.
        /// Everything else is Copy.
        /// </summary>
        private DragDropEffects DragOverEffectsForInternalCloudDrop(WpfCloudFolder targetLocalFolder, IDataObject dataObject, DragEventArgs e)
        {
            IWPFDragSource sourceObject = WpfDragDropHelper.GetDragSource((ComIDataObject)dataObject);
            if (sourceObject == null)
                return DragDropEffects.None;
            DownloadList selectedEntries = sourceObject.DragItems;
            bool ctrlKey = ((e.KeyStates & DragDropKeyStates.ShiftKey) == DragDropKeyStates.ShiftKey) &&
                            ((e.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move);
            bool shiftKey = (e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey;
            if (!(selectedEntries[0].pickerAuthId == targetLocalFolder.Picker.PickerAuthId || ctrlKey) ||
                shiftKey || sourceObject.DragItemsParent == null)
            {
                return DragDropEffects.Copy;
            }
            return DragDropEffects.Move;
        }

        /// <summary>
        /// Only ctrlKey matters here: Move when it holds, otherwise Copy. The target folder and
        /// data are not consulted.
        /// </summary>
        private DragDropEffects DragOverEffectsToCloudDrop(WpfCloudFolder targetLocalFolder, IDataObject dataObject, DragEventArgs e)
        {
            bool ctrlKey = ((e.KeyStates & DragDropKeyStates.ShiftKey) == DragDropKeyStates.ShiftKey) &&
                            ((e.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move);
            if (!ctrlKey)
            {
                return DragDropEffects.Copy;
            }
            return DragDropEffects.Move;
        }

        /// <summary>
        /// For in-process data with neither modifier the result is Copy. Otherwise the same
        /// picker-id rule as internal cloud drops applies. External data is judged against the zip
        /// file's parent folder path.
        /// </summary>
        private DragDropEffects DragOverEffectsZipFileDrop(WpfCloudFile zipFile, IDataObject dataObject, DragEventArgs e)
        {
            if (WpfDragDropHelper.IsInprocessData((ComIDataObject)dataObject) && WpfDragDropHelper.GetDragSource((ComIDataObject)dataObject) != null)
            {
                IWPFDragSource sourceObject = WpfDragDropHelper.GetDragSource((ComIDataObject)dataObject);
                if (sourceObject == null)
                    return DragDropEffects.None;
                bool ctrlKey = ((e.KeyStates & DragDropKeyStates.ShiftKey) == DragDropKeyStates.ShiftKey) &&
                                ((e.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move);
                bool shiftKey = (e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey;
                if (!ctrlKey && !shiftKey)
                {
                    return DragDropEffects.Copy;
                }
                // Reaching this line means at least one modifier holds, so with shiftKey false
                // ctrlKey must be true and the id comparison cannot change the result.
                if (!(sourceObject.DragItems[0].pickerAuthId == zipFile.Picker.PickerAuthId || ctrlKey) ||
                    shiftKey || sourceObject.DragItemsParent == null)
                {
                    return DragDropEffects.Copy;
                }
                return DragDropEffects.Move;
            }
            return DragOverEffectsForExternalZipFileDrop((zipFile.Entry as IPickerFile).Parent.SystemPath, dataObject, e);
        }

        /// <summary>
        /// Unlike the link file path, a missing or empty file list yields None here. With neither
        /// modifier the result is Copy before drives are compared, so Move needs a modifier, a
        /// same-drive or ctrlKey match, and no shiftKey.
        /// </summary>
        private DragDropEffects DragOverEffectsForExternalZipFileDrop(string targetFolderPath, IDataObject dataObject, DragEventArgs e)
        {
            bool sameDrive;
            bool ctrlKey = ((e.KeyStates & DragDropKeyStates.ShiftKey) == DragDropKeyStates.ShiftKey) &&
                            ((e.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move);
            bool shiftKey = (e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey;
            string[] allItemPath = dataObject.GetData(DataFormats.FileDrop) as string[];
            if (allItemPath == null || allItemPath.Length == 0)
            {
                return DragDropEffects.None;
            }
            string dragItemDriveLetter = System.IO.Path.GetPathRoot(allItemPath[0]);
            string targetDriveLetter = System.IO.Path.GetPathRoot(targetFolderPath);
            if (!ctrlKey && !shiftKey)
            {
                return DragDropEffects.Copy;
            }
            sameDrive = dragItemDriveLetter == targetDriveLetter;
            if (!(sameDrive || ctrlKey) || shiftKey)
            {
                return DragDropEffects.Copy;
            }
            //move models, can support: drag & drop in the same cloud.
            return DragDropEffects.Move;
        }

        /// <summary>
        /// Support is decided from the entry's name alone, through FilesOpUtils.
        /// </summary>
        public bool IsSupportDragIntoZipFile(IPickerFile file)
        {
            return FilesOpUtils.ValidateSupportDragIntoZipFormat(file.Entry.Name);
        }
    }
}
