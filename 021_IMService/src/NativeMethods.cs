/*
 * Declares Windows DNS API calls for SRV lookups: DnsQuery returns a linked list of records read
 * through DNS_RECORD_SRV, whose next field chains them, and that list is released with
 * DnsRecordListFree and the DnsFreeRecordList free type.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace IMService
{
    internal static class NativeMethods
    {

        //https://docs.microsoft.com/en-us/windows/win32/api/windns/nf-windns-dnsfreerecordlist
        public const short DNS_TYPE_SRV = 33;

        public const int DNS_QUERY_STANDARD = 0x00000000;
        public const int DNS_QUERY_TREAT_AS_FQDN = 0x00001000;


        /// <summary>
        /// A zero return means success; only then does queryResultsSet point to a record list.
        /// </summary>
        [DllImport("Dnsapi.dll", EntryPoint = "DnsQuery_W", CharSet = CharSet.Unicode)]
        public static extern IntPtr DnsQuery(string name, short type, int options, IntPtr extra, out IntPtr queryResultsSet, IntPtr reserved);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DNS_RECORD_SRV
        {
            /// <summary>
            /// Zero marks the last record in the list.
            /// </summary>
            public IntPtr next;
            public IntPtr name;
            public short type;
            public short dataLength;
            public int flags;
            public int ttl;
            public int reserved;
            public IntPtr nameTarget;
            public short priority;
            public short weight;
            public short port;
            public short pad;
        }

        public const int DnsFreeRecordList = 1;

        [DllImport("Dnsapi.dll", CharSet = CharSet.Unicode, SetLastError = false)]
        public static extern void DnsRecordListFree(IntPtr recordList, int freeType);

    }
}
