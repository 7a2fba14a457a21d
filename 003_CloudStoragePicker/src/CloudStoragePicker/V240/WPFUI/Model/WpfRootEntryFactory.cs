/*
 * Builds the ordered collection of root entries for the WPF picker from the pickers PickerManager
 * returns for a capability mask, guided by flags that say which locations to show. FilterPickers
 * decides which pickers stand alone and which are folded into one combined local folder.
 * CreateRootFoldersInternal then turns each remaining picker into a root folder, registers it with
 * the shared WpfParser registry and wraps it in an entry. Placeholder entries for multi-account
 * cloud services are appended last. CreateRootPickerFolders clears the registry first, while
 * CreateCloudRootFolders adds to it without clearing.
 */
namespace CloudStoragePicker.V240.WPFUI.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CloudStoragePicker;
    using CloudStoragePicker.PickerEntry;
    using CloudStorageService;

    internal class WpfRootEntryFactory {
        /// <summary>
        /// Every root folder built below registers itself as a parser, so clearing first keeps
        /// parsers from an earlier build from staying registered beside the new ones.
        /// </summary>
        public static WpfRootPickerEntries CreateRootPickerFolders(PickerDisplayLocations displayLocation, ulong caps, IconImages iconImages) {
            PickerEntryParser.WpfParser.ClearParsers();
            VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder;
            return CreateRootFoldersInternal(FilterPickers(iconImages, displayLocation, caps, out combinedLocalRootFolder), caps, iconImages, combinedLocalRootFolder);
        }

        private static WpfRootPickerEntries CreateRootFoldersInternal(Picker[] pickers, ulong caps, IconImages iconImages, VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder) {
            WpfRootPickerEntries rootPickerEntries = new WpfRootPickerEntries();

            for (int i = 0; i < pickers.Length; i++) {
                BaseRootPickerFolder rootPicker = null;
                Picker p = pickers[i];

                if (p.Type == PickerType.MultiSearch) {
                    // A MultiSearch root is built without a backing cloud folder and with an empty
                    // string argument, unlike the types below.
                    rootPicker = p.CreateRootFolder(null, null, string.Empty, iconImages, false);
                    PickerEntryParser.WpfParser.AddParser(rootPicker);
                } else if (p.Type == PickerType.OneDriveConnect) {
                    // CombineLocalPickers never keeps a OneDriveConnect picker standalone, so this
                    // branch reuses the combined folder FilterPickers built; when none was built,
                    // rootPicker stays null and nothing is added.
                    rootPicker = combinedLocalRootFolder;
                } else {
                    // .Result blocks the calling thread until the lookup ends; a null root gives
                    // the picker no entry.
                    ICloudFolder rootFolder = p.ServiceInternal.GetKnownFolder(KnownFolderKey.Root).Result; 
                    if (rootFolder != null) {
                        if (p.Type == PickerType.SharedFiles) { 
                            if (!UIFeature.Win10Feature) {
                                rootPicker = p.CreateRootFolder(rootFolder, null, "0", iconImages, false);
                                PickerEntryParser.WpfParser.AddParser(rootPicker);
                            }
                        } else if (p.Type == PickerType.Local) {
                            rootPicker = p.CreateRootFolder(rootFolder, null, "2", iconImages, false);
                            PickerEntryParser.WpfParser.AddParser(rootPicker);
                        } else if (p.Type == PickerType.FileShareFiles) {
                            rootPicker = p.CreateRootFolder(rootFolder, null, "4", iconImages, false);
                            PickerEntryParser.WpfParser.AddParser(rootPicker);
                        } else if (p.Type == PickerType.VirtualDrive) {
                            // For example, 6.1 passes through Major < 10 and gets a root, while
                            // 10.0.17134.0 fails every clause and is skipped.
                            var version = System.Environment.OSVersion.Version;
                            if (version.Major < 10 || version.Minor < 0 || version.Build < 17134 || version.Revision < 0) 
                            {
                                rootPicker = p.CreateRootFolder(rootFolder, null, "5", iconImages, false);
                                PickerEntryParser.WpfParser.AddParser(rootPicker);
                            }
                        } else if (p.Type == PickerType.LibraryFile) {
                            rootPicker = p.CreateRootFolder(rootFolder, null, "6", iconImages, false);
                            PickerEntryParser.WpfParser.AddParser(rootPicker);
                        }
                    }
                }
                // A null rootPicker adds nothing. That happens with no root folder, with
                // SharedFiles under the Windows 10 feature, with virtual drives on a newer OS, or
                // with any type not handled above.
                if (rootPicker != null) {
                    rootPickerEntries.Add(new WpfRootPickerEntry(rootPicker));
                }
            }

            bool isStandardVersion = HostApp.IsStandardVersion;

            var sortedCreators = PickerManager.Instance.FilterMultiAccountSupportCloudPickerCreator(caps);
            foreach (var creator in sortedCreators) {
                CreateDummyRootPickerEntries(pickers, creator, rootPickerEntries, isStandardVersion, iconImages);
            }
            
            return rootPickerEntries;
        }

		/// <summary>
		/// Returns the standalone pickers in GetPickers order, with the combined folder's picker
		/// appended last so its entry follows them. The combined folder itself comes back through
		/// the out parameter, or null.
		/// </summary>
		private static Picker[] FilterPickers(IconImages iconImages, PickerDisplayLocations displayLocation, ulong caps, out VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder) {
            Picker[] pickers = PickerManager.Instance.GetPickers(caps);
            var pickerList = new List<Picker>(pickers.Length);

            combinedLocalRootFolder = InitCombineLocalPicker(pickers, iconImages, displayLocation);
            CombineLocalPickers(pickers, pickerList, iconImages, combinedLocalRootFolder, displayLocation);

            if (combinedLocalRootFolder != null) {
                pickerList.Add(combinedLocalRootFolder.Picker);
            }
            return pickerList.ToArray();
        }

        /// <summary>
        /// Builds the combined folder only when the CombinedLocalFolder flag is set and a
        /// OneDriveConnect picker exists. The first such picker supplies the base root, and the new
        /// folder is registered as a parser. In every other case it returns null.
        /// </summary>
        private static VirtualWpfCombinedLocalPickerFolder InitCombineLocalPicker(Picker[] pickers, IconImages iconImages, PickerDisplayLocations displayLocation) {
            if ((displayLocation & PickerDisplayLocations.CombinedLocalFolder) != 0) {
                var localPicker = Array.Find(pickers, p => p.Type == PickerType.OneDriveConnect);
                if (localPicker != null) {
                    ICloudFolder localPickerFolder = localPicker.ServiceInternal.GetKnownFolder(KnownFolderKey.Root).Result;
                    var combinedLocalRootFolder = new VirtualWpfCombinedLocalPickerFolder(localPicker.CreateRootFolder(localPickerFolder, null, "3", iconImages, false), localPickerFolder, iconImages, true);
                    PickerEntryParser.WpfParser.AddParser(combinedLocalRootFolder);
                    return combinedLocalRootFolder;
                }
            }
            return null;
        }

		/// <summary>
		/// A picker stays standalone only when NeedCombine is false and the display flag for its
		/// type is set. For example, a Local picker with LocalFolder set is kept. The same picker
		/// with NeedCombine true, or with LocalFolder clear, goes to AddLocalPickers instead, and
		/// is dropped when no combined folder exists.
		/// </summary>
		private static void CombineLocalPickers(Picker[] pickers, List<Picker> pickerList, IconImages iconImages, VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder, PickerDisplayLocations displayLocation) {
            for (int i = 0; i < pickers.Length; i++) {
                Picker p = pickers[i];
                if (!p.NeedCombine && ((p.Type == PickerType.MultiSearch && (displayLocation & PickerDisplayLocations.MultiSearch) != 0) || (p.Type == PickerType.SharedFiles && (displayLocation & PickerDisplayLocations.SharedFilesFolder) != 0) ||
                    (p.Type == PickerType.Local && (displayLocation & PickerDisplayLocations.LocalFolder) != 0) || (p.Type == PickerType.VirtualDrive && (displayLocation & PickerDisplayLocations.VirtualDrive) != 0) ||
                    (p.Type == PickerType.FileShareFiles && (displayLocation & PickerDisplayLocations.FileShareFiles) != 0) || (p.Type == PickerType.LibraryFile && (displayLocation & PickerDisplayLocations.LibraryFile) != 0))) {
                    pickerList.Add(p);
                } else {
                    if (combinedLocalRootFolder != null) {
                        AddLocalPickers(i, p, iconImages, combinedLocalRootFolder, displayLocation);
                    }
                }
            }
        }


        /// <summary>
        /// Only a MultiSearch picker with its flag set, or a SharedFiles picker whose
        /// SharedFilesFolder flag is clear, is nested into the combined folder. Every other picker,
        /// and any picker whose root lookup returns null, is dropped.
        /// </summary>
        private static void AddLocalPickers (int index, Picker picker, IconImages iconImages, VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder, PickerDisplayLocations displayLocation) {
            if ((picker.Type == PickerType.MultiSearch && (displayLocation & PickerDisplayLocations.MultiSearch) != 0) || (picker.Type == PickerType.SharedFiles && (displayLocation & PickerDisplayLocations.SharedFilesFolder) == 0)) {
                ICloudFolder localPickerFolder = picker.ServiceInternal.GetKnownFolder(KnownFolderKey.Root).Result;
                if (localPickerFolder != null) {
                    BaseRootPickerFolder localPicker = picker.CreateRootFolder(localPickerFolder, null, "3", iconImages, false);
                    combinedLocalRootFolder.AddLocalRootPickerFolder(localPicker);
                }
            }
        }

        /// <summary>
        /// Builds entries for one picker's service. With AddCloudStorage the picker's own root
        /// comes first, followed by placeholders for its creator. The parser registry is not
        /// cleared here, and FilterPickers may register another combined folder.
        /// </summary>
        public static WpfRootPickerEntries CreateCloudRootFolders(Picker picker, PickerDisplayLocations displayLocation, ulong caps, IconImages iconImages, Operation operation) {
            WpfRootPickerEntries rootPickerEntries = new WpfRootPickerEntries();
            VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder;

            if (operation == Operation.AddCloudStorage) {
                BaseRootPickerFolder rootPicker = picker.CreateRootFolder(null, null, string.Empty, iconImages, false);
                rootPickerEntries.Add(new WpfRootPickerEntry(rootPicker));
            }

            Picker[] pickers = FilterPickers(iconImages, displayLocation, caps, out combinedLocalRootFolder);
            bool isStandardVersion = HostApp.IsStandardVersion;

            // Find returns null when the picker's creator does not support several accounts, and
            // then no placeholder is added.
            var creator = PickerManager.Instance.FilterMultiAccountSupportCloudPickerCreator(caps).Find(p => p.Id == picker.PickerCreatorId);
            if (creator != null) {
                CreateDummyRootPickerEntries(pickers, creator, rootPickerEntries, isStandardVersion, iconImages);
            }
            
            return rootPickerEntries;
        }

        /// <summary>
        /// Both placeholders share one NotAuthPickerFolder. Traced cases: in the standard version,
        /// an existing account adds nothing. With no account and the creator's file-pane flag on, a
        /// file-pane entry is added, plus a non-file-pane one if not standard. With the flag off,
        /// or with an account in a non-standard version, only the non-file-pane entry is added.
        /// </summary>
        private static void CreateDummyRootPickerEntries(Picker[] pickers, PickerCreator creator, WpfRootPickerEntries rootPickerEntries, bool isStandardVersion, IconImages iconImages) {
            var specifiedPicker = Array.Find(pickers, p => p.PickerCreatorId == creator.Id);
            if (!isStandardVersion || specifiedPicker == null) {
                var pickerFolder = new NotAuthPickerFolder(null, creator, iconImages);

                bool isAddedOnFilePane = false;
                if (specifiedPicker == null) {
                    var dummyRootPickerEntry = new DummyWpfRootPickerEntry(pickerFolder, true);
                    if (dummyRootPickerEntry.IsShowOnFilePane) {
                        rootPickerEntries.Add(dummyRootPickerEntry);
                        isAddedOnFilePane = true;
                    }
                }

                if (!isAddedOnFilePane || !isStandardVersion) {
                    rootPickerEntries.Add(new DummyWpfRootPickerEntry(pickerFolder, false));
                }
            }
        }
    }
}
