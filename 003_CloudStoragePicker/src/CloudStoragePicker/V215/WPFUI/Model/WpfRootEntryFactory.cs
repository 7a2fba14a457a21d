/*
 * Builds the root entries shown in the picker's file pane. CreateRootPickerFolders clears the
 * shared WpfParser registry. FilterPickers then takes the pickers for the given caps and decides,
 * from each picker's type, NeedCombine and the display-location flags, whether the picker gets its
 * own root, is merged into one combined local root, or is left out. CreateRootFoldersInternal
 * turns each kept picker into a root folder, registers each folder it creates with WpfParser, and
 * then appends placeholder entries for multi-account cloud creators. The registry must be cleared
 * before folders are added, and the combined root must exist before pickers are merged into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace CloudStoragePicker.V215.WPFUI.Model
{
    using CloudStorageService;

    using CloudStoragePicker.PickerEntry;

    class WpfRootEntryFactory
    {

        /// <summary>
        /// caps selects which pickers PickerManager returns; displayLocation carries the File_
        /// flags tested below.
        /// </summary>
        public static WpfRootPickerEntries CreateRootPickerFolders(PickerDisplayLocations displayLocation, ulong caps, IconImages iconImages)
        {
            PickerEntryParser.WpfParser.ClearParsers();

            VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder;

            var pickers = FilterPickers(iconImages, displayLocation, caps, out combinedLocalRootFolder);

            return CreateRootFoldersInternal(pickers, caps, iconImages, combinedLocalRootFolder);
        }

        private static WpfRootPickerEntries CreateRootFoldersInternal(Picker[] pickers, ulong caps, IconImages iconImages, VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder)
        {
            var rootFolders = new WpfRootPickerEntries();

            // Every Local-type picker in the array maps to the same combinedLocalRootFolder; when
            // no combined root was made, that is null and no entry is added.
            for (int i = 0; i < pickers.Length; i++)
            {
                BaseRootPickerFolder localFolder = null;

                var picker = pickers[i];


                if (picker.Type == PickerType.Custom)
                {
                    localFolder = picker.CreateRootFolder(null, null, string.Empty, iconImages, false);
                    PickerEntryParser.WpfParser.AddParser(localFolder);
                }
                else if (picker.Type != PickerType.Local)
                {
                    // Blocks on the service's Desktop known folder; a null result adds no root for
                    // this picker.
                    var rootFolder = picker.ServiceInternal.GetKnownFolder(KnownFolderKey.Desktop).Result;

                    if (rootFolder != null)
                    {
                        if (picker.Type == PickerType.PictureLibrary)
                        {
                            // A picture library gets its own root only when UIFeature.Win10Feature
                            // is false.
                            if (!UIFeature.Win10Feature)
                            {
                                // Each library type passes its own fixed string tag to
                                // CreateRootFolder; types not listed in this chain get no root.
                                localFolder = picker.CreateRootFolder(rootFolder, null, "0", iconImages, false);
                                PickerEntryParser.WpfParser.AddParser(localFolder);
                            }
                        }
                        else if (picker.Type == PickerType.Share)
                        {
                            localFolder = picker.CreateRootFolder(rootFolder, null, "2", iconImages, false);
                            PickerEntryParser.WpfParser.AddParser(localFolder);
                        }
                        else if (picker.Type == PickerType.MusicLibrary)
                        {
                            localFolder = picker.CreateRootFolder(rootFolder, null, "4", iconImages, false);
                            PickerEntryParser.WpfParser.AddParser(localFolder);
                        }
                        else if (picker.Type == PickerType.VideoLibrary)
                        {
                            localFolder = picker.CreateRootFolder(rootFolder, null, "5", iconImages, false);
                            PickerEntryParser.WpfParser.AddParser(localFolder);
                        }
                        else if (picker.Type == PickerType.DocumentsLibrary)
                        {
                            localFolder = picker.CreateRootFolder(rootFolder, null, "6", iconImages, false);
                            PickerEntryParser.WpfParser.AddParser(localFolder);
                        }
                    }
                }
                else
                {
                    localFolder = combinedLocalRootFolder;
                }

                if (localFolder != null)
                {
                    rootFolders.Add(new WpfRootPickerEntry(localFolder));
                }
            }


            // On the standard version, a creator that already has a picker in the filtered list
            // gets no placeholder.
            bool hasAdded = HostApp.IsStandardVersion;

            foreach (var creator in PickerManager.Instance.FilterMultiAccountSupportCloudPickerCreator(caps))
            {
                var picker = Array.Find(pickers, p => p.PickerCreatorId == creator.Id);
                if (hasAdded && picker != null)
                {
                    continue;
                }

                // On the non-standard version the false-flag placeholder is always added, preceded
                // by a true-flag one when no picker exists and it shows on the file pane. On the
                // standard version with no picker, the true-flag placeholder is added if it shows;
                // otherwise the false-flag one is added.
                var notAuthFolder = new NotAuthPickerFolder(null, creator, iconImages);

                bool needAddOwnVer = false;
                if (picker == null)
                {
                    var notAuthEntry = new DummyWpfRootPickerEntry(notAuthFolder, true);
                    if (notAuthEntry.IsShowOnFilePane)
                    {
                        rootFolders.Add(notAuthEntry);
                        needAddOwnVer = true;
                    }
                }

                if (!needAddOwnVer || !hasAdded)
                {
                    rootFolders.Add(new DummyWpfRootPickerEntry(notAuthFolder, false));
                }
            }
            return rootFolders;
        }


        private static Picker[] FilterPickers(IconImages iconImages, PickerDisplayLocations displayLocation, ulong caps,
                                                                      out VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder)
        {
            Picker[] originalPickers = PickerManager.Instance.GetPickers(caps);

            // Sized for the case where every picker stays standalone.
            List<Picker> pickerList = new List<Picker>(originalPickers.Length);

            // The combined root is made first so CombineLocalPickers can merge into it; its picker
            // is appended after all standalone pickers.
            combinedLocalRootFolder = InitCombineLocalPicker(originalPickers, iconImages, displayLocation);

            CombineLocalPickers(originalPickers, pickerList, iconImages, combinedLocalRootFolder, displayLocation);

            if (combinedLocalRootFolder != null)
            {
                pickerList.Add(combinedLocalRootFolder.Picker);
            }
            return pickerList.ToArray();
        }

        private static VirtualWpfCombinedLocalPickerFolder InitCombineLocalPicker(Picker[] pickers, IconImages iconImages, PickerDisplayLocations displayLocation)
        {
            // Needs both the File_CombineLocalRoot flag and a Local-type picker, otherwise it
            // returns null. The root is built on that picker's Desktop folder, which is waited for
            // with Result, and registered with WpfParser.
            if ((displayLocation & PickerDisplayLocations.File_CombineLocalRoot) != 0)
            {
                var localPicker = Array.Find(pickers, p => p.Type == PickerType.Local);
                if (localPicker != null)
                {
                    var desktopFolder = localPicker.ServiceInternal.GetKnownFolder(KnownFolderKey.Desktop).Result;
                    var combinedLocalFolder = new VirtualWpfCombinedLocalPickerFolder(localPicker.CreateRootFolder(desktopFolder, null, "3", iconImages, false),
                                                desktopFolder, iconImages, true);
                    PickerEntryParser.WpfParser.AddParser(combinedLocalFolder);
                    return combinedLocalFolder;
                }
            }
            return null;

        }

        private static void CombineLocalPickers(Picker[] pickers, List<Picker> pickerList, IconImages iconImages, VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder, PickerDisplayLocations displayLocation)
        {
            for (int pickerIndex = 0; pickerIndex < pickers.Length; pickerIndex++)
            {
                var picker = pickers[pickerIndex];
                // A picker stays standalone only when NeedCombine is false and its type's
                // show-root flag is set; every other picker takes the merge branch. For example,
                // Share with File_ShowShareRoot set stays standalone, Share without it is merged,
                // and Local always takes the merge branch.
                if (picker.NeedCombine || 
                     (!(picker.Type == PickerType.Custom && (displayLocation & PickerDisplayLocations.File_ShowNetworkRoot) != 0) &&
                      !(picker.Type == PickerType.DocumentsLibrary && (displayLocation & PickerDisplayLocations.File_ShowDocumentLibraryRoot) != 0) &&
                      !(picker.Type == PickerType.MusicLibrary && (displayLocation & PickerDisplayLocations.File_ShowMusicLibraryRoot) != 0) &&
                      !(picker.Type == PickerType.Share && (displayLocation & PickerDisplayLocations.File_ShowShareRoot) != 0) &&
                      !(picker.Type == PickerType.VideoLibrary && (displayLocation & PickerDisplayLocations.File_ShowVideoLibraryRoot) != 0) &&
                      !(picker.Type == PickerType.PictureLibrary && (displayLocation & PickerDisplayLocations.File_ShowPictureLibraryRoot) != 0)))
                {
                    // Without a combined root, pickers in this branch are left out entirely.
                    if (combinedLocalRootFolder != null)
                    {
                        AddLocalPickers(pickerIndex, picker, iconImages, combinedLocalRootFolder, displayLocation);
                    }
                }
                else
                {
                    pickerList.Add(picker);
                }
            }
        }

        private static void AddLocalPickers(int index, Picker picker, IconImages iconImages, VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder, PickerDisplayLocations displayLocation)
        {
            // Three cases are merged: Custom when File_ShowNetworkRoot is set, which reaches here
            // only when NeedCombine is true, and PictureLibrary or Share when their show-root flag
            // is clear. Other types, such as a documents library without its flag or Local itself,
            // add nothing.
            if ((picker.Type == PickerType.Custom && (displayLocation & PickerDisplayLocations.File_ShowNetworkRoot) != 0) ||
                (picker.Type == PickerType.PictureLibrary && (displayLocation & PickerDisplayLocations.File_ShowPictureLibraryRoot) == 0) ||
                (picker.Type == PickerType.Share && (displayLocation & PickerDisplayLocations.File_ShowShareRoot) == 0))
            {
                // Uses the picker's own Desktop folder and blocks on Result; a null folder adds
                // nothing.
                var desktopFolder = picker.ServiceInternal.GetKnownFolder(KnownFolderKey.Desktop).Result;
                if (desktopFolder != null)
                {
                    var localFolder = picker.CreateRootFolder(desktopFolder, null, "3", iconImages, false);
                    combinedLocalRootFolder.AddLocalRootPickerFolder(localFolder);
                }
            }

        }
    }
}
