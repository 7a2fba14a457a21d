/*
 * Builds the list of root entries shown in the picker tree from the pickers that PickerManager
 * returns for a capability mask. Pickers are first sorted into standalone roots or children of one
 * combined local folder. That folder exists only when the display location asks for the tree view
 * and a LocalDrive picker is present. Each root folder created along the way is registered with
 * the WPF parser, whose list is cleared at the start. A root entry is then made for each remaining
 * picker according to its type, and placeholder entries are added for multi-account creators so
 * the user can add or switch accounts. Several steps block on known-folder tasks through Result.
 */
using System;
using System.Collections.Generic;
using CloudStoragePicker.PickerEntry;

namespace CloudStoragePicker.V230.WPFUI.Model
{
    internal class WpfRootEntryFactory
    {
        /// <summary>
        /// Clearing the parsers first keeps the parser list matched to the folders built in this
        /// call. FilterPickers runs before CreateRootFoldersInternal because it creates the
        /// combined local folder that the LocalDrive case uses.
        /// </summary>
        public static WpfRootPickerEntries CreateRootPickerFolders(PickerDisplayLocations displayLocation, ulong caps, IconImages iconImages)
        {
            PickerEntryParser.WpfParser.ClearParsers();
            return CreateRootFoldersInternal(FilterPickers(iconImages, displayLocation, caps, out var combinedLocalRootFolder), caps, iconImages, combinedLocalRootFolder);
        }

        private static WpfRootPickerEntries CreateRootFoldersInternal(Picker[] pickers, ulong caps, IconImages iconImages, VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder)
        {
            var rootPickerEntries = new WpfRootPickerEntries();

            for (int i = 0; i < pickers.Length; i++)
            {
                CloudStoragePicker.PickerEntry.BaseRootPickerFolder folder = null;

                var picker = pickers[i];
                if (picker.Type == PickerType.Local)
                {
                    folder = picker.CreateRootFolder(null, null, string.Empty, iconImages);
                    PickerEntryParser.WpfParser.AddParser(folder);
                }
                else if (picker.Type != PickerType.LocalDrive)
                {
                    // Blocks until the root known folder is available; when it is null, no entry
                    // is created for this picker.
                    var knownCloudFolder = picker.ServiceInternal.GetKnownFolder(CloudStorageService.KnownFolderKey.Root).Result;
                    if (knownCloudFolder != null)
                    {
                        if (picker.Type == PickerType.Mobile)
                        {
                            // Mobile roots are skipped when the Win10 feature is on.
                            if (!UIFeature.Win10Feature)
                            {
                                folder = picker.CreateRootFolder(knownCloudFolder, null, "0", iconImages);
                                PickerEntryParser.WpfParser.AddParser(folder);
                            }
                        }
                        else if (picker.Type == PickerType.Documents)
                        {
                            folder = picker.CreateRootFolder(knownCloudFolder, null, "2", iconImages);
                            PickerEntryParser.WpfParser.AddParser(folder);
                        }
                        else if (picker.Type == PickerType.Idea)
                        {
                            folder = picker.CreateRootFolder(knownCloudFolder, null, "4", iconImages);
                            PickerEntryParser.WpfParser.AddParser(folder);
                        }
                        else if (picker.Type == PickerType.Cloud)
                        {
                            var os = Environment.OSVersion.Version;
                            // The Cloud root is added when any one comparison holds. 6.1.7601.0
                            // qualifies through Major, and 10.0.17133.0 qualifies through Build,
                            // while 10.0.17134.0 fails all four and gets no Cloud root.
                            if (os.Major < 10 || os.Minor < 0 || os.Build < 17134 || os.Revision < 0)
                            {
                                folder = picker.CreateRootFolder(knownCloudFolder, null, "5", iconImages);
                                PickerEntryParser.WpfParser.AddParser(folder);
                            }
                        }
                        else if (picker.Type == PickerType.FileSync)
                        {
                            folder = picker.CreateRootFolder(knownCloudFolder, null, "6", iconImages);
                            PickerEntryParser.WpfParser.AddParser(folder);
                        }
                    }
                }
                else
                {
                    // Only LocalDrive pickers reach this branch. They are represented by the
                    // combined local folder, and when that folder is null no entry is added.
                    folder = combinedLocalRootFolder;
                }

                if (folder != null)
                {
                    rootPickerEntries.Add(new WpfRootPickerEntry(folder));
                }
            }

            // add not login picker for user switch/add account.
            bool isStandardVersion = HostApp.IsStandardVersion;
            // Runs for every multi-account creator that matches caps, whether or not it already
            // has a logged-in picker; CreateDummyRootPickerEntries decides what gets added.
            foreach (var pickerCreator in PickerManager.Instance.FilterMultiAccountSupportCloudPickerCreator(caps))
            {
                CreateDummyRootPickerEntries(pickers, pickerCreator, rootPickerEntries, isStandardVersion, iconImages);
            }
            return rootPickerEntries;
        }

        private static Picker[] FilterPickers(IconImages iconImages, PickerDisplayLocations displayLocation, ulong caps, out VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder)
        {
            var pickers = PickerManager.Instance.GetPickers(caps);
            var pickerList = new List<Picker>(pickers.Length);

            // Must be created before CombineLocalPickers, which adds children to it.
            combinedLocalRootFolder = InitCombineLocalPicker(pickers, iconImages, displayLocation);
            CombineLocalPickers(pickers, pickerList, iconImages, combinedLocalRootFolder, displayLocation);
            if (combinedLocalRootFolder != null)
            {
                // The combined folder's picker is appended last, so the combined local root comes
                // after all standalone roots.
                pickerList.Add(combinedLocalRootFolder.Picker);
            }
            return pickerList.ToArray();
        }

