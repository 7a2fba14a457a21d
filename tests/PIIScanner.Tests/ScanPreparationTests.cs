/*
 * Builds scan jobs from files written under a per-test temp folder and checks what ScanItem and
 * ScheduledScanItem produce: which files PrepareForScan copies into a new temp scan folder, the
 * scan XML it writes there, and the result read back after the scanner executable runs. Each test
 * first sets the shared Settings.Default values for file types and maximum size, writes its inputs
 * with Write, then calls PrepareForScan. Every item a test creates goes through Track, so Dispose
 * can clear its temp scan folder before deleting the test root.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PIIScanner.Properties;
using PIIScanner.WPFUI.Model;
using PIIScanner.WPFUI.Utils;
using PIIScanner.WPFUI.ViewModel;
using Xunit;

/// <summary>
/// The scan jobs behind the licence gate: what the view model hands to ScanItem and
/// ScheduledScanItem once the gate has passed (drop/choose files, scheduled scans, toast results).
/// </summary>
public class ScanPreparationTests : IDisposable
{
    /// <summary>
    /// The Guid in "N" format makes the root unique to each test instance, so tests never share or
    /// overwrite each other's input files; Dispose deletes it recursively.
    /// </summary>
    private readonly string _root = Path.Combine(Path.GetTempPath(), "piitest-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Items whose temp scan folders Dispose clears; those folders live outside _root, so deleting
    /// the root alone would leave them behind.
    /// </summary>
    private readonly List<ScanItem> _items = new List<ScanItem>();

    public ScanPreparationTests()
    {
        Directory.CreateDirectory(_root);
        // Settings.Default is process-wide and several tests change it, so each test starts from
        // every type allowed and a 20 MB limit.
        Settings.Default.FileTypeSetting = "All";
        Settings.Default.MaxFileSize = 20;
    }

    public void Dispose()
    {
        // Runs before the root is deleted, once for each tracked item, including items whose
        // PrepareForScan failed.
        _items.ForEach(i => i.ClearScanTempFolder());
        Directory.Delete(_root, true);
    }

    /// <summary>
    /// A size of zero or more writes that many zero bytes, which the size-limit test needs; the
    /// default of -1 writes the text instead. Parent folders are created first, so nested paths
    /// such as "docs/sub/d.PDF" work.
    /// </summary>
    private string Write(string relativePath, string text = "plain text", int size = -1)
    {
        string path = Path.Combine(_root, relativePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        if (size >= 0)
            File.WriteAllBytes(path, new byte[size]);
        else
            File.WriteAllText(path, text);
        return path;
    }

    /// <summary>
    /// Generic so the caller keeps the derived type, as with the ScheduledScanItem returned by the
    /// load step.
    /// </summary>
    private T Track<T>(T item) where T : ScanItem
    {
        _items.Add(item);
        return item;
    }

    /// <summary>
    /// LoadXml fills the ref argument and returns whether it succeeded; the assert makes a missing
    /// or unreadable scan XML fail the test here.
    /// </summary>
    private static ScanTempFileFormat ReadScanXml(ScanItem item)
    {
        ScanTempFileFormat format = null;
        Assert.True(FileOperation.LoadXml(item.ScanTempFile, ref format));
        return format;
    }

    private static string[] SourceFiles(ScanItem item)
    {
        // PrepareForScan puts the copied files in a "source" folder beside the scan XML.
        string source = Path.Combine(Path.GetDirectoryName(item.ScanTempFile), "source");
        // Paths are made relative to "source", use forward slashes and are sorted, so comparisons
        // ignore the platform separator and enumeration order; for example ".../source/sub/d.PDF"
        // becomes "sub/d.PDF".
        return Directory.GetFiles(source, "*", SearchOption.AllDirectories)
            .Select(f => f.Substring(source.Length + 1).Replace('\\', '/')).OrderBy(f => f).ToArray();
    }

    [Fact]
    public void DroppedFolder_CopiesFilesOfChosenTypesUpToMaxSize_AndWritesScanXml()
    {
        // The setting is a comma-separated list of type names. Here .docx and .exe drop out, while
        // "d.PDF" is kept, so extensions match regardless of case.
        Settings.Default.FileTypeSetting = "TextDoc, PDF";
        Settings.Default.MaxFileSize = 1;
        Write("docs/a.txt");
        // With MaxFileSize = 1, exactly 1024 × 1024 bytes is kept but one byte more is dropped, so
        // the limit is in megabytes and includes its bound.
        Write("docs/exact.txt", size: 1024 * 1024);
        Write("docs/big.txt", size: 1024 * 1024 + 1);
        Write("docs/b.docx");
        Write("docs/c.exe");
        Write("docs/sub/d.PDF");
        Write("docs/nothing/e.docx");

        ScanItem item = Track(new ScanItem(new List<string> { Path.Combine(_root, "docs") }));

        Assert.Equal(ScanItemType.FolderScan, item.ScanItemType);
        Assert.True(item.PrepareForScan());
        Assert.Equal(3, item.ScanFileCount);
        Assert.Equal(new[] { "a.txt", "exact.txt", "sub/d.PDF" }, SourceFiles(item));
        // The temp scan folder gets a "wzpii" prefix, which the next test uses to find such
        // folders.
        Assert.StartsWith("wzpii", Path.GetFileName(Path.GetDirectoryName(item.ScanTempFile)));
        ScanTempFileFormat xml = ReadScanXml(item);
        Assert.Equal(ScanItemType.FolderScan, xml.ScannerType);
        // For a folder scan, the scanner name is the dropped folder's own name.
        Assert.Equal("docs", xml.ScannerName);
        Assert.Equal(3, xml.ScannerFileCount);
    }

    [Fact]
    public void DroppedFiles_WithNothingToScan_FailAndLeaveNoTempFolder()
    {
        Settings.Default.FileTypeSetting = "Word";
        // Neither a .txt nor a .pdf file counts as "Word", so nothing is left to scan.
        var files = new List<string> { Write("x.txt"), Write("y.pdf") };
        // Snapshots the existing "wzpii" folders, so the test can show that the failed preparation
        // created none.
        Func<string[]> tempFolders = () => Directory.GetDirectories(Path.GetTempPath(), "wzpii*");
        string[] before = tempFolders();

        ScanItem item = Track(new ScanItem(files));

        Assert.Equal(ScanItemType.MultiFileQuickScan, item.ScanItemType);
        // Several dropped files give a multi-file scan named by its file count.
        Assert.Equal("2 files", item.Name);
        Assert.False(item.PrepareForScan());
        Assert.Null(item.ScanTempFile);
        Assert.Empty(tempFolders().Except(before));
    }

    [Fact]
    public void UnreadableFileTypeSetting_TakesEveryKnownTypeOnly()
    {
        // A setting that names no known type falls back to every known type: .xlsx and .jpeg pass,
        // .zip does not, and a missing file is rejected.
        Settings.Default.FileTypeSetting = "no such type";

        Assert.True(ScanItem.CheckIfFileMeetSettings(new FileInfo(Write("a.xlsx"))));
        Assert.True(ScanItem.CheckIfFileMeetSettings(new FileInfo(Write("a.jpeg"))));
        Assert.False(ScanItem.CheckIfFileMeetSettings(new FileInfo(Write("a.zip"))));
        Assert.False(ScanItem.CheckIfFileMeetSettings(new FileInfo(Path.Combine(_root, "missing.txt"))));
    }

    [Fact]
    public void ScheduledScan_SavedAndLoadedAgain_IsScannedAsScheduledScan()
    {
        Write("watched/a.txt");
        Write("watched/sub/b.txt");
        // The second argument is IncludeSubfolders (false), as the check on the loaded copy shows;
        // 7 comes back as Frequency.
        var created = new ScheduledScanItem("Weekly", false, 7, DateTime.Today.AddHours(13.5), DateTime.Today);
        created.Folders.Add(Path.Combine(_root, "watched"));
        // The program names the file under its local data folder (from the entry assembly's
        // product, which a test host lacks); here it is named beforehand.
        created.ScanFileName = Path.Combine(_root, "{" + Guid.NewGuid().ToString().ToUpper() + "}.pis");
        Assert.True(created.SaveScanItem());

        // As ScanPageViewModel.LoadScheduledScanner reads the saved scans at start-up.
        ScheduledScanItem loaded = null;
        Assert.True(FileOperation.LoadXml(created.ScanFileName, ref loaded));
        // Set from the saved path, so ScannerXmlPath and DeleteScanItem below refer to that file.
        loaded.ScanFileName = created.ScanFileName;
        Track(loaded);

        Assert.Equal(new[] { "Weekly", "7", "False" }, new[] { loaded.Name, loaded.Frequency.ToString(), loaded.IncludeSubfolders.ToString() });
        Assert.True(loaded.PrepareForScan());
        string firstTempFile = loaded.ScanTempFile;
        // Subfolders are off, so "sub/b.txt" is not copied.
        Assert.Equal(new[] { "a.txt" }, SourceFiles(loaded));
        // GetExistScanner matches a toast's scan XML to the scheduled scans by this type.
        ScanTempFileFormat xml = ReadScanXml(loaded);
        Assert.Equal(ScanItemType.ScheduledScan, xml.ScannerType);
        Assert.Equal(created.ScanFileName, xml.ScannerXmlPath);

        // Preparing the same item again replaces its temp scan folder and removes the previous
        // one.
        Assert.True(loaded.PrepareForScan());
        Assert.False(Directory.Exists(Path.GetDirectoryName(firstTempFile)));
        Assert.True(loaded.DeleteScanItem());
        // DeleteScanItem removes the saved .pis file.
        Assert.False(File.Exists(created.ScanFileName));
    }

    [Fact]
    public void StandInScanner_ResultListsTheFilesItReportsInDest()
    {
        // Three files, of which the scanner reports two; all three count towards TotalFileCount.
        Write("mail/contact.txt", "Write to jane.doe@example.com or call.");
        Write("mail/card.csv", "visa,4111 1111 1111 1111");
        Write("mail/notes.txt", "nothing personal; order 1234 5678 9012 3456");
        ScanItem item = Track(new ScanItem(new List<string> { Path.Combine(_root, "mail") }));
        Assert.True(item.PrepareForScan());

        RunScanner(item);

        ResultItem result = item.ResultItem;
        Assert.Equal(new[] { "card.csv", "contact.txt" }, result.PIIFiles.Select(f => f.FileName).OrderBy(n => n).ToArray());
        // Reported file paths point into a "dest" folder, not at the original files.
        Assert.All(result.PIIFiles, f => Assert.Contains(Path.DirectorySeparatorChar + "dest" + Path.DirectorySeparatorChar, f.FilePath));
        Assert.Equal(3, result.TotalFileCount);
        Assert.Equal(InfomationCategories.All, result.FoundCategories);
        Assert.Equal("mail", result.Name);
    }

    [Fact]
    public void StandInScanner_FindingNothing_GivesAnEmptyResult()
    {
        // A single dropped file gives a SingleFileScan, which carries through to the result.
        ScanItem item = Track(new ScanItem(new List<string> { Write("clean.txt") }));
        Assert.True(item.PrepareForScan());

        RunScanner(item);

        Assert.Equal(ScanItemType.SingleFileScan, item.ResultItem.ScanItemType);
        Assert.Equal(0, item.ResultItem.FoundFileCount);
        Assert.Equal(1, item.ResultItem.TotalFileCount);
    }

    /// <summary>
    /// Runs the scanner as ScanItem.StartScanning does (the scanner beside the program, here
    /// beside the tests), then reads its output back as StartScanning does.
    /// </summary>
    private static void RunScanner(ScanItem item)
    {
        // The scanner is looked up in the test output folder and given "/scan" plus the scan XML
        // path, quoted in case the path holds spaces.
        string scanner = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WzScanner.exe");
        using (Process process = Process.Start(new ProcessStartInfo(scanner, "/scan " + "\"" + item.ScanTempFile + "\"") { UseShellExecute = false, CreateNoWindow = true }))
        {
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
        }
        // Runs only after the process has exited with code 0, so the scanner's output is complete
        // when it is read.
        item.GenerateFakeScanResult();
    }
}
