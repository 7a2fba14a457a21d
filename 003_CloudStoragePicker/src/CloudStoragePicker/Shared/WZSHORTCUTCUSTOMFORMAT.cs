using System.Runtime.InteropServices;

namespace CloudStoragePicker
{
    /// <summary>
    /// The clipboard format "WZSHORTCUTCUSTOMFORMAT": what a copied cloud entry carries so that
    /// "Paste shortcut" can write a .lnk that opens the pane on it. The panes read it with
    /// Marshal.PtrToStructure from the clipboard bytes and write it with Marshal.StructureToPtr,
    /// so the layout is the struct's: the picker creator id (Picker.PickerCreatorId), then five
    /// UTF-16 strings of fixed length.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class WZSHORTCUTCUSTOMFORMAT
    {
        public int pickerCreatorId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string pickerAuthId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string authNickName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string shortcutName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string navigateFolderId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string selectedEntryId;
    }
}
