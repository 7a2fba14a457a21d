/*
 * Every host-side pointer these tests build comes from one 64 KB block, handed out front to back
 * by HostBlock and never given back, so the allocations of all tests in the process add up.
 * NativeObject puts a GCHandle of a managed object into one of these slots, which is how a test
 * hands the glue a host object and later checks what the glue stored there. Pane and Manager pick
 * each version's callback or notification manager from a string, and each theory runs the same
 * checks once per version. Manager methods are called by name through Call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CloudStoragePicker;
using GlueHostExample;
using Xunit;

namespace DrateNex.Tests
{
    /// <summary>
    /// The glue driven as a 64-bit host drives it: the host's window handle, the native lists it makes
    /// and its providers sit in a block mapped above 4 GB where the machine allows it, so that a
    /// pointer cut to 32 bits points elsewhere (the lists and preview data the glue allocates come
    /// from the C heap, above 4 GB here too).
    /// </summary>
    public unsafe class WholePointerTests
    {
        [DllImport("libc")]
        static extern IntPtr mmap(IntPtr address, UIntPtr length, int protection, int flags, int fd, IntPtr offset);

        /// <summary>
        /// 65536 bytes, that is 8192 slots of 8 bytes on a 64-bit process; all HostBlock calls in
        /// the class must fit in it together.
        /// </summary>
        const int BlockSize = 1 << 16;
        static readonly IntPtr block = MapHighBlock();
        /// <summary>
        /// Byte offset of the next free slot in block; it only grows.
        /// </summary>
        static int used;

        /// <summary>
        /// Asks for the block at a fixed address above 4 GB; with MAP_FIXED_NOREPLACE the kernel
        /// fails rather than replace a mapping already there, and mmap then returns -1. On failure,
        /// on 32-bit or off Unix it falls back to AllocHGlobal, whose address may lie below 4 GB,
        /// and the tests then no longer show that pointers are kept whole.
        /// </summary>
        static IntPtr MapHighBlock()
        {
            if (IntPtr.Size == 8 && Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // PROT_READ | PROT_WRITE; MAP_PRIVATE | MAP_ANONYMOUS | MAP_FIXED_NOREPLACE.
                IntPtr p = mmap(new IntPtr(0x6e5a12340000), (UIntPtr)BlockSize, 3, 0x22 | 0x100000, -1, IntPtr.Zero);
                if (p != new IntPtr(-1))
                    return p;
            }
            return Marshal.AllocHGlobal(BlockSize);
        }

        /// <summary>
        /// Returns the next slots pointer-sized slots, zeroed because AllocHGlobal memory is not:
        /// with slots 2 on a 64-bit process it returns block + used and moves used on by 16.
        /// </summary>
        static IntPtr HostBlock(int slots)
        {
            IntPtr p = block + used;
            used += slots * IntPtr.Size;
            for (int i = 0; i < slots; i++)
                Marshal.WriteIntPtr(p, i * IntPtr.Size, IntPtr.Zero);
            return p;
        }

        static HostWindow HighWindow()
        {
            // The slot's own address becomes the window handle, so the handle is a high value
            // whenever the mapping worked.
            return new HostWindow(HostBlock(1));
        }

        /// <summary>A native object of the host whose slot (in pointers) holds a GCHandle of target.</summary>
        static IntPtr NativeObject(object target, int slot)
        {
            // Reserves slot + 1 slots so that index slot exists: slot 2 on a 64-bit process takes
            // 24 bytes and puts the handle at offset 16. The GCHandle is not freed here, so target
            // stays reachable for the rest of the run.
            IntPtr p = HostBlock(slot + 1);
            Marshal.WriteIntPtr(p, slot * IntPtr.Size, GCHandle.ToIntPtr(GCHandle.Alloc(target)));
            return p;
        }

        /// <summary>The pane's two list calls of each version's callback: add button, and convert a host list.</summary>
        static Tuple<Action<DownloadList>, Action<DownloadList, IntPtr>> Pane(string version, IntPtr window)
        {
            // V215, V220 and V240 take the raw handle, the rest an HWND__ pointer. Each c is typed
            // as its version's interface so the calls bind to that interface, and default passes
            // the zero value as the operation. Any name not listed, PaneUI included, gets the
            // unversioned WpfCallback.
            var hwnd = (HWND__*)window;
            switch (version)
            {
                case "V215": { CloudStoragePicker.V215.WPFUI.IWpfCallback c = new WpfCallbackV215(window); return Tuple.Create<Action<DownloadList>, Action<DownloadList, IntPtr>>(l => c.OnFilePaneAddButton(default, l), c.OnActionConvertFilePaneDownloadList); }
                case "V220": { CloudStoragePicker.V220.WPFUI.IWpfCallback c = new WpfCallbackV220(window); return Tuple.Create<Action<DownloadList>, Action<DownloadList, IntPtr>>(l => c.OnFilePaneAddButton(default, l), c.OnActionConvertFilePaneDownloadList); }
                case "V225": { CloudStoragePicker.V225.WPFUI.IWpfCallback c = new WpfCallbackV225(hwnd); return Tuple.Create<Action<DownloadList>, Action<DownloadList, IntPtr>>(l => c.OnFilePaneAddButton(default, l), c.OnActionConvertFilePaneDownloadList); }
                case "V230": { CloudStoragePicker.V230.WPFUI.IWpfCallback c = new WpfCallbackV230(hwnd); return Tuple.Create<Action<DownloadList>, Action<DownloadList, IntPtr>>(l => c.OnFilePaneAddButton(default, l), c.OnActionConvertFilePaneDownloadList); }
                case "V240": { CloudStoragePicker.V240.WPFUI.IWpfCallback c = new MiveRa.WpfCallbackV240(window); return Tuple.Create<Action<DownloadList>, Action<DownloadList, IntPtr>>(l => c.OnFilePaneAddButton(default, l), c.OnActionConvertFilePaneDownloadList); }
                case "V250": { CloudStoragePickerPaneUI.V250.WPFUI.IWpfCallback c = new WpfCallbackV250(hwnd); return Tuple.Create<Action<DownloadList>, Action<DownloadList, IntPtr>>(l => c.OnFilePaneAddButton(default, l), c.OnActionConvertFilePaneDownloadList); }
                case "V260": { CloudStoragePickerPaneUI.V260.WPFUI.IWpfCallback c = new WpfCallbackV260(hwnd); return Tuple.Create<Action<DownloadList>, Action<DownloadList, IntPtr>>(l => c.OnFilePaneAddButton(default, l), c.OnActionConvertFilePaneDownloadList); }
                default: { CloudStoragePickerPaneUI.WPFUI.IWpfCallback c = new WpfCallback(hwnd); return Tuple.Create<Action<DownloadList>, Action<DownloadList, IntPtr>>(l => c.OnFilePaneAddButton(default, l), c.OnActionConvertFilePaneDownloadList); }
            }
        }

        [Theory]
        [InlineData("V215")]
        [InlineData("V220")]
        [InlineData("V225")]
        [InlineData("V230")]
        [InlineData("V240")]
        [InlineData("V250")]
        [InlineData("V260")]
        [InlineData("PaneUI")]
        public void PaneCallbackHandsAndFillsListsThroughWholePointers(string version)
        {
            HostWindow window = HighWindow();
            // V215 hands the host the whole native list object, the others its WXFDownloadList4 part.
            window.ListHandleSlot = version == "V215" ? 2 : 1;
            var pane = Pane(version, window.Handle);
            var handed = new DownloadList();
            var filled = new DownloadList();
            // The slot at ListHandleSlot starts out holding a handle to null; after the convert
            // call, the handle found in that same slot must resolve to filled.
            IntPtr hostList = NativeObject(null, window.ListHandleSlot);

            pane.Item1(handed);
            pane.Item2(filled, hostList);

            // For every version the add-button call sends 9943 with the list itself as the fourth
            // item.
            Assert.Equal(9943u, window.Commands[0].Item1);
            Assert.Same(handed, window.Commands[0].Item4);
            Assert.Same(filled, GCHandle.FromIntPtr(Marshal.ReadIntPtr(hostList, window.ListHandleSlot * IntPtr.Size)).Target);
        }

        [Fact]
        public void PreviewSaveDataReachesTheHostWhole()
        {
            HostWindow window = HighWindow();
            // The host copies the previewed file's id out of the marshalled block.
            window.Readers[12095] = p => Marshal.PtrToStringUni(Marshal.ReadIntPtr(p));
            CloudStoragePicker.V225.WPFUI.IWpfCallback v225 = new WpfCallbackV225((HWND__*)window.Handle);
            CloudStoragePicker.V230.WPFUI.IWpfCallback v230 = new WpfCallbackV230((HWND__*)window.Handle);

            // Each version takes its own PreviewSaveData type. The test expects the string the
            // reader copies out of the marshalled block to appear as each command's fourth item,
            // in call order.
            v225.OnSavePreviewChanges(new CloudStoragePicker.V225.WPFUI.PreviewSaveData { fileId = "entry-225" });
            v230.OnSavePreviewChanges(new CloudStoragePicker.V230.WPFUI.PreviewSaveData { fileId = "entry-230" });

            Assert.Equal(new object[] { "entry-225", "entry-230" }, new[] { window.Commands[0].Item4, window.Commands[1].Item4 });
        }

        /// <summary>The host's provider behind a native provider object: a name and a type.</summary>
        sealed class HostProvider : EldaRex.INotificationSvcProvider
        {
            /// <summary>
            /// Only ProviderType and Name carry data, with ID and both descriptions taken from
            /// them; every other member returns a fixed empty or false value.
            /// </summary>
            public HostProvider(int type, string name) { ProviderType = type; Name = name; }
            public int ProviderType { get; }
            public string Name { get; }
            public string ShortDescription => Name;
            public string LongDescription => Name;
            public object Icon => null;
            public int ID => ProviderType;
            public int MaximumMessageLength => 0;
            public bool IsAuthorized() => false;
            public bool Authorize() => false;
            public bool HasGroup() => false;
            public List<string> GetGroupList() => new List<string>();
            public List<string> GetContactList() => new List<string>();
            public bool IsSupportSmartShare() => false;
            public bool SupportShare() => false;
            public bool Share(string filePath, string uri, string message, string groupId, List<string> contactList) => false;
        }

        static object Manager(string version, HWND__* parent, EldaRex.IWzNotificationSvcProvider** providers, uint count)
        {
            // Only V260 takes its parent and provider array as IntPtr; the default case serves
            // V260 and any other name.
            switch (version)
            {
                case "V215": return new MiveRa.WpfNotificationManagerV215(parent, providers, count);
                case "V220": return new WpfNotificationManagerV220(parent, providers, count);
                case "V225": return new WpfNotificationManagerV225(parent, providers, count);
                case "V230": return new WpfNotificationManagerV230(parent, providers, count);
                case "V240": return new WpfNotificationManagerV240(parent, providers, count);
                case "V250": return new WpfNotificationManagerV250(parent, providers, count);
                case "PaneUI": return new MiveRa.WpfNotificationManager(parent, providers, count);
                default: return new WpfNotificationManagerV260((IntPtr)parent, (IntPtr)providers, count);
            }
        }

        static object Call(object o, string member)
        {
            // Finds a public parameterless method by name; if there is none, GetMethod returns
            // null and the call throws NullReferenceException.
            return o.GetType().GetMethod(member, Type.EmptyTypes).Invoke(o, null);
        }

        [Theory]
        [InlineData("V215")]
        [InlineData("V220")]
        [InlineData("V225")]
        [InlineData("V230")]
        [InlineData("V240")]
        [InlineData("V250")]
        [InlineData("V260")]
        [InlineData("PaneUI")]
        public void NotificationManagerKeepsTheHostsProvidersWhole(string version)
        {
            HostWindow window = HighWindow();
            IntPtr chat = NativeObject(new HostProvider(1, "Chat"), 1);
            IntPtr social = NativeObject(new HostProvider(2, "Social"), 1);
            // A two-entry array of whole pointers, with Chat at offset 0 and Social at offset 8 on
            // a 64-bit process; each provider's GCHandle sits in slot 1 of its own object.
            IntPtr providers = HostBlock(2);
            Marshal.WriteIntPtr(providers, 0, chat);
            Marshal.WriteIntPtr(providers, IntPtr.Size, social);
            object manager = Manager(version, (HWND__*)window.Handle, (EldaRex.IWzNotificationSvcProvider**)providers, 2);

            // Each Catch call is followed by EnumProvidersReset before EnumProvider, the order
            // this test keeps; after CatchSocialMediaProviders the first provider enumerated is
            // Social.
            Assert.True((bool)Call(manager, "CatchSocialMediaProviders"));
            Call(manager, "EnumProvidersReset");
            Assert.True((bool)Call(manager, "EnumProvider"));
            Assert.Equal("Social", Call(manager, "GetName"));
            Call(manager, "SetupShareErrorInfo");
            // The third item must equal the full address of the Social provider's native object,
            // so a pointer cut to 32 bits would not match.
            Assert.Equal(Tuple.Create(9962u, (long)social), Tuple.Create(window.Commands[0].Item1, window.Commands[0].Item3));

            Assert.True((bool)Call(manager, "CatchIMProviders"));
            Call(manager, "EnumProvidersReset");
            Call(manager, "EnumProvider");
            Assert.Equal("Chat", Call(manager, "GetName"));
        }
    }
}
