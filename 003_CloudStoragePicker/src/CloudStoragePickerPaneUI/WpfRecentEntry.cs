using System.IO;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// A recent archive of the root page in the PaneUI versions: V240's row (open, rename, delete,
    /// pin, properties through its cloud entry), made from the host's record as these versions
    /// read it: the record's folder comes last, with the host's callback, which the row itself
    /// doesn't call.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class WpfRecentEntry : CloudStoragePicker.V240.WPFUI.Model.WpfRecentEntry
    {
        public WpfRecentEntry(string mruItemName, string name, string containFiles, long unZipedSize, long zipedSize, string fileID,
            int pickerCreatorId, string pickerAuthId, string authNickName, string folderPath, object hostCallback)
            : base(mruItemName, name, containFiles, unZipedSize, zipedSize, fileID, pickerCreatorId, pickerAuthId, authNickName,
                folderPath + Path.DirectorySeparatorChar + name)
        {
        }
    }

    internal class WpfRecentEntries : CloudStoragePicker.V240.WPFUI.Model.WpfRecentEntries
    {
    }
}
