using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace CloudStoragePicker
{
    /// <summary>
    /// What the panes do with picker entries beyond one entry's own calls. Partial, so each part
    /// can declare what it adds.
    /// </summary>
    public static partial class PickerEntryExtension
    {
        /// <summary>
        /// The entry's readable path: the display names from its place's root down to it,
        /// separated by '\' (for example "Google Drive\Docs\a.txt").
        /// </summary>
        public static string GenerateReadblePath(this IPickerEntry entry)
        {
            var names = new List<string>();
            for (var e = entry; e != null; e = e.Parent)
                names.Add(string.IsNullOrEmpty(e.DisplayName) ? e.Name : e.DisplayName);
            names.Reverse();
            return string.Join(Path.DirectorySeparatorChar.ToString(), names);
        }

        /// <summary>
        /// Moves the entries to the recycle bin (or, when moveToRecycleBin is false, deletes them)
        /// one after another; the task ends with the first failure.
        /// </summary>
        public static Task MoveEntriesToRecycleBin(IPickerEntry[] entries, IntPtr owner, bool moveToRecycleBin)
        {
            Task chain = Task.Factory.CompletedTask();
            foreach (var entry in entries)
            {
                var current = entry;
                chain = chain.ContinueWith(t =>
                {
                    if (t.IsFaulted || t.IsCanceled)
                        return t;
                    return moveToRecycleBin ? current.MoveToRecycleBin(owner) : current.Delete();
                }).Unwrap();
            }
            return chain;
        }
    }
}
