using System.Reflection;

namespace CloudStoragePicker.V225.WPFUI
{
    [Obfuscation(Exclude = true)]
    public enum ViewPropertyName
    {
        TallRows = 0,
        Table = 1,
        Icon = 2
    }
}
