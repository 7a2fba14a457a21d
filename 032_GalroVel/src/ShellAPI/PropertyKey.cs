/*
 * Mirrors the shell PROPERTYKEY pair of a format GUID followed by a property id, keeping the
 * fields in that order for layout. The three static keys share one format GUID, differ only by id,
 * and are rebuilt on each access.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace ShellAPI
{
    public struct PropertyKey
    {
        private readonly Guid fmtid;
        private readonly uint pid;

        private PropertyKey(Guid fmtid, uint pid)
        {
            this.fmtid = fmtid;
            this.pid = pid;
        }
        public static PropertyKey DateCreated => new PropertyKey(new Guid("B725F130-47EF-101A-A5F1-02608C9EEBAC"), 15);
        public static PropertyKey DateModified => new PropertyKey(new Guid("B725F130-47EF-101A-A5F1-02608C9EEBAC"), 14);
        public static PropertyKey Size => new PropertyKey(new Guid("B725F130-47EF-101A-A5F1-02608C9EEBAC"), 12);
    }
}
