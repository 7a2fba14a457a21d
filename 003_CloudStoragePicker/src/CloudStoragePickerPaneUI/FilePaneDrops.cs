using System.Windows;
using CloudStoragePicker;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// What the V250/V260 cloud pages' drops on a shortcut or an archive go to.
    /// </summary>
    public static class FilePaneDrops
    {
        /// <summary>
        /// The folder of this computer a shortcut points at; null when it points at no folder.
        /// </summary>
        public static IPickerFolder LinkTarget(IPickerEntry shortcut, IconImages iconImages)
        {
            var link = shortcut as IPickerFile;
            var localPicker = PickerManager.Instance.GetLocalPicker(PickerType.Local);
            if (link == null || !link.TargetIsFileSystemFolder || localPicker == null)
                return null;
            var target = localPicker.ServiceInternal.GetFolderById(link.TargetSystemPath, null);
            return target == null ? null : localPicker.CreatePickerFolder(target, null, iconImages);
        }

        /// <summary>
        /// What was dropped: the entries a pane list dragged, else the files of this computer;
        /// null or empty when neither.
        /// </summary>
        public static DownloadList Dropped(IDataObject dataObject)
        {
            return dataObject.GetData(typeof(DownloadList)) as DownloadList
                ?? FilePaneCloudOperations.LocalItems(dataObject.GetData(DataFormats.FileDrop) as string[] ?? new string[0]);
        }
    }
}
