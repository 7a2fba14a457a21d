/*
 * Extension methods on BGTEntries add or remove arrays of entries, copy one collection into
 * another and sort a collection in place. Sort builds a new BGTEntryComparer from the tool type
 * each time, so direction toggles made through Reverse on another comparer never reach it. The
 * comparer has two ordering paths: the non-generic Compare follows the chosen property and
 * direction flags, while the IComparer<IBGTEntry> path uses a fixed order. IntPtrExtension reads a
 * pointer-sized value as integers and offsets it by bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalroVel.Model;
using System.Security.Cryptography;
using System.Windows;

namespace GalroVel.CommonUtils
{
    public static class BGTExtension
    {
        /// <summary>
        /// Adds entries one at a time in array order; an empty array does nothing and a null array
        /// throws when enumerated.
        /// </summary>
        public static void Add(this BGTEntries currentEntries, IBGTEntry[] entries)
        {
            foreach (var subEntry in entries)
                currentEntries.Add(subEntry);
        }

        public static void Remove(this BGTEntries currentEntries, IBGTEntry[] entries)
        {
            foreach (var subEntry in entries)
                currentEntries.Remove(subEntry);
        }

        /// <summary>
        /// Snapshots the source into an array before adding, so the destination is appended to
        /// rather than cleared. Copying a collection into itself doubles its entries instead of
        /// failing mid-enumeration.
        /// </summary>
        public static void CopyFrom(this BGTEntries destEntries, BGTEntries sourEntries)
        {
            IBGTEntry[] subEntries = new IBGTEntry[sourEntries.Count];
            sourEntries.CopyTo(subEntries, 0);
            destEntries.Add(subEntries);
        }
        
        /// <summary>
        /// OrderBy works on a separate sorted list, and the loop then rearranges the live
        /// collection with Move rather than rebuilding it.
        /// </summary>
        public static void Sort(this BGTEntries bGTEntries, BGToolType type)
        {
            var sortedEntries = bGTEntries.OrderBy(v => v, new BGTEntryComparer(type)).ToList();

            for (int i = 0; i < sortedEntries.Count(); i++)
            {
                // After step i the first i+1 slots are final. Example: [C,A,B] sorted to [A,B,C]
                // gives Move(1,0) → [A,C,B], then Move(2,1) → [A,B,C], then Move(2,2), which
                // leaves C in place.
                bGTEntries.Move(bGTEntries.IndexOf(sortedEntries[i]), i);
            }
        }
    }

    /// <summary>
    /// Orders BaseBGTFile entries by one SortProperty with a separate direction flag per property,
    /// optionally grouping by GroupIndex first.
    /// </summary>
    public class BGTEntryComparer : IComparer<IBGTEntry>, System.Collections.IComparer
    {
        /// <summary>
        /// The property the non-generic Compare sorts on; Reverse toggles the flag belonging to it.
        /// </summary>
        private SortProperty _current;
        private bool _isAscendingSort_Name;
        private bool _isAscendingSort_Size;
        private bool _isAscendingSort_FullPath;
        private bool _isAscendingSort_LastAccessDate;

        /// <summary>
        /// Set only by the constructor, for the two dedup tool types.
        /// </summary>
        private bool _isGroupByIndex;
        private bool _isAscendingSort_RelativePath;

        /// <summary>
        /// Starts ascending on every property, keyed on LastAccessDate, or on RelativePath with
        /// grouping for Deduper and CannedDeduper.
        /// </summary>
        public BGTEntryComparer(BGToolType type)
        {
            _current = SortProperty.LastAccessDate;
            _isAscendingSort_Name = true;
            _isAscendingSort_Size = true;
            _isAscendingSort_FullPath = true;
            _isAscendingSort_LastAccessDate = true;
            _isAscendingSort_RelativePath = true;

            if (type == BGToolType.Deduper || type == BGToolType.CannedDeduper)
            {
                _isGroupByIndex = true;
                _current = SortProperty.RelativePath;
            }
        }

        public SortProperty CurrentSortProperty
        {
            get
            {
                return _current;
            }
            set
            {
                _current = value;
            }
        }

        /// <summary>
        /// LastAccessDate and LastModifiyTime share one flag, so reversing either one reverses
        /// both. Any other property leaves every flag unchanged.
        /// </summary>
        public void Reverse()
        {
            if (_current == SortProperty.LastAccessDate || _current== SortProperty.LastModifiyTime)
            {
                _isAscendingSort_LastAccessDate = !_isAscendingSort_LastAccessDate;
                return;
            }

            if (_current == SortProperty.FullPath)
            {
                _isAscendingSort_FullPath = !_isAscendingSort_FullPath;
                return;
            }

            if (_current == SortProperty.Name)
            {
                _isAscendingSort_Name = !_isAscendingSort_Name;
                return;
            }

            if (_current == SortProperty.Size)
            {
                _isAscendingSort_Size = !_isAscendingSort_Size;
                return;
            }

            if (_current == SortProperty.RelativePath)
            {
                _isAscendingSort_RelativePath = !_isAscendingSort_RelativePath;
            }
        }

        /// <summary>
        /// Returns 0 when either argument is not a BaseBGTFile, treating such pairs as equal.
        /// </summary>
        public virtual int Compare(object x, object y)
        {
            BaseBGTFile a = x as BaseBGTFile;
            BaseBGTFile b = y as BaseBGTFile;

            if (a == null || b == null)
                return 0;

            // Grouping applies only when neither item is Ignored. Group order follows the
            // Size direction flag, so reversing a Size sort also flips the group order.
            if (_isGroupByIndex && !a.Ignored && !b.Ignored)
            {
                //compare group index first
                if (a.GroupIndex > b.GroupIndex)
                {
                    if (!_isAscendingSort_Size)
                        return -1;
                    else
                        return 1;
                }
                else if (a.GroupIndex < b.GroupIndex)
                {
                    // If the group indexes are equal and the property is Size, the code below
                    // replaces _current with FullPath. That change remains for later comparisons
                    // and for Reverse.
                    if (!_isAscendingSort_Size)
                        return 1;
                    else
                        return -1;
                }
                else if (_current == SortProperty.Size)
                    _current = SortProperty.FullPath;
            }

            // Uses the LastAccessDate direction flag. If either time is null or both are equal,
            // control falls through to the FullPath tie-break at the end.
            if (_current== SortProperty.LastModifiyTime)
            {
                if (a.LastModifiyTime != null &&
                    a.LastModifiyTime != null &&
                    b.LastModifiyTime != null &&
                    b.LastModifiyTime != null)
                {
                    DateTime? valueA = a.LastModifiyTime;
                    DateTime? valueB = b.LastModifiyTime;

                    int orderValue = DateTime.Compare(valueA.Value, valueB.Value);
                    if (orderValue != 0)
                    {
                        if (!_isAscendingSort_LastAccessDate)
                            return -orderValue;
                        else
                            return orderValue;
                    }
                }
            }
            else if (_current == SortProperty.LastAccessDate || _current == SortProperty.LastModifiyTime)
            {
                // A null date on either side skips this key and goes straight to the FullPath
                // tie-break.
                if (a.LastAccessDate != null &&
                    b.LastAccessDate != null)
                {
                    DateTime? valueA = a.LastAccessDate;
                    DateTime? valueB = b.LastAccessDate;

                    int orderValue = DateTime.Compare(valueA.Value, valueB.Value);
                    if (orderValue != 0)
                    {
                        if (!_isAscendingSort_LastAccessDate)
                            return -orderValue;
                        else
                            return orderValue;
                    }
                }
            }
            else if (_current == SortProperty.FullPath)
            {
                int orderValue = a.FullPath.CompareTo(b.FullPath);
                if (orderValue != 0)
                {
                    if (!_isAscendingSort_FullPath)
                        return -orderValue;
                    else
                        return orderValue;
                }
            }
            else if (_current == SortProperty.RelativePath)
            {
                int orderValue = a.RelativePath.CompareTo(b.RelativePath);
                if (orderValue != 0)
                {
                    if (!_isAscendingSort_RelativePath)
                        return -orderValue;
                    else
                        return orderValue;
                }
            }
            else if (_current == SortProperty.Name)
            {
                // Name is the only key compared through NativeMethods.StrCmpLogical; the other
                // string keys use CompareTo.
                int orderValue = NativeMethods.StrCmpLogical(a.Name, b.Name);
                if (orderValue != 0)
                {
                    if (!_isAscendingSort_Name)
                        return -orderValue;
                    else
                        return orderValue;
                }
            }
            else if (_current == SortProperty.Size)
            {
                int orderValue = a.Size.CompareTo(b.Size);
                if (orderValue != 0)
                {
                    if (!_isAscendingSort_Size)
                        return -orderValue;
                    else
                        return orderValue;
                }
            }

            // The final tie-break ignores every direction flag and is always descending. Example:
            // FullPath "b" against "a" returns -1, so "b" comes first.
            if (a.FullPath.CompareTo(b.FullPath) > 0)
                return -1;
            else if (a.FullPath.CompareTo(b.FullPath) < 0)
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// Used by Sort. Group indexes always ascend here, even for Ignored entries, and
        /// LastAccessDate always ascends. Only the FullPath and RelativePath flags apply, and only
        /// in grouping mode.
        /// </summary>
        int IComparer<IBGTEntry>.Compare(IBGTEntry x, IBGTEntry y)
        {
            BaseBGTFile a = x as BaseBGTFile;
            BaseBGTFile b = y as BaseBGTFile;

            if (a == null || b == null)
                return 0;

            if (_isGroupByIndex)
            {
                //compare group index first
                if (a.GroupIndex > b.GroupIndex)
                {
                    return 1;
                }
                else if (a.GroupIndex < b.GroupIndex)
                {
                    return -1;
                }

                if (_current == SortProperty.FullPath)
                {
                    int orderValue = a.FullPath.CompareTo(b.FullPath);
                    if (orderValue != 0)
                    {
                        if (!_isAscendingSort_FullPath)
                            return -orderValue;
                        else
                            return orderValue;
                    }
                }
                else if (_current == SortProperty.RelativePath)
                {
                    int orderValue = a.RelativePath.CompareTo(b.RelativePath);
                    if (orderValue != 0)
                    {
                        if (!_isAscendingSort_RelativePath)
                            return -orderValue;
                        else
                            return orderValue;
                    }
                }
            }

            // Nullable.Compare places a null date before any value. Two nulls are equal and fall
            // through to the path comparison.
            int order = Nullable.Compare(a.LastAccessDate, b.LastAccessDate);
            if (order != 0)
                return order;

            // Unlike the non-generic tie-break, this one is ascending and uses StrCmpLogical.
            return NativeMethods.StrCmpLogical(a.FullPath, b.FullPath);
        }
    }

    public static class IntPtrExtension
    {
        public unsafe static int ToIntUnsafe(this IntPtr value)
        {
            // The cast keeps only the low 32 bits of a 64-bit pointer.
            return (int)value.ToPointer();
        }

        public unsafe static short ToShortUnsafe(this IntPtr value)
        {
            // Keeps only the low 16 bits of the pointer value.
            return (short)value.ToPointer();
        }

        public unsafe static IntPtr Offset(this IntPtr value, int offset)
        {
            // The offset counts bytes, because the arithmetic is done on a byte pointer, and it
            // may be negative.
            return new IntPtr((byte*)value.ToPointer() + offset);
        }

        public unsafe static short LOWORD(this IntPtr value)
        {
            // Truncates to the low 16 bits as a signed value, so 0x0001FFFF gives -1.
            return (short)((int)value.ToPointer());
        }

        public unsafe static short HIWORD(this IntPtr value)
        {
            // Shifts bits 16 to 31 down into a signed short, so 0x00020001 gives 2.
            return (short)(((int)value.ToPointer()) >> 16);
        }
    }
}
