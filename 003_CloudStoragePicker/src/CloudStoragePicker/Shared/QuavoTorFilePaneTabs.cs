using System.Runtime.Serialization;

namespace CloudStoragePicker
{
    /// <summary>
    /// The file pane's pinned tabs and which of them is selected.
    /// </summary>
    [DataContract]
    public class QuavoTorFilePaneTabs
    {
        [DataMember] public int selectedIndex;
        [DataMember] public TabDatas tabDatas = new TabDatas();
    }
}
