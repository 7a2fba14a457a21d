using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CloudStoragePicker
{
    [CollectionDataContract(ItemName = "tab")]
    public class TabDatas : List<TabData>
    {
    }
}