        /// <summary>
        /// Returns null unless displayLocation has the FileOpenPickerTreeView flag and a LocalDrive
        /// picker exists; Array.Find takes the first such picker.
        /// </summary>
        private static VirtualWpfCombinedLocalPickerFolder InitCombineLocalPicker(Picker[] pickers, IconImages iconImages, PickerDisplayLocations displayLocation)
        {
            if ((displayLocation & PickerDisplayLocations.FileOpenPickerTreeView) != 0)
            {
                var localPicker = Array.Find(pickers, p => p.Type == PickerType.LocalDrive);
                if (localPicker != null)
                {
                    var localKnowFolder = localPicker.ServiceInternal.GetKnownFolder(CloudStorageService.KnownFolderKey.Root).Result;
                    var localRootFolder = new VirtualWpfCombinedLocalPickerFolder(localPicker.CreateRootFolder(localKnowFolder, null, "3", iconImages),
                                                    localKnowFolder, iconImages, true);
                    PickerEntryParser.WpfParser.AddParser(localRootFolder);
                    return localRootFolder;
                }
            }
            return null;
        }

        private static void CombineLocalPickers(Picker[] pickers, List<Picker> pickerList, IconImages iconImages,
            VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder, PickerDisplayLocations displayLocation)
        {
            for (int i = 0; i < pickers.Length; i++)
            {
                Picker picker = pickers[i];

                bool requireCombine = picker.NeedCombine;

                // A picker that does not need combining and whose type has its own tree-view flag
                // set becomes a standalone root; every other picker is offered to the combined
                // folder, if there is one.
                if(!requireCombine)
                {
                    if ((picker.Type == PickerType.Local && (displayLocation & PickerDisplayLocations.FileOpenPickerTreeViewForLocal) != 0) || 
                        (picker.Type == PickerType.Mobile && (displayLocation & PickerDisplayLocations.FileOpenPickerTreeViewForMobile) != 0) ||
                        (picker.Type == PickerType.Documents && (displayLocation & PickerDisplayLocations.FileOpenPickerTreeViewForDocument) != 0) ||
                        (picker.Type == PickerType.Cloud && (displayLocation & PickerDisplayLocations.FileOpenPickerTreeViewForCloud) != 0) ||
                        (picker.Type == PickerType.Idea && (displayLocation & PickerDisplayLocations.FileOpenPickerTreeViewForIdea) != 0) ||
                        (picker.Type == PickerType.FileSync && (displayLocation & PickerDisplayLocations.FileOpenPickerTreeViewForFileSync) != 0))
                    {
                        pickerList.Add(picker);
                        continue;
                    }
                }
                // Without a combined folder, pickers that are not standalone are left out of the
                // result entirely.
                if (combinedLocalRootFolder != null)
                {
                    AddLocalPickers(i, picker, iconImages, combinedLocalRootFolder, displayLocation);
                }
            }
        }

        private static void AddLocalPickers(int index, Picker picker, IconImages iconImages, 
            VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder, PickerDisplayLocations displayLocation)
        {
            // Adds a Local picker as a child when the Local flag is set, which here happens only
            // when it needs combining. A Mobile or Documents picker is added when its own flag is
            // clear, and other types are not added.
            if ((picker.Type == PickerType.Local && (displayLocation & PickerDisplayLocations.FileOpenPickerTreeViewForLocal) != 0) ||
                (picker.Type == PickerType.Mobile && (displayLocation & PickerDisplayLocations.FileOpenPickerTreeViewForMobile) == 0) ||
                (picker.Type == PickerType.Documents && (displayLocation & PickerDisplayLocations.FileOpenPickerTreeViewForDocument) == 0))
            {
                // Blocks on the known folder; a null result adds nothing.
                var knownFolder = picker.ServiceInternal.GetKnownFolder(CloudStorageService.KnownFolderKey.Root).Result;
                if (knownFolder != null)
                {
                    var localFolder = picker.CreateRootFolder(knownFolder, null, "3", iconImages);
                    combinedLocalRootFolder.AddLocalRootPickerFolder(localFolder);
                }
            }
        }

        /// <summary>
        /// Adds placeholder entries for an account creator, adding nothing when the host is
        /// standard and a picker for the creator already exists. With no picker, a standard
        /// placeholder is added if it shows on the file pane. The non-standard placeholder is added
        /// when the standard one was not added or the host is not standard. So a standard host with
        /// no picker gets exactly one placeholder, a non-standard host with no picker may get both,
        /// and a non-standard host with a picker gets only the non-standard one.
        /// </summary>
        private static void CreateDummyRootPickerEntries(Picker[] pickers, PickerCreator creator, 
            WpfRootPickerEntries rootPickerEntries, bool isStandardVersion, IconImages iconImages)
        {
            // Matching is by creator id against the filtered pickers, so a picker dropped by
            // FilterPickers counts as missing.
            Picker picker = Array.Find(pickers, p => p.PickerCreatorId == creator.Id);
            if (!isStandardVersion || picker == null)
            {
                var notAuthFolder = new NotAuthPickerFolder(null, creator, iconImages);
                bool standardExist = false;
                if (picker == null)
                {
                    var standardEntry = new DummyWpfRootPickerEntry(notAuthFolder, true);
                    if (standardEntry.IsShowOnFilePane)
                    {
                        rootPickerEntries.Add(standardEntry);
                        standardExist = true;
                    }
                }

                // if exist standard picker show
                // else add professinal picker.
                if (!standardExist || !isStandardVersion)
                {
                    rootPickerEntries.Add(new DummyWpfRootPickerEntry(notAuthFolder, false));
                }
            }
        }
    }
}
