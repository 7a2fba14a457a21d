/*
 * Provides file pane helpers that pick unique names for new folders and copied files, sort
 * requested renames into accepted and rejected, and open the shell's multi-file properties dialog.
 * Both name generators rely on ExistDuplicatedFileName. It compares names case-insensitively
 * against either a tree node's children or a flat entry collection. ValidateName changes the
 * caller's list in place, removing rejected requests and returning them. ShowProperties turns
 * shell items into ID lists, binds each to its parent folder and packs the child pointers into
 * unmanaged memory, then builds one data object from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ShellAPI;
using System.IO;
using CloudStoragePicker.V240.WPFUI.Model;
using CloudStoragePicker.Properties;
using System.Windows.Controls;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using UIObjects = CloudStoragePickerPaneUI.UIObjects;

namespace CloudStoragePicker.V240.WPFUI.ViewModel.FilePane
{
    public class FilePaneViewModelTools
    {
        /// <summary>
        /// Tries the base resource name first, then formats the alternate resource name with 2, 3
        /// and so on until a free one appears; if the base name and the count-2 name both exist,
        /// the count-3 name is returned.
        /// </summary>
        public static string GenerateNewFolderName(object obj, UIObjects entries)
        {
            string NewName = Resources.NEW_FOLDER_NAME;
            bool IsDupllicated = true;

            IsDupllicated = ExistDuplicatedFileName(NewName, obj, entries);
            if (!IsDupllicated)
                return NewName;

            int NameCount = 2;
            while (IsDupllicated)
            {
                IsDupllicated = true;
                var AltName = string.Format(CloudStoragePicker.Properties.Resources.NEW_FOLDER_ALT_NAME, NameCount);
                IsDupllicated = ExistDuplicatedFileName(AltName, obj, entries);
                if (!IsDupllicated)
                    return AltName;

                NameCount++;
            }

            return NewName;
        }

        /// <summary>
        /// For a TreeViewItem, its DataContext must be a WpfTreeEntry and each child's
        /// InnerUIObject a WpfCloudEntry. Otherwise the flat entries are scanned, comparing
        /// Entry.Name when Entry is set and Name when it is not. A null child list or null entries
        /// gives false.
        /// </summary>
        public static bool ExistDuplicatedFileName(string NewName, object obj, UIObjects entries)
        {

            if (obj is TreeViewItem)
            {
                WpfTreeEntries childs = (((obj as TreeViewItem).DataContext) as WpfTreeEntry).Entries;
                if (childs == null) return false;
                foreach (var item in childs)
                {
                    if (NewName.Equals(((item.InnerUIObject) as WpfCloudEntry).Name, StringComparison.OrdinalIgnoreCase))
                        return true;
                }
            }
            else if (entries != null)
            {
                foreach (WpfCloudEntry item in entries)
                {
                    if (NewName.Equals(item.Entry == null ? item.Name : item.Entry.Name, StringComparison.OrdinalIgnoreCase))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A free original name is returned unchanged; otherwise " (n)" goes before the extension,
        /// starting at 2, so "a.txt" becomes "a (2).txt", then "a (3).txt". Passing null as obj
        /// limits the check to the flat entries.
        /// </summary>
        public static string GenerateNewFileNameByOldName(string oldFileName, UIObjects entries)
        {
            string newFileName = oldFileName;
            int nameCount = 2;

            while (ExistDuplicatedFileName(newFileName, null, entries))
            {
                newFileName = Path.GetFileNameWithoutExtension(oldFileName) + " (" + (nameCount++).ToString() + ")" + Path.GetExtension(oldFileName);
            }


            return newFileName;
        }

        public static List<WpfRenameEntry> ValidateName(List<WpfRenameEntry> renameEntries, UIObjects entries)
        {
            List<WpfRenameEntry> artificials = new List<WpfRenameEntry>();

            // Cast throws if any entry is not a WpfCloudEntry.
            WpfCloudEntry[] entryArray = entries.Cast<WpfCloudEntry>().ToArray();
            int pickerCreateId = 0;
            // Walking backwards lets Remove drop the current request without shifting the indices
            // still to be visited.
            for (int i = renameEntries.Count - 1; i >= 0; --i)
            {
                WpfRenameEntry renameEntry = renameEntries[i];
                // Requests without a CloudEntry are rejected outright.
                if (renameEntry.CloudEntry != null)
                {
                    pickerCreateId = renameEntry.CloudEntry.Picker.PickerCreatorId;
                }
                else
                {
                    artificials.Add(renameEntry);
                    renameEntries.Remove(renameEntry);
                    // This continue, and the one for invalid names, moves on to the next earlier
                    // entry once the current one is rejected.
                    continue;
                }

                //Determine whether the name is invalid or reserved.
                bool exceptionFlag = (renameEntry.InputName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) || FilesOpUtils.IsReservedName(renameEntry.InputName);
                if (exceptionFlag)
                {
                    artificials.Add(renameEntry);
                    renameEntries.Remove(renameEntry);
                    continue;
                }
                // A name clashing case-insensitively with any other entry is rejected. Matching
                // its own entry rejects it only for the two listed picker creator ids.
                foreach (WpfCloudEntry entry in entryArray)
                {
                    if (renameEntry.CloudEntry != entry)
                    {
                        if (!string.Equals(entry.Entry == null ? entry.Name : entry.Entry.Name, renameEntry.InputName, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        else
                        {
                            artificials.Add(renameEntry);
                            renameEntries.Remove(renameEntry);
                            break;
                        }
                    }
                    else
                    {
                        if (pickerCreateId == 6 || pickerCreateId == 38)
                        {
                            if (string.Equals(entry.Name, renameEntry.InputName, StringComparison.OrdinalIgnoreCase))
                            {
                                artificials.Add(renameEntry);
                                renameEntries.Remove(renameEntry);
                                break;
                            }
                        }
                    }
                }
            }

            return artificials;
        }

        public static void ShowProperties(List<IShellItem> shellItemList)
        {
            IntPtr AbsolutePidl = IntPtr.Zero;
            object iShellItemResult = null;
            Guid iShellItemGuid = new Guid("{000214E6-0000-0000-C000-000000000046}");
            IntPtr[] pIDLRel = new IntPtr[shellItemList.Count];
            // Unmanaged array with one pointer-sized slot per item, filled with the child ID lists
            // from SHBindToParent.
            IntPtr aIDLOffset = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IntPtr)) * shellItemList.Count);

            for (int i = 0; i < shellItemList.Count; ++i)
            {
                // Releases the parent bound in the previous pass, so after the loop only the last
                // item's parent is still held.
                if (iShellItemResult != null)
                {
                    Marshal.ReleaseComObject(iShellItemResult);
                }

                NativeMethods.SHGetIDListFromObject(shellItemList[i], out pIDLRel[i]);
                NativeMethods.SHBindToParent(pIDLRel[i], ref iShellItemGuid, out iShellItemResult, out AbsolutePidl);  // 获取当前选中项的容器
                // Item i is written at byte offset i times the pointer size, so with 8-byte
                // pointers item 2 lands at offset 16.
                Marshal.WriteIntPtr(aIDLOffset, i * Marshal.SizeOf(typeof(IntPtr)), AbsolutePidl);
            }

            IntPtr pidlParent;
            // The last bound parent's ID list serves as the common parent for every child in the
            // data object.
            NativeMethods.SHGetIDListFromObject(iShellItemResult, out pidlParent); //获取容器的IDLIST                
            System.Runtime.InteropServices.ComTypes.IDataObject DataObject;
            NativeMethods.SHCreateDataObject(pidlParent, shellItemList.Count, aIDLOffset, (IntPtr)0, new Guid("0000010e-0000-0000-C000-000000000046"), out DataObject); //创建FILE的集合
            NativeMethods.SHMultiFileProperties(DataObject, 0);

            // Frees the parent ID list, releases the last parent, then frees each item's ID list
            // and the pointer array; the child pointers in the array are not freed on their own.
            NativeMethods.ILFree(pidlParent);
            Marshal.ReleaseComObject(iShellItemResult);
            for (int i = 0; i < shellItemList.Count; ++i)
            {
                NativeMethods.ILFree(pIDLRel[i]);
            }
            Marshal.FreeHGlobal(aIDLOffset);
        }
    }

}
