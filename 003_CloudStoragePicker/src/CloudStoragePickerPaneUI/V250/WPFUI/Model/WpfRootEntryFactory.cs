/*
 * Builds the list of root entries shown by the WPF picker. CreateRootPickerFolders clears the
 * shared WpfParser registry and then asks FilterPickers for the pickers to show. FilterPickers
 * folds local-style pickers into one combined local root folder, which it appends last.
 * CreateRootFoldersInternal then turns each picker into a root folder, registering most of them
 * with the parser. Placeholder entries for multi-account cloud creators follow the real roots.
 * CreateCloudRootFolders repeats the placeholder step for a single picker's creator, with that
 * picker's own root put first for SaveAs.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using System.Collections.Generic;
using CloudStorageService;
using CloudStoragePicker;
using CloudStoragePicker.PickerEntry;

#pragma warning disable 1591
namespace CloudStoragePickerPaneUI.V250.WPFUI.Model
{
    class WpfRootEntryFactory
    {
        public static WpfRootPickerEntries CreateRootPickerFolders(PickerDisplayLocations displayLocation, ulong caps, IconImages iconImages)
        {
            // The shared parser registry is emptied before any root folder below is added to it,
            // so each call rebuilds the registration from scratch.
            PickerEntryParser.WpfParser.ClearParsers();
            VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder;

            // The combined local folder is both returned through the out parameter and represented
            // in the array by its Picker, which comes last.
            var pickers = FilterPickers(iconImages, displayLocation, caps, out combinedLocalRootFolder);

            return CreateRootFoldersInternal(pickers, caps, iconImages, combinedLocalRootFolder);
        }

        private static WpfRootPickerEntries CreateRootFoldersInternal(Picker[] pickers, ulong caps, IconImages iconImages, VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder)
        {
            WpfRootPickerEntries rootPickerEntries = new WpfRootPickerEntries();

            foreach (var p in pickers)
            {
                BaseRootPickerFolder rootFolder = null;

                if (p.Type == PickerType.ToolBar)
                {
                    // ToolBar roots are created without a known folder and with an empty string,
                    // unlike the other types.
                    rootFolder = p.CreateRootFolder(null, null, string.Empty, iconImages);
                    PickerEntryParser.WpfParser.AddParser(rootFolder);
                }
                else if (p.Type != PickerType.Local)
                {
                    // .Result blocks until the user-root known folder is available; a null result
                    // skips the picker entirely, so it gets no entry.
                    var knownFolder = p.ServiceInternal.GetKnownFolder(KnownFolderKey.UserRoot).Result;
                    if (null == knownFolder)
                    {
                        continue;
                    }

                    if (p.Type == PickerType.WindowsShared)
                    {
                        // When Win10Feature is on, rootFolder stays null and no WindowsShared
                        // entry is added.
                        if (!UIFeature.Win10Feature)
                        {
                            rootFolder = p.CreateRootFolder(knownFolder, null, "0", iconImages);
                            PickerEntryParser.WpfParser.AddParser(rootFolder);
                        }
                    }
                    else if (p.Type == PickerType.Network)
                    {
                        rootFolder = p.CreateRootFolder(knownFolder, null, "2", iconImages);
                        PickerEntryParser.WpfParser.AddParser(rootFolder);
                    }
                    else if (p.Type == PickerType.LanManShare)
                    {
                        // Any exception here, such as reading Status for a service that is not
                        // installed, is swallowed and simply leaves out the LanManShare entry.
                        try
                        {
                            ServiceController sc = new ServiceController("LanmanWorkstation");
                            if (sc.Status == ServiceControllerStatus.Running)
                            {
                                rootFolder = p.CreateRootFolder(knownFolder, null, "4", iconImages);
                                PickerEntryParser.WpfParser.AddParser(rootFolder);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else if (p.Type == PickerType.Unknow)
                    {
                        Version version = Environment.OSVersion.Version;
                        // The parts are tested separately. For 10.0.19045.0 every test fails, so
                        // no entry is added; for 6.1.7601.x, Major 6 < 10 adds it; a version 11.x
                        // with a build below 17134 would also add it.
                        if (version.Major < 10 || version.Minor < 0 || version.Build < 17134 || version.Revision < 0)
                        {
                            rootFolder = p.CreateRootFolder(knownFolder, null, "5", iconImages);
                            PickerEntryParser.WpfParser.AddParser(rootFolder);
                        }
                    }
                    else if (p.Type == PickerType.SpViewRoot)
                    {
                        rootFolder = p.CreateRootFolder(knownFolder, null, "6", iconImages);
                        PickerEntryParser.WpfParser.AddParser(rootFolder);
                    }
                }
                else
                {
                    // Local-type pickers map to the combined folder, which InitCombineLocalPicker
                    // has already registered with the parser. If that folder is null, nothing is
                    // added.
                    rootFolder = combinedLocalRootFolder;
                }

                if (null != rootFolder)
                {
                    rootPickerEntries.Add(new WpfRootPickerEntry(rootFolder));
                }
            }

            bool isStandardVersion = HostApp.IsStandardVersion;
            // Placeholder entries go after every real root, one pass per multi-account creator
            // allowed by caps.
            foreach (var creator in PickerManager.Instance.FilterMultiAccountSupportCloudPickerCreator(caps))
            {
                CreateDummyRootPickerEntries(pickers, creator, rootPickerEntries, isStandardVersion, iconImages);
            }
            return rootPickerEntries;
        }

        /// <summary>
        /// The combined folder must exist before CombineLocalPickers runs, because that step adds
        /// merged roots into it.
        /// </summary>
        private static Picker[] FilterPickers(IconImages iconImages, PickerDisplayLocations displayLocation, ulong caps, out VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder)
        {
            var curPickers = PickerManager.Instance.GetPickers(caps);
            var pickerList = new List<Picker>(curPickers.Length);

            combinedLocalRootFolder = InitCombineLocalPicker(curPickers, iconImages, displayLocation);

            CombineLocalPickers(curPickers, pickerList, iconImages, combinedLocalRootFolder, displayLocation);

            if (combinedLocalRootFolder != null)
            {
                pickerList.Add(combinedLocalRootFolder.Picker);
            }
            return pickerList.ToArray();
        }

        private static void CombineLocalPickers(Picker[] curPickers, List<Picker> pickerList, IconImages iconImages, VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder, PickerDisplayLocations displayLocation)
        {
            for (int i = 0; i < curPickers.Length; i++)
            {
                var picker = curPickers[i];
                // A picker passes straight through only when it does not need combining and the
                // displayLocation flag for its type is set. Everything else, including Local
                // pickers (no clause matches them), goes to AddLocalPickers if a combined folder
                // exists, and is dropped otherwise.
                if ((!picker.NeedCombine && ((picker.Type == PickerType.Network && (displayLocation & PickerDisplayLocations.Network) != 0) || (picker.Type == PickerType.SpViewRoot && (displayLocation & PickerDisplayLocations.SpViewRoot) != 0) || (picker.Type == PickerType.ToolBar && (displayLocation & PickerDisplayLocations.ToolBar) != 0) || (picker.Type == PickerType.Unknow && (displayLocation & PickerDisplayLocations.Unknow) != 0) || (picker.Type == PickerType.LanManShare && (displayLocation & PickerDisplayLocations.LanManShare) != 0) || (picker.Type == PickerType.WindowsShared && (displayLocation & PickerDisplayLocations.WindowsShared) != 0))))
                {
                    pickerList.Add(picker);
                }
                else if (combinedLocalRootFolder != null)
                {
                    // Pickers that AddLocalPickers does not merge are dropped here, because they
                    // are not added to pickerList.
                    AddLocalPickers(i, picker, iconImages, combinedLocalRootFolder, displayLocation);

                }
            }
        }

        private static void AddLocalPickers(int index, Picker picker, IconImages iconImages, VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder, PickerDisplayLocations displayLocation)
        {
            // Only two cases are merged: ToolBar pickers with the ToolBar flag set (reachable only
            // when NeedCombine is true) and WindowsShared pickers whose WindowsShared flag is
            // cleared. Every other picker is ignored.
            if ((picker.Type == PickerType.ToolBar && (displayLocation & PickerDisplayLocations.ToolBar) != 0)
                    || (picker.Type == PickerType.WindowsShared && (displayLocation & PickerDisplayLocations.WindowsShared) == 0))
            {
                var knownFolder = picker.ServiceInternal.GetKnownFolder(KnownFolderKey.UserRoot).Result;
                if (knownFolder != null)
                {
                    // The same "3" string used for the local-drives root in
                    // InitCombineLocalPicker.
                    var localRootFolder = picker.CreateRootFolder(knownFolder, null, "3", iconImages);
                    combinedLocalRootFolder.AddLocalRootPickerFolder(localRootFolder);
                }
            }
        }

        private static VirtualWpfCombinedLocalPickerFolder InitCombineLocalPicker(Picker[] curPickers, IconImages iconImages, PickerDisplayLocations displayLocation)
        {
            // A combined folder exists only when the LocalDrives flag is set and some Local-type
            // picker is present. Otherwise null is returned, and CombineLocalPickers drops every
            // picker it would have merged.
            if ((displayLocation & PickerDisplayLocations.LocalDrives) != 0)
            {
                // Find returns the first Local picker in the order PickerManager gave.
                var pickerWinLocal = curPickers.ToList().Find(p => p.Type.Equals(PickerType.Local));//Local Driver
                if (pickerWinLocal != null)
                {
                    var knownFolder = pickerWinLocal.ServiceInternal.GetKnownFolder(KnownFolderKey.UserRoot).Result;
                    var localRootFolder = pickerWinLocal.CreateRootFolder(knownFolder,
                        null, "3", iconImages);

                    var combinedLocalRootFolder = new VirtualWpfCombinedLocalPickerFolder(localRootFolder, knownFolder, iconImages, true);
                    // Registered here, so CreateRootFoldersInternal reuses this object for Local
                    // pickers without adding it again.
                    PickerEntryParser.WpfParser.AddParser(combinedLocalRootFolder);
                    return combinedLocalRootFolder;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike CreateRootPickerFolders, this does not clear the parser registry. The
        /// FilterPickers call still registers the combined local folder, if one is built. Here its
        /// result is used only to learn whether the creator already has an account.
        /// </summary>
        public static WpfRootPickerEntries CreateCloudRootFolders(Picker picker, PickerDisplayLocations displayLocation, ulong caps,
            IconImages iconImages, Operation operation)
        {
            WpfRootPickerEntries rootPickerEntries = new WpfRootPickerEntries();

            if (operation== Operation.SaveAs)
            {
                // For SaveAs the picker's own root comes first, and it is not registered with the
                // parser.
                var rootFolder = picker.CreateRootFolder(null, null, string.Empty, iconImages);
                rootPickerEntries.Add(new WpfRootPickerEntry(rootFolder));
            }

            VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder;
            var pickers = FilterPickers(iconImages, displayLocation, caps, out combinedLocalRootFolder);
            bool isStandardVersion = HostApp.IsStandardVersion;

            // If the picker's creator is not among the multi-account creators for caps, only the
            // SaveAs root (or nothing) is returned.
            var creator = PickerManager.Instance.FilterMultiAccountSupportCloudPickerCreator(caps).Find(p => p.Id == picker.PickerCreatorId);
            if (creator != null)
            {
                CreateDummyRootPickerEntries(pickers, creator, rootPickerEntries, isStandardVersion, iconImages);
            }
            return rootPickerEntries;
        }

        /// <summary>
        /// Cases, traced: standard version with an existing picker adds nothing. Standard with no
        /// picker adds the on-file-pane placeholder if it reports visible, otherwise the other
        /// placeholder. Non-standard with a picker adds the non-file-pane placeholder. Non-standard
        /// with no picker adds the visible on-file-pane one plus the non-file-pane one.
        /// </summary>
        private static void CreateDummyRootPickerEntries(Picker[] pickers, PickerCreator creator, WpfRootPickerEntries rootPickerEntries, bool isStandardVersion, IconImages iconImages)
        {
            var picker = Array.Find(pickers, p => p.PickerCreatorId == creator.Id);
            if ((!isStandardVersion || (picker == null)))
            {
                var pickerFolder = new NotAuthPickerFolder(null, creator, iconImages);

                bool createAsOnFilePane = false;
                if (picker == null)
                {
                    var dummyEntry= new DummyWpfRootPickerEntry(pickerFolder, true);
                    if (dummyEntry.IsShowOnFilePane)
                    {
                        rootPickerEntries.Add(dummyEntry);
                        createAsOnFilePane = true;
                    }
                }
                if (!createAsOnFilePane || !isStandardVersion)
                {
                    rootPickerEntries.Add(new DummyWpfRootPickerEntry(pickerFolder, false));
                }
            }
        }
    }
}
