using System.Reflection;

namespace CloudStoragePicker.V225.WPFUI
{
    [Obfuscation(Exclude = true)]
    public enum TableViewColumnsPropertyName
    {
        /// <summary>
        /// Each column is one bit, so a set of visible columns fits in one int; for example
        /// Name|Size is 0x0A.
        /// </summary>
        Column_CheckBox = 0x00000001,
        Column_Name = 0x00000002,
        Column_Type = 0x00000004,
        Column_Size = 0x00000008,
        Column_Date_None = 0x00000010,
        Column_Date_Modified = 0x00000020,
        Column_Date_Created = 0x00000040,
        Column_Date_Taken = 0x00000080
    }
}
