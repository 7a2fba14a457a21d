/*
 * Checks what the glue's callbacks send a HostWindow and how the glue keeps a registered native
 * callback. Each window gets its own handle from a static counter. Every message a pane, ribbon or
 * picker sends lands in window.Commands as a tuple of the number, two numeric arguments and the
 * object handed over, and window.Replies sets what a sent number gets back. Private state is read
 * by reflection through Field. The last test round-trips an exception through BinaryFormatter.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using CloudStoragePicker;
using CloudStoragePicker.WPFUI;
using GlueHostExample;
using Microsoft.Win32;
using Xunit;

namespace DrateNex.Tests
{
    public unsafe class GlueTests
    {
        /// <summary>
        /// Shared by all tests here; the pre-increment in NewWindow makes the first handle 0x20001
        /// and the next 0x20002, so no two windows made in this class share one.
        /// </summary>
        static int nextWindow = 0x20000;

        static HostWindow NewWindow()
        {
            return new HostWindow(new IntPtr(++nextWindow));
        }

        /// <summary>
        /// Searches the runtime type's own fields only, so a private field declared on a base class
        /// comes back null and the IsPointer check throws; hence _callback is read through
        /// typeof(Picker) below. Ordinary fields return boxed.
        /// </summary>
        static object Field(object o, string name)
        {
            FieldInfo field = o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
            if (!field.FieldType.IsPointer)
                return field.GetValue(o);
            // A pointer field read by IL (Mono's reflection boxes pointer fields wrongly).
            var read = new DynamicMethod("read", typeof(IntPtr), new[] { typeof(object) }, o.GetType(), true);
            // The dynamic method is attached to the object's type with visibility checks skipped,
            // so its IL may load a private field; Castclass is needed because the argument arrives
            // typed as object.
            ILGenerator il = read.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Castclass, o.GetType());
            il.Emit(OpCodes.Ldfld, field);
            // Conv_I turns the pointer into a native int to match the IntPtr return, so the
            // asserts can compare it with IntPtr.Zero or a cast pointer.
            il.Emit(OpCodes.Conv_I);
            il.Emit(OpCodes.Ret);
            return (IntPtr)read.Invoke(null, new[] { o });
        }

        /// <summary>
        /// Lays out the native callback block: a null pointer in the first slot, then the version
        /// as an int at byte 8 on a 64-bit process or byte 4 on a 32-bit one; later bytes are left
        /// unwritten. Callers free it with FreeHGlobal.
        /// </summary>
        static EldaRexCloudCallback* NativeCloudCallback(int version)
        {
            var p = (byte*)Marshal.AllocHGlobal(sizeof(EldaRexCloudCallback));
            *(IntPtr*)p = IntPtr.Zero;
            *(int*)(p + sizeof(void*)) = version;
            return (EldaRexCloudCallback*)p;
        }

        [Fact]
        public void CloudCallbackRegisteredGoesToThePickerAndMutesAndRestores()
        {
            EldaRexCloudCallback* native = NativeCloudCallback(5);
            var callback = new EldaRex.CloudCallback();
            callback.Register(native);
            string root = @"Software\DrateNexTests\" + Guid.NewGuid().ToString("N");
            var picker = CloudStoragePicker.RALMETIA.GoogleDrive.PickerFactory.Create(
                Registry.CurrentUser.CreateSubKey(root + @"\Account"), Registry.CurrentUser.CreateSubKey(root + @"\Global"),
                callback, 7, "GOOGLEDRIVE", 64, false, 0);
            // Removed right after Create; false means no exception is thrown if the tree is
            // already gone.
            Registry.CurrentUser.DeleteSubKeyTree(root, false);

            Assert.Same(callback, typeof(CloudStoragePicker.RALMETIA.Picker).GetField("_callback", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(picker));
            // Version 5 speaks the WXF API 4 and 5, not 11.
            Assert.Equal(new object[] { true, true, false }, new[] { Field(callback, "v4_"), Field(callback, "v5_"), Field(callback, "v11_") });

            // The order matters: RestoreCallback is checked after ClearCallback, and the pointer
            // it brings back must be the one passed to Register.
            callback.ClearCallback();
            Assert.Equal(IntPtr.Zero, Field(callback, "callback_"));
            callback.RestoreCallback();
            Assert.Equal((IntPtr)native, Field(callback, "callback_"));
            callback.Unregister();
            Assert.Equal(IntPtr.Zero, Field(callback, "callback_"));
            // Freed only after Unregister has cleared callback_, so the callback no longer holds
            // the block's address when it is released.
            Marshal.FreeHGlobal((IntPtr)native);
        }

        [Fact]
        public void PaneHandsTheHostAListAndReadsItsReplies()
        {
            HostWindow window = NewWindow();
            var pane = new WpfCallback((HWND__*)window.Handle);
            var list = new DownloadList(new DownloadItem(null, null, "/a.txt"));

            pane.OnFilePaneAddButton(MenuItemOperation.RENAME, list);
            // RENAME reaches the host as 3 in the second item, and the list goes over as the same
            // object, not a copy.
            Assert.Equal(Tuple.Create(9943u, 3u), Tuple.Create(window.Commands[0].Item1, window.Commands[0].Item2));
            Assert.Same(list, window.Commands[0].Item4);

            // 9941 answers 0 for yes; 9969 answers 1 for yes.
            window.Replies[9941] = 1;
            Assert.False(pane.OnFilePaneOpenByQuickAccess(MenuItemOperation.AddButton, list));
            window.Replies[9969] = 1;
            Assert.True(pane.OnPaneCheckNotificationRestrictions(4));

            // The load-complete notice is posted: the host sees it from its message loop.
            pane.FilePaneLoadComplete();
            // Before Pump the notice is absent from Commands, so it was not sent synchronously; it
            // appears once the window's queue is pumped.
            Assert.DoesNotContain(window.Commands, c => c.Item1 == 12082);
            window.Pump();
            Assert.Contains(window.Commands, c => c.Item1 == 12082);
        }

        [Fact]
        public void V225ReadsTheHostsRepliesAsItsOtherBuildsDo()
        {
            HostWindow window = NewWindow();
            CloudStoragePicker.V225.WPFUI.IWpfCallback pane = new WpfCallbackV225((HWND__*)window.Handle);

            // 9969 answers 1 for yes; 12122 answers 0 for yes.
            window.Replies[9969] = 1;
            window.Replies[12122] = 1;
            Assert.True(pane.OnPaneCheckNotificationRestrictions(4));
            Assert.False(pane.IsScheduleDeletionSupport());
        }

        [Fact]
        public void V240HandsTheHostAMarshalledList()
        {
            HostWindow window = NewWindow();
            var pane = new MiveRa.WpfCallbackV240(window.Handle);
            var list = new DownloadList();

            pane.OnAddChangeScheduleDeletionExecute(list, false);
            pane.OnActionButtonStateChange(CloudStoragePicker.V240.WPFUI.ActionPaneButtonID.EncryptButton, true);

            Assert.Equal(12121u, window.Commands[0].Item1);
            Assert.Same(list, window.Commands[0].Item4);
            // The third item packs the button id in the upper bits and the true state as 1 in the
            // lowest: a button id of 3 would give 0x30001.
            Assert.Equal(Tuple.Create(9971u, ((long)CloudStoragePicker.V240.WPFUI.ActionPaneButtonID.EncryptButton << 16) | 1), Tuple.Create(window.Commands[1].Item1, window.Commands[1].Item3));
        }

        [Fact]
        public void WrittenMembersSendTheIdsOfTheOtherCopies()
        {
            HostWindow window = NewWindow();
            var v260 = new WpfCallbackV260((HWND__*)window.Handle);
            var v250 = new WpfCallbackV250((HWND__*)window.Handle);
            var list = new DownloadList();

            // Both callbacks send to the same window, so Commands holds their sends in call order:
            // indices 0 and 1 from v260, 2 from v250, 3 from RemoveDeletionScheduleEntry.
            v260.OnFilePaneAddButton(MenuItemOperation.REMOVE_MRU, list);
            v260.OnSetContextView(true, true);
            v250.OnSetContextView(false, true);
            window.Replies[12123] = 0;
            Assert.True(v260.RemoveDeletionScheduleEntry(list));

            Assert.Equal(Tuple.Create(9943u, 2u), Tuple.Create(window.Commands[0].Item1, window.Commands[0].Item2));
            Assert.Same(list, window.Commands[0].Item4);
            // The two OnSetContextView calls differ only in their first flag, which lands in the
            // low bit: 0x10001 for true, 0x10000 for false.
            Assert.Equal(Tuple.Create(9978u, 0x10001L), Tuple.Create(window.Commands[1].Item1, window.Commands[1].Item3));
            Assert.Equal(Tuple.Create(9978u, 0x10000L), Tuple.Create(window.Commands[2].Item1, window.Commands[2].Item3));
            Assert.Same(list, window.Commands[3].Item4);
        }

        [Fact]
        public void RibbonTabStopsReachTheParentSetOnly()
        {
            HostWindow window = NewWindow();
            var ribbon = new WzUXRibbonBase.WzUXRibbonCallback();
            // With no parent set, the call must not reach the window at all.
            ribbon.OnPaneTabStops(5, 7);
            Assert.Empty(window.Commands);
            ribbon.SetParent((HWND__*)window.Handle);
            ribbon.OnPaneTabStops(5, 7);
            // After SetParent the first argument arrives as the number and the second as the third
            // item.
            Assert.Equal(Tuple.Create(5u, 7L), Tuple.Create(window.Commands[0].Item1, window.Commands[0].Item3));
        }

        [Fact]
        public void ModuleLoadFailureKeepsItsNestedExceptionAcrossDomains()
        {
            var e = new b.ModuleLoadExceptionHandlerException("load", new InvalidOperationException("primary"), new ArgumentException("nested"));
            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            formatter.Serialize(stream, e);
            // Rewound so Deserialize starts at the first serialized byte.
            stream.Position = 0;
            var copy = (b.ModuleLoadExceptionHandlerException)formatter.Deserialize(stream);

            Assert.Equal("nested", copy.NestedException.Message);
            Assert.Contains("--- Start of nested exception ---", copy.ToString());
        }
    }
}
