/*
 * Builds the clipboard data for Copy path from the selected entry, or from the folder shown when
 * nothing is selected. It stores two formats in the base data object: the entry's path as
 * null-terminated UTF-16 text, and a WZSHORTCUTCUSTOMFORMAT record turned into raw bytes under
 * that registered format name. Each format is held as a byte array that BytesUnit copies into
 * memory when the base class asks for the contents.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using CloudStoragePicker.V240.WPFUI.Model;

namespace CloudStoragePicker.V240.WPFUI
{
    /// <summary>
    /// What "Copy path" puts on the clipboard for the selected entry (or, with none, the folder
    /// shown): its path as text (the account's folders below the root, a folder ending with "\")
    /// and the WZSHORTCUTCUSTOMFORMAT record that "Paste shortcut" reads back.
    /// </summary>
    public class WPFCopyDataObject : DataObjectBase
    {
        public const string WZ_SHORTCUT_FORMAT_STR = "WZSHORTCUTCUSTOMFORMAT";
        private const short CF_UNICODETEXT = 13;

        /// <summary>
        /// Holds one format's bytes; ConstructContents copies them into a new global block of
        /// exactly that length and returns its pointer to DataUnit.
        /// </summary>
        private sealed class BytesUnit : DataUnit
        {
            private readonly byte[] _data;

            public BytesUnit(short format, byte[] data) : base(format)
            {
                _data = data;
            }

            protected override IntPtr ConstructContents()
            {
                IntPtr r = Marshal.AllocHGlobal(_data.Length);
                Marshal.Copy(_data, 0, r, _data.Length);
                return r;
            }
        }

        public WPFCopyDataObject(WpfCloudEntry selectEntry, WpfCloudFolder navigateFolder)
        {
            // navigateFolder is read below in every case, so only selectEntry may be null.
            WpfCloudEntry copied = selectEntry ?? navigateFolder;
            IPickerEntry entry = copied.Entry;
            string path = (entry.Entry == null ? entry.Name : entry.Entry.Name) + (copied is WpfCloudFolder ? "\\" : "");
            // Prepends each ancestor's name and stops at the first one with no Entry, so the
            // account root is left out: a file a.txt in Docs gives Docs\a.txt, and the folder Docs
            // itself gives Docs\.
            for (IPickerEntry parent = entry.Parent; parent != null && parent.Entry != null; parent = parent.Parent)
                path = parent.Name + "\\" + path;
            SetInherentData(new BytesUnit(CF_UNICODETEXT, Encoding.Unicode.GetBytes(path + '\0')));

            IPickerEntry folder = navigateFolder.Entry;
            var shortcut = new WZSHORTCUTCUSTOMFORMAT
            {
                pickerCreatorId = navigateFolder.Picker.PickerCreatorId,
                pickerAuthId = navigateFolder.Picker.PickerAuthId,
                authNickName = navigateFolder.Picker.AuthNickName,
                shortcutName = selectEntry != null ? selectEntry.Entry.Entry.Name : folder.Entry == null ? folder.Name : folder.Entry.Name,
                navigateFolderId = folder.Entry == null ? folder.Id : folder.Entry.Id,
                selectedEntryId = selectEntry == null ? string.Empty : selectEntry.Entry.Entry.Id,
            };
            // Marshal.SizeOf gives the struct's unmanaged size; the record is laid out in a
            // temporary block, copied into the array, and the block is freed even when marshalling
            // throws.
            var bytes = new byte[Marshal.SizeOf(shortcut)];
            IntPtr block = Marshal.AllocHGlobal(bytes.Length);
            try
            {
                Marshal.StructureToPtr(shortcut, block, false);
                Marshal.Copy(block, bytes, 0, bytes.Length);
            }
            finally
            {
                Marshal.FreeHGlobal(block);
            }
            SetInherentData(new BytesUnit((short)DataFormats.GetDataFormat(WZ_SHORTCUT_FORMAT_STR).Id, bytes));
        }
    }
}
