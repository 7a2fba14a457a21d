/*
 * Tests the background tools of GalroVel in two ways. LordeZaTests start the command-line program
 * through ToolMachine and check registry values, the main program's log and files on disk.
 * ToolRunTests build tools in process and inspect what their scan found. Test files get their ages
 * from the accessedDaysAgo argument of ToolMachine.MakeFile, which the date filters compare in
 * days. Configs are written by ToolMachine.WriteConfig from a GUID, a tool type, a tool kind and
 * folder filters as XML, and the GUID later finds the tool again through GalroVelEx.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GalroVel.DAL;
using GalroVel.Model;
using GalroVel.Model.DalModel;
using Microsoft.Win32;
using Xunit;

namespace GalroVel.Tests
{
    public class LordeZaTests : IClassFixture<ToolMachine>
    {
        /// <summary>
        /// Windows keeps NtfsDisableLastAccessUpdate here: 1 turns last-access time updates off and
        /// 0 turns them on, and the tools' age filters read those times.
        /// </summary>
        private const string LastAccessKey = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\FileSystem";
        /// <summary>
        /// Where /store keeps the previous value so that /restore can put it back.
        /// </summary>
        private const string SavedLastAccessKey = @"HKEY_CURRENT_USER\Software\QuavoTor Computing\QuavoTor\Tools";

        [Fact]
        public void StoreAndRestoreSwitchesSaveAndPutBackTheLastAccessSetting()
        {
            // Starts from 1 so the store step has a value other than 0 to save.
            Registry.SetValue(LastAccessKey, "NtfsDisableLastAccessUpdate", 1, RegistryValueKind.DWord);

            ToolMachine.RunLordeZa("/store");
            // /store writes 0, turning last-access updates on, and keeps the old 1 under the saved
            // key.
            Assert.Equal(0, Registry.GetValue(LastAccessKey, "NtfsDisableLastAccessUpdate", null));
            Assert.Equal(1, Registry.GetValue(SavedLastAccessKey, "NtfsDisableLastAccessUpdate", null));

            // The switch is given in upper case and is still recognised.
            ToolMachine.RunLordeZa("/RESTORE");
            Assert.Equal(1, Registry.GetValue(LastAccessKey, "NtfsDisableLastAccessUpdate", null));
        }

        [Fact]
        public void ToolSettingSwitchOpensTheMainProgramsSettings()
        {
            ToolMachine.RunLordeZa("/toolsetting");

            // The main program writes its log in its own process, so the test polls up to 100
            // times at 100 ms, about 10 seconds, before asserting.
            for (int i = 0; i < 100 && !ToolMachine.ReadLog("quavotor.log").Contains("/toolsetting"); i++)
            {
                Thread.Sleep(100);
            }
            Assert.Contains("/toolsetting", ToolMachine.ReadLog("quavotor.log"));
        }

        [Fact]
        public void AutomatedTempCleanerDeletesOldTempFilesThroughTheMainProgram()
        {
            // TEMP and TMP both point here, so the %TEMP% in the config below expands to this
            // folder.
            string temp = ToolMachine.NewFolder("temp");
            // 40 days is past the 30-day minimum of the filter below; the 1-day file is not.
            string old = ToolMachine.MakeFile(temp, "old.log", "old", accessedDaysAgo: 40);
            string fresh = ToolMachine.MakeFile(temp, "fresh.log", "fresh", accessedDaysAgo: 1);
            Environment.SetEnvironmentVariable("TEMP", temp);
            Environment.SetEnvironmentVariable("TMP", temp);
            Guid guid = Guid.NewGuid();
            // automate: true marks the tool as automated; the filter takes files accessed between
            // 30 and 99999 days ago.
            string config = ToolMachine.WriteConfig(guid, "Temporary", "Cleaner",
                "<folder path=\"%TEMP%\"><datefilter min=\"30\" max=\"99999\"/></folder>", automate: true);

            ToolMachine.RunLordeZa("/tool=" + config, "isRunNow");

            Assert.False(File.Exists(old));
            Assert.True(File.Exists(fresh));
            // The command for this run is the last log line holding the GUID in braced form, and
            // it must name the delete command's number.
            string command = ToolMachine.ReadLog("quavotor.log").Split('\n').Last(l => l.Contains(guid.ToString("B")));
            Assert.Contains("/cmd " + (int)WzBGTCommand.Delete + " ", command);
        }

        [Fact]
        public void AutomatedOrganizerMovesPhotosIntoDatedFolders()
        {
            string photos = ToolMachine.NewFolder("photos");
            string dest = ToolMachine.NewFolder("organized");
            string photo = ToolMachine.MakeFile(photos, "img1.jpg", "jpeg");
            // A local photo's date is the one its scan records for it (the last access time).
            File.SetLastAccessTime(photo, new DateTime(2021, 3, 15, 12, 0, 0));
            Guid guid = Guid.NewGuid();
            string config = ToolMachine.WriteConfig(guid, "Organizer", "Organizer",
                "<folder path=\"" + photos + "\"/><destfolder path=\"" + dest + "\" append=\"YearMonth\"/>", automate: true);

            ToolMachine.RunLordeZa("/tool=" + config);

            // Moved, not copied: the source is gone and the file sits under a year folder and then
            // a two-digit month folder, from the destination's YearMonth setting.
            Assert.False(File.Exists(photo));
            Assert.True(File.Exists(Path.Combine(dest, "2021", "03", "img1.jpg")));
            // The native host reads the run back through the tool's statistics.
            GalroVelEx tool = new GalroVelEx(guid);
            // One file was used in the run; dismissed and captured are read but not checked.
            Assert.True(tool.GetStatistics(out int used, out int dismissed, out DateTime captured));
            Assert.Equal(1, used);
            // Resetting brings the used count back to 0 on the next read.
            Assert.True(tool.ResetStatistics());
            tool.GetStatistics(out used, out dismissed, out captured);
            Assert.Equal(0, used);
        }
    }

    public class ToolRunTests : IClassFixture<ToolMachine>
    {
        /// <summary>
        /// Runs a tool as LordeZa's ToolManager does (Init, SetConfigData, Run) and hands it back
        /// before Deinit, so its scan can be read.
        /// </summary>
        internal static GalroVelEx RunTool(string config, Func<string, GalroVelEx> create)
        {
            // LoadConfig fills data from the file, and its BgtFileName is what the tool is built
            // from.
            BGToolConfigData data = new BGToolConfigData();
            Assert.True(Utils.LoadConfig(config, ref data));
            GalroVelEx tool = create(data.BgtFileName);
            // Init must succeed before the config is applied and the run starts.
            Assert.True(tool.Init());
            tool.SetConfigData(data);
            tool.Run();
            return tool;
        }

        [Fact]
        public void FileCleanerListsFilesByAgeAndNameAndStoresTheNotificationButtons()
        {
            string downloads = ToolMachine.NewFolder("downloads");
            // Of the six files only two are expected: setup.exe at 45 days and sub\old.zip at 100.
            // partial.tmp is excluded by name, recent.pdf is under 30 days and ancient.zip is over
            // 365.
            string old = ToolMachine.MakeFile(downloads, "setup.exe", "old", accessedDaysAgo: 45);
            ToolMachine.MakeFile(downloads, "partial.tmp", "old", accessedDaysAgo: 45);
            ToolMachine.MakeFile(downloads, "recent.pdf", "new", accessedDaysAgo: 2);
            string sub = Directory.CreateDirectory(Path.Combine(downloads, "sub")).FullName;
            string oldInSub = ToolMachine.MakeFile(sub, "old.zip", "old", accessedDaysAgo: 100);
            ToolMachine.MakeFile(sub, "ancient.zip", "old", accessedDaysAgo: 400);
            Guid guid = Guid.NewGuid();
            string config = ToolMachine.WriteConfig(guid, "Downloads", "Cleaner",
                "<folder path=\"" + downloads + "\"><datefilter min=\"30\" max=\"365\"/><namefilter include=\"*.*\" exclude=\"*.tmp\"/></folder>");

            GalroVelEx tool = RunTool(config, f => new GalroVelFileCleaner(f));

            // The scan's list can hold folder paths as well; keeping only existing files and
            // dropping the scanned folder itself leaves just the matched files.
            Assert.Equal(new[] { old, oldInSub }.OrderBy(p => p), tool.CurrentFolder.GetFileList().Where(File.Exists).Where(p => p != downloads).OrderBy(p => p));
            // The notification's button command lines are stored under the tool's GUID in braces
            // and indexed by NotificationResult.
            string[] commands = RegeditOperation.GetCommandLine(@"Software\QuavoTor Computing\QuavoTor\BGTools\{" + guid + "}");
            Assert.Contains("/cmd " + (int)WzBGTCommand.ShowAction + " ", commands[(int)NotificationResult.TakeAction]);
            Assert.Contains("/cmd " + (int)WzBGTCommand.Disable + " ", commands[(int)NotificationResult.Disable]);
            // A manual run of a Downloads cleaner is recorded in the feature log with its
            // frequency, its local location and its manual trigger.
            Assert.Contains("feature.bgtool-used\tbgtool-used.toolid=WzBGTDownloads|bgtool-used.frequency=0|bgtool-used.location=local|bgtool-used.trigger=manual", ToolMachine.ReadLog("features.log"));
        }

        [Fact]
        public void FileScheduledForDeletionIsNotListed()
        {
            string folder = ToolMachine.NewFolder("scheduled");
            string scheduled = ToolMachine.MakeFile(folder, "scheduled.bin", "old", accessedDaysAgo: 50);
            string other = ToolMachine.MakeFile(folder, "other.bin", "old", accessedDaysAgo: 50);
            // The path, ending in a newline, is appended to the file named by WZ_S4DEL_LIST, and
            // paths there are left out of the scan.
            File.AppendAllText(Environment.GetEnvironmentVariable("WZ_S4DEL_LIST"), scheduled + "\n");
            string config = ToolMachine.WriteConfig(Guid.NewGuid(), "Downloads", "Cleaner",
                "<folder path=\"" + folder + "\"><datefilter min=\"30\" max=\"99999\"/></folder>");

            GalroVelEx tool = RunTool(config, f => new GalroVelFileCleaner(f));

            List<string> listed = tool.CurrentFolder.GetFileList();
            Assert.Contains(other, listed);
            // Both files pass the age filter; only the one in the list is missing.
            Assert.DoesNotContain(scheduled, listed);
        }

        [Fact]
        public void DuplicateFinderGroupsOnlyFilesWithTheSameContent()
        {
            string a = ToolMachine.NewFolder("dupa");
            string b = ToolMachine.NewFolder("dupb");
            // report.doc and report copy.doc share their content, other.doc has the same 12-byte
            // length with other content, and unique.doc has a different length, so only the first
            // two group.
            ToolMachine.MakeFile(a, "report.doc", "same content");
            ToolMachine.MakeFile(b, "report copy.doc", "same content");
            ToolMachine.MakeFile(b, "other.doc", "diff content");
            ToolMachine.MakeFile(a, "unique.doc", "a longer, unique content");
            Guid guid = Guid.NewGuid();
            string config = ToolMachine.WriteConfig(guid, "Deduper", "Deduplicator",
                "<folder path=\"" + a + "\"/><folder path=\"" + b + "\"/>");

            GalroVelEx tool = RunTool(config, f => new GalroVelDeduplicator(f));

            // Two files in duplicate groups: the two reports.
            Assert.Equal(2, tool.CurrentFolder.GetContainFileCount(true));
        }

        [Fact]
        public void DuplicateFinderDoesNotGroupAFileThatGrewAfterTheScan()
        {
            string a = ToolMachine.NewFolder("grewa");
            string b = ToolMachine.NewFolder("grewb");
            ToolMachine.MakeFile(a, "log.txt", "same content");
            string growing = ToolMachine.MakeFile(b, "log copy.txt", "same content");
            string config = ToolMachine.WriteConfig(Guid.NewGuid(), "Deduper", "Deduplicator",
                "<folder path=\"" + a + "\"/><folder path=\"" + b + "\"/>");
            // Same steps as RunTool, but stops before Run so a file can change between listing and
            // comparing.
            BGToolConfigData data = new BGToolConfigData();
            Assert.True(Utils.LoadConfig(config, ref data));
            GalroVelEx tool = new GalroVelDeduplicator(data.BgtFileName);
            Assert.True(tool.Init());
            tool.SetConfigData(data);

            // The listing pass runs while both files still hold the same 12 bytes.
            tool.CurrentFolder.List(BGTListRule.preseved, data, new List<string>());
            // Still being written: longer than a block by the time the contents are compared.
            File.AppendAllText(growing, new string('x', BGTVirtualDeduplicatorFolder.BLOCKSIZE));
            ItemList items = new ItemList();
            // The comparison now sees 12 bytes against 12 plus BLOCKSIZE, so the pair is not
            // grouped.
            tool.CurrentFolder.GetFileListEx(ref items);

            Assert.Equal(0, tool.CurrentFolder.GetContainFileCount(true));
        }

        [Fact]
        public void IgnoredFileIsKeptInTheDatabaseAndNoLongerCounted()
        {
            string folder = ToolMachine.NewFolder("ignore");
            string ignored = ToolMachine.MakeFile(folder, "keep.iso", "old", accessedDaysAgo: 60);
            ToolMachine.MakeFile(folder, "old.iso", "old", accessedDaysAgo: 60);
            string gone = Path.Combine(folder, "deleted.iso");
            // keep.iso exists and is marked ignored; deleted.iso never existed and has no access
            // date.
            new LocalIgnoredFileDAL().BatchInsert(new List<IIgnoredFile>
            {
                new LocalIgnoredFile { Hash = HashUtils.ComputeSha256Hash(ignored), FullPath = ignored, LastAccessDate = DateTime.Now },
                new LocalIgnoredFile { Hash = HashUtils.ComputeSha256Hash(gone), FullPath = gone, LastAccessDate = null },
            });
            string config = ToolMachine.WriteConfig(Guid.NewGuid(), "Downloads", "Cleaner",
                "<folder path=\"" + folder + "\"><datefilter min=\"30\" max=\"99999\"/></folder>");

            GalroVelEx tool = RunTool(config, f => new GalroVelFileCleaner(f));

            // true gives 1 and false gives 2: the ignored keep.iso counts only in the second.
            Assert.Equal(1, tool.CurrentFolder.GetContainFileCount(true));
            Assert.Equal(2, tool.CurrentFolder.GetContainFileCount(false));
            // The run kept the entry of the existing ignored file and removed the one whose path
            // does not exist.
            List<string> stored = new LocalIgnoredFileDAL().GetByLastAccessedDate(null, null).Select(f => f.FullPath).ToList();
            Assert.Contains(ignored, stored);
            Assert.DoesNotContain(gone, stored);
        }

        [Fact]
        public void ActionWindowListsAFoldersFilesWithoutThoseOfASiblingWithALongerName()
        {
            string downloads = ToolMachine.NewFolder("downloads");
            string old = ToolMachine.MakeFile(downloads, "setup.exe", "old", accessedDaysAgo: 45);
            // downloads-old begins with the downloads path, so matching on the path prefix alone
            // would pull its archive.zip in.
            string sibling = Directory.CreateDirectory(downloads + "-old").FullName;
            ToolMachine.MakeFile(sibling, "archive.zip", "old", accessedDaysAgo: 45);
            ItemList items = new ItemList();
            foreach (string folder in new[] { downloads, sibling })
            {
                // Scan results are built by hand in order, one Folder per directory holding all
                // its files.
                Folder listed = new Folder { name = folder, spid = 30 };
                foreach (string file in Directory.GetFiles(folder))
                {
                    listed.AddFile(new FileItem(Path.GetFileName(file), file));
                }
                items.AddFolder(listed);
            }
            BGTLocalFolder local = BGTLocalFolder.CreateInstance(downloads, true, false);
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());

            // The result 1 is the index in items of the next folder, past downloads at index 0.
            Assert.Equal(1, local.LoadChildEntries(items, 0, new BGToolConfigData { ToolType = BGToolType.Downloads }).Result);
            // Only setup.exe; the sibling's file is left for the next folder's load.
            Assert.Equal(new[] { old }, local.Entries.Select(e => e.FullPath));
        }

        [Fact]
        public void NextFolderLoadsItsFilesAfterAFolderWhoseFilesAreAllIgnored()
        {
            string system = ToolMachine.NewFolder("system");
            string ignored = ToolMachine.MakeFile(system, "ignored.tmp", "old");
            string temp = ToolMachine.NewFolder("temp");
            string old = ToolMachine.MakeFile(temp, "old.tmp", "old");
            // Marks ignored.tmp as ignored, so the system folder contributes no entries.
            new LocalIgnoredFileDAL().BatchInsert(new List<IIgnoredFile> { new LocalIgnoredFile { Hash = HashUtils.ComputeSha256Hash(ignored), FullPath = ignored, LastAccessDate = DateTime.Now } });
            ItemList items = new ItemList();
            foreach (string file in new[] { ignored, old })
            {
                Folder listed = new Folder { name = Path.GetDirectoryName(file), spid = 30 };
                listed.AddFile(new FileItem(Path.GetFileName(file), file));
                items.AddFolder(listed);
            }
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            var config = new BGToolConfigData { ToolType = BGToolType.Temporary };

            // The first load starts at index 0 with the system folder; its result is where the
            // next folder's load begins.
            int next = BGTLocalFolder.CreateInstance(system, true, false).LoadChildEntries(items, 0, config).Result;
            BGTLocalFolder second = BGTLocalFolder.CreateInstance(temp, true, false);

            // Starting from next, the temp folder at index 1 is loaded and 2 is returned; had the
            // first load moved past it, old.tmp would be missing here.
            Assert.Equal(2, second.LoadChildEntries(items, next, config).Result);
            Assert.Equal(new[] { old }, second.Entries.Select(e => e.FullPath));
        }

        [Fact]
        public void ConfigIsReadWithItsIidPropertiesAndFoundAgainByGuid()
        {
            Guid guid = Guid.NewGuid();
            string folder = ToolMachine.NewFolder("cfg");
            // props: 0x3 goes into the config's properties; the checks below show what a tool with
            // this config reports.
            string config = ToolMachine.WriteConfig(guid, "Documents", "Cleaner", "<folder path=\"" + folder + "\"/>", props: 0x3);

            GalroVelEx byGuid = new GalroVelEx(guid);
            // Before the config has been loaded once, the GUID alone does not give a tool that
            // initialises.
            Assert.False(byGuid.InitOK());
            BGToolConfigData data = new BGToolConfigData();
            // Loading the config makes the GUID known, so a new GalroVelEx built from it
            // initialises.
            Assert.True(Utils.LoadConfig(config, ref data));
            byGuid = new GalroVelEx(guid);

            Assert.True(byGuid.InitOK());
            // With this config the tool requires Pro and supports a date filter but not a name
            // filter, and its id is the Documents type.
            Assert.True(byGuid.RequiresPro());
            Assert.True(byGuid.SupportsDateFilter());
            Assert.False(byGuid.SupportsFileNameFilter());
            Assert.Equal(BGToolType.Documents, (BGToolType)byGuid.GetID());

            // A config that cannot be read gives a tool that does not initialise, so it never runs.
            string broken = Path.Combine(ToolMachine.Root, "broken.bgt");
            // The file ends inside the guid attribute, so it is not valid XML.
            File.WriteAllText(broken, "<bgtool guid=\"" + guid.ToString("B"));
            Assert.False(new GalroVelFileCleaner(broken).Init());
        }
    }
}
