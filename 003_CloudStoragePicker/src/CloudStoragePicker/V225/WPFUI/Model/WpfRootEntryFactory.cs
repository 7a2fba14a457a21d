/*
 * Builds the observable list of root entries for the WPF picker tree from the pickers that
 * PickerManager returns for a capability mask. CreateRootPickerFolders clears the shared parser
 * registry. FilterPickers then splits the pickers into standalone ones and ones folded into one
 * combined local root folder. CreateRootFoldersInternal turns each standalone picker into a root
 * entry and then appends placeholder entries for cloud picker creators that support multiple
 * accounts. Several steps read the Result of GetKnownFolder tasks, so the whole build blocks the
 * calling thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CloudStorageService;
using CloudStoragePicker.PickerEntry;

namespace CloudStoragePicker.V225.WPFUI.Model
{
    class WpfRootEntryFactory
    {
        public static WpfRootPickerEntries CreateRootPickerFolders(PickerDisplayLocations displayLocation, UInt64 caps, IconImages iconImages)
        {
            // Clearing must come before FilterPickers, because InitCombineLocalPicker registers
            // the combined local folder with this same parser; clearing later would drop that
            // registration.
            PickerEntryParser.WpfParser.ClearParsers();
            Picker[] pickers = FilterPickers(iconImages, displayLocation, caps, out VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder);
            return CreateRootFoldersInternal(pickers, caps, iconImages, combinedLocalRootFolder);
        }

        /// <summary>
        /// Entry order follows the filtered picker order, so the combined local entry, appended
        /// last by FilterPickers, comes after the standalone roots and before the placeholders. A
        /// picker whose type matches no branch, or whose known folder is null, adds nothing.
        /// </summary>
        static WpfRootPickerEntries CreateRootFoldersInternal(Picker[] pickers, UInt64 caps, IconImages iconImages, VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder)
        {
            var pickerRootEntries = new WpfRootPickerEntries();
            for (int i = 0; i < pickers.Length; i++)
            {
                BaseRootPickerFolder rootPickerFolder = null;
                Picker thePicker = pickers[i];

                if (thePicker.Type == PickerType.CloudPicker)
                {
                    // supports multi-account.
                    rootPickerFolder = thePicker.CreateRootFolder(null, null, string.Empty, iconImages);
                    // Each root created in this loop is registered with the shared parser; the
                    // combined local folder is not registered again here because
                    // InitCombineLocalPicker already did it.
                    PickerEntryParser.WpfParser.AddParser(rootPickerFolder as IParserRootFolderCluster);
                }
                else if (thePicker.Type == PickerType.LocalPicker)
                {
                    // A local-type picker reuses the combined folder built in FilterPickers
                    // instead of creating a new root; if none was built this stays null and no
                    // entry is added.
                    rootPickerFolder = combinedLocalRootFolder;
                }
                else
                {
                    // Reading Result blocks until the known-folder task finishes; a faulted task
                    // rethrows here wrapped in an AggregateException.
                    var knowFolderTask = thePicker.ServiceInternal.GetKnownFolder(KnownFolderKey.Unknown);
                    ICloudFolder knowFolder = knowFolderTask.Result;
                    if (knowFolder != null)
                    {
                        if (thePicker.Type == PickerType.SharedArchiveFiles)
                        {
                            // Shared archive files get a tree root only while the Win10 feature
                            // flag is off.
                            if (!UIFeature.Win10Feature)
                            {
                                rootPickerFolder = thePicker.CreateRootFolder(knowFolder, null, "0", iconImages);
                                PickerEntryParser.WpfParser.AddParser(rootPickerFolder as IParserRootFolderCluster);
                            }
                        }
                        else if (thePicker.Type == PickerType.RecentFiles)
                        {
                            rootPickerFolder = thePicker.CreateRootFolder(knowFolder, null, "2", iconImages);
                            PickerEntryParser.WpfParser.AddParser(rootPickerFolder as IParserRootFolderCluster);
                        }
                        else if (thePicker.Type == PickerType.NetworkPicker)
                        {
                            rootPickerFolder = thePicker.CreateRootFolder(knowFolder, null, "4", iconImages);
                            PickerEntryParser.WpfParser.AddParser(rootPickerFolder as IParserRootFolderCluster);
                        }
                        else if (thePicker.Type == PickerType.RecycleBin)
                        {
                            rootPickerFolder = thePicker.CreateRootFolder(knowFolder, null, "5", iconImages);
                            PickerEntryParser.WpfParser.AddParser(rootPickerFolder as IParserRootFolderCluster);
                        }
                        else if (thePicker.Type == PickerType.Downloads)
                        {
                            rootPickerFolder = thePicker.CreateRootFolder(knowFolder, null, "6", iconImages);
                            PickerEntryParser.WpfParser.AddParser(rootPickerFolder as IParserRootFolderCluster);
                        }
                    }
                }

                // Null means the picker was skipped by every branch above.
                if (rootPickerFolder !=null)
                {
                    pickerRootEntries.Add(new WpfRootPickerEntry(rootPickerFolder));
                }
            }

            //add dummy entry for unnotified cloud picker if single-account
            bool hostAppIsStandard = HostApp.IsStandardVersion;
            // Second pass: placeholder entries for multi-account cloud creators, each matched to a
            // built picker by creator id.
            var creators = PickerManager.Instance.FilterMultiAccountSupportCloudPickerCreator(caps);
            foreach (PickerCreator creator in creators)
            {
                Picker existingPicker = Array.Find(pickers, delegate (Picker picker)
                {
                    return picker.PickerCreatorId == creator.Id;
                });

                //here, for single account for the time being
                if (hostAppIsStandard && existingPicker != null)
                {
                    // In the standard host app, a creator that already has a picker gets no
                    // placeholder at all.
                    continue;
                }

                var dummyFolder = new NotAuthPickerFolder(null, creator, iconImages);

                // if add as loged out picker, it could not do anything nor be unRegistered.
                // we should add it as a visiable only on account pane, but no root folder registered on tree.
                bool bIsOnFilePane = false;
                // A file-pane placeholder is tried only when the creator has no picker, and it is
                // kept only if its registry-backed IsShowOnFilePane is true.
                if (existingPicker == null)
                {
                    DummyWpfRootPickerEntry dummyRootPicker = new DummyWpfRootPickerEntry(dummyFolder, true);
                    if (dummyRootPicker.IsShowOnFilePane)
                    {
                        pickerRootEntries.Add(dummyRootPicker);
                        bIsOnFilePane = true;
                    }
                }

                // Cases: standard host, no picker, flag on gives one file-pane entry; standard, no
                // picker, flag off gives one non-file-pane entry; other host with a picker gives
                // one non-file-pane entry; other host, no picker, flag on gives two entries.
                if (bIsOnFilePane == false || (hostAppIsStandard == false))
                {
                    pickerRootEntries.Add(new DummyWpfRootPickerEntry(dummyFolder, false));
                }
            }

            return pickerRootEntries;
        }

        /// <summary>
        /// Returns the standalone pickers, plus the combined folder's picker appended last when one
        /// was built; that folder goes back through the out parameter.
        /// </summary>
        static Picker[] FilterPickers(IconImages iconImages, PickerDisplayLocations displayLocation, UInt64 caps, out VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder)
        {
            Picker[] allPickers = PickerManager.Instance.GetPickers(caps);
            var retVal = new List<Picker>(allPickers.Length);
            // The combined folder must exist before CombineLocalPickers runs, because that step
            // adds sub-roots into it.
            combinedLocalRootFolder = InitCombineLocalPicker(allPickers, iconImages, displayLocation);
            CombineLocalPickers(allPickers, retVal, iconImages, combinedLocalRootFolder, displayLocation);
            if (combinedLocalRootFolder != null)
            {
                retVal.Add(combinedLocalRootFolder.Picker);
            }
            return retVal.ToArray();
        }

        /// <summary>
        /// Builds the combined local root only when the CombinedLocalPanelFilePane flag is set and
        /// a local-type picker exists; the first such picker is used. Returning null turns off all
        /// folding in CombineLocalPickers.
        /// </summary>
        static VirtualWpfCombinedLocalPickerFolder InitCombineLocalPicker(Picker[] pickers, IconImages iconImages, PickerDisplayLocations displayLocation)
        {
            if ((displayLocation & PickerDisplayLocations.CombinedLocalPanelFilePane) != 0)
            {
                var localPicker = Array.Find(pickers, delegate (Picker p)
                {
                    return p.Type == PickerType.LocalPicker;
                });

                if (localPicker != null)
                {
                    var task = localPicker.ServiceInternal.GetKnownFolder(KnownFolderKey.Unknown);
                    ICloudFolder knowFolder = task.Result;
                    var entry = new VirtualWpfCombinedLocalPickerFolder(localPicker.CreateRootFolder(knowFolder, null, "3", iconImages), knowFolder, iconImages, true);
                    PickerEntryParser.WpfParser.AddParser(entry);
                    return entry;
                }
            }
            return null;
        }

        /// <summary>
        /// A picker that does not need combining and whose type has its own tree-view flag set
        /// becomes standalone. Every other picker goes to AddLocalPickers if a combined folder
        /// exists, and is otherwise dropped.
        /// </summary>
        static void CombineLocalPickers(Picker[] pickers, List<Picker> pickerList, IconImages iconImages, VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder, PickerDisplayLocations displayLocation)
        {
            for (int i = 0; i != pickers.Length; ++i)
            {
                Picker picker = pickers[i];
                if (!picker.NeedCombine
                    && ((picker.Type == PickerType.CloudPicker && (displayLocation & PickerDisplayLocations.CloudPanelTreeView) != 0)
                    || (picker.Type == PickerType.SharedArchiveFiles && (displayLocation & PickerDisplayLocations.SharedFilesPanelTreeView) != 0)
                    || (picker.Type == PickerType.RecentFiles && (displayLocation & PickerDisplayLocations.RecentFilesViewTreeView) != 0)
                    || (picker.Type == PickerType.RecycleBin && (displayLocation & PickerDisplayLocations.RecycleBinViewTreeView) != 0)
                    || (picker.Type == PickerType.NetworkPicker && (displayLocation & PickerDisplayLocations.NetworkFilesViewTreeView) != 0)
                    || (picker.Type == PickerType.Downloads && (displayLocation & PickerDisplayLocations.DownloadViewTreeView) != 0)))
                {
                    pickerList.Add(picker);
                    continue;
                }

                if (combinedLocalRootFolder != null)
                {
                    AddLocalPickers(i, picker, iconImages, combinedLocalRootFolder, displayLocation);
                }
            }
        }

        /// <summary>
        /// Cloud pickers reach here with their flag set only when NeedCombine is true.
        /// Shared-archive and recent-files pickers fold in when their own flag is clear. Any other
        /// picker, such as a recycle bin picker without its flag, ends up in no list.
        /// </summary>
        static void AddLocalPickers(int index, Picker picker, IconImages iconImages, VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder, PickerDisplayLocations displayLocation)
        {
            if (picker.Type == PickerType.CloudPicker && (displayLocation & PickerDisplayLocations.CloudPanelTreeView) != 0
                || (picker.Type == PickerType.SharedArchiveFiles && (displayLocation & PickerDisplayLocations.SharedFilesPanelTreeView) == 0)
                || (picker.Type == PickerType.RecentFiles && (displayLocation & PickerDisplayLocations.RecentFilesViewTreeView) == 0)
            )
            {
                var task = picker.ServiceInternal.GetKnownFolder(KnownFolderKey.Unknown);
                ICloudFolder knowFolder = task.Result;
                // A null known folder leaves the picker out of the combined folder.
                if (knowFolder != null)
                {
                    var rootFolder = picker.CreateRootFolder(knowFolder, null, "3", iconImages);
                    combinedLocalRootFolder.AddLocalRootPickerFolder(rootFolder);
                }
            }
        }
    }
}
