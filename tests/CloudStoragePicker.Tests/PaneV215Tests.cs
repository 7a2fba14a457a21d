/*
 * Points the panes' global registry key at a fresh subkey under the current user for each test,
 * then checks the settings helpers read defaults, write values and read them back.
 * PickerRegeditOperation covers the file-pane flag, the recent-archive limits and the default
 * share services. PinManager lists and removes pins kept as numbered subkeys. The comparer test
 * feeds PickerEntryComparer proxy entries that answer only a name and a sort group. One test
 * checks which device names count as reserved.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using CloudStorageService;
using Microsoft.Win32;
using Xunit;

namespace CloudStoragePicker.Tests
{
    /// <summary>
    /// The settings the 2.15/2.20 panes keep in the registry (no WPF type): which places show on
    /// the file pane, how many recent archives the root page lists, the IM services last shared to.
    /// </summary>
    public class PaneV215Tests : IDisposable
    {
        /// <summary>
        /// HostApp.GlobalKey is static, so the value in force before the test is kept to be put
        /// back in Dispose.
        /// </summary>
        readonly string _oldGlobalKey = HostApp.GlobalKey;
        /// <summary>
        /// xUnit makes a new instance for each test, so each test writes under its own random
        /// subkey and never sees another test's values.
        /// </summary>
        readonly string _testKey = @"Software\CloudStoragePickerTests\" + Guid.NewGuid().ToString("N");

        public PaneV215Tests()
        {
            HostApp.GlobalKey = _testKey;
        }

        public void Dispose()
        {
            HostApp.GlobalKey = _oldGlobalKey;
            // Passing false makes the delete quiet when the test never created the key.
            Registry.CurrentUser.DeleteSubKeyTree(_testKey, false);
        }

        [Fact]
        public void AccountShowsOnFilePaneUntilHidden()
        {
            using (var account = Registry.CurrentUser.CreateSubKey(_testKey + @"\Accounts\1"))
            {
                // An account key with no value stored reads as shown on the file pane.
                Assert.True(PickerRegeditOperation.GetShowOnFilePane(account));
                PickerRegeditOperation.SetShowOnFilePane(false, account);
                Assert.False(PickerRegeditOperation.GetShowOnFilePane(account));
            }
        }

        [Fact]
        public void MaxRecentArchivesKeepDefaultsUntilSet()
        {
            // The ref arguments carry the defaults in; GetWPFMaxMRU changes only the ones it finds
            // stored.
            int landscape = 8, portrait = 4;
            PickerRegeditOperation.GetWPFMaxMRU(ref landscape, ref portrait, HostApp.GlobalKey);
            Assert.Equal(8, landscape);
            Assert.Equal(4, portrait);

            // Only the landscape value is written, so portrait keeps its default of 4.
            using (var key = Registry.CurrentUser.CreateSubKey(_testKey + @"\WPF"))
                key.SetValue("WPFMaxMRULandscape", 12, RegistryValueKind.DWord);
            PickerRegeditOperation.GetWPFMaxMRU(ref landscape, ref portrait, HostApp.GlobalKey);
            Assert.Equal(12, landscape);
            Assert.Equal(4, portrait);
        }

        [Fact]
        public void PinsListInPinOrderAndUnpinRemovesOnlyThatPin()
        {
            // The subkey names "10" and "2" sort as numbers in the pin list (2 before 10), not as
            // text, where "10" would come first.
            foreach (var pin in new[] { new { Key = "10", Name = "b.zip", Auth = "2" }, new { Key = "2", Name = "a.zip", Auth = "" } })
                using (var key = Registry.CurrentUser.CreateSubKey(_testKey + @"\WPF\Pins\" + pin.Key))
                {
                    key.SetValue("Name", pin.Name);
                    key.SetValue("PickerCreatorId", 9907, RegistryValueKind.DWord);
                    key.SetValue("PickerAuthId", pin.Auth);
                    key.SetValue("IsFile", 1, RegistryValueKind.DWord);
                }

            var pins = PinManager.GetPinnedInfos();
            Assert.Equal(new[] { "a.zip", "b.zip" }, pins.ConvertAll(p => p.Name));
            Assert.True(pins[0].IsFile);
            Assert.Equal(9907, pins[0].PickerCreatorId);
            // A pin kept before accounts had ids is not usable while its provider has no account.
            Assert.False(pins[0].TransformLegacyData(IntPtr.Zero));
            // The b.zip pin has auth id "2", so it needs no legacy transform and reports usable.
            Assert.True(pins[1].TransformLegacyData(IntPtr.Zero));

            // Unpinning deletes only a.zip's subkey; the "10" pin stays.
            PinManager.UnPinFile(pins[0]);
            Assert.Equal(new[] { "b.zip" }, PinManager.GetPinnedInfos().ConvertAll(p => p.Name));
        }

        /// <summary>
        /// A picker entry that has only a display name and a sort group.
        /// </summary>
        class NamedEntry : RealProxy
        {
            readonly string _name;
            readonly SortGroup _group;

            /// <summary>
            /// Passing IPickerEntry to the base makes the transparent proxy castable to that
            /// interface.
            /// </summary>
            NamedEntry(string name, SortGroup group) : base(typeof(IPickerEntry)) { _name = name; _group = group; }

            public static IPickerEntry Of(string name, SortGroup group = SortGroup.Files)
            {
                return (IPickerEntry)new NamedEntry(name, group).GetTransparentProxy();
            }

            /// <summary>
            /// Every member call on the proxy lands here: the SortGroup getter returns the group
            /// and any other member returns the name, so only Name and SortGroup are meaningful.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object result = call.MethodName == "get_SortGroup" ? (object)_group : _name;
                // The null out-arguments and zero count fit property getters, which have no out
                // parameters.
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void EntriesSortByGroupThenByNameWithNumbersAsNumbers()
        {
            var folder = NamedEntry.Of("zeta", SortGroup.Folder);
            // The folder group sorts before the files group, whatever the names.
            Assert.True(PickerEntryComparer.CompareGroup(folder, NamedEntry.Of("alpha.txt")) < 0);

            var names = new[] { "file10.zip", "File2.zip", "file1.zip", "file02b.zip" };
            var entries = Array.ConvertAll(names, n => NamedEntry.Of(n));
            Array.Sort(entries, (a, b) => PickerEntryComparer.CompareName(a, b, true));
            // As the expected order shows, case is ignored and digit runs compare by value, so
            // File2 comes before file10 although "1" < "2" as text.
            Assert.Equal(new[] { "file1.zip", "File2.zip", "file02b.zip", "file10.zip" }, Array.ConvertAll(entries, e => e.Name));

            // With false the order is reversed, so the highest number comes first.
            Array.Sort(entries, (a, b) => PickerEntryComparer.CompareName(a, b, false));
            Assert.Equal("file10.zip", entries[0].Name);
        }

        [Fact]
        public void DeviceNamesAreReservedWithOrWithoutExtension()
        {
            Assert.True(FilesOpUtils.IsReservedName("CON"));
            Assert.True(FilesOpUtils.IsReservedName("nul.txt"));
            // Reserved device names match with any case and with an extension; COM10 is not one,
            // since the COM names stop at COM9.
            Assert.True(FilesOpUtils.IsReservedName("Com1.zip"));
            Assert.False(FilesOpUtils.IsReservedName("console.zip"));
            Assert.False(FilesOpUtils.IsReservedName("COM10"));
        }

        [Fact]
        public void DefaultShareServicesRoundTrip()
        {
            // An unset value reads as an empty string, not null.
            Assert.Equal(string.Empty, PickerRegeditOperation.GetWpfDefaultShareService("DefaultIMShareService"));
            // Several services are kept as one pipe-joined string and come back unchanged.
            PickerRegeditOperation.SetWpfDefaultShareService("DefaultIMShareService", "Chat|Mail");
            Assert.Equal(new[] { "Chat", "Mail" }, PickerRegeditOperation.GetWpfDefaultShareService("DefaultIMShareService").Split('|'));
        }
    }
}
