using System.Runtime.Serialization;

namespace CloudStoragePicker
{
    /// <summary>
    /// One pinned file-pane tab as it is stored: the page it shows and, for a cloud page, the
    /// account and folder.
    /// </summary>
    [DataContract]
    public class TabData
    {
        [DataMember] public string folderId;
        [DataMember] public string pickerAuthId;
        [DataMember] public string selectedItems;
        [DataMember] public string tabName;
        [DataMember] public string tabFullPath;
        [DataMember] public int viewPage;
        [DataMember] public int virtualSpecialFolder;
    }
}
