using System.Reflection;

namespace CloudStoragePicker.V220.WPFUI
{
    /// <summary>
    /// The values are bit flags and can be combined; Name plus Size is 2 | 16 = 18.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum TableViewColumnsPropertyName
    {
        Column_CheckBox = 1,
        Column_Name = 2,
        Column_Type = 4,
        Column_Modified = 8,
        Column_Size = 16
    }
}
