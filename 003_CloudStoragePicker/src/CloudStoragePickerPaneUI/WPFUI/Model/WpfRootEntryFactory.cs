/*
 * Builds the root entries shown in the picker pane from the pickers the manager returns for a
 * capability mask. FilterPickers chooses which pickers get their own top-level entry according to
 * the display-location flags, and it can fold some pickers into one virtual combined local folder.
 * CreateRootFoldersInternal then turns each chosen picker into a root folder, registers most of
 * them with the shared WPF parser, and wraps each one in an entry. After that, dummy
 * not-yet-authorised entries are added for creators that support multiple accounts.
 * CreateRootPickerFolders clears the parser registry before a full rebuild, and
 * CreateCloudRootFolders builds entries for one cloud picker without clearing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CloudStorageService;
using CloudStoragePicker;
using PickerEntry = CloudStoragePicker.PickerEntry;

namespace CloudStoragePickerPaneUI.WPFUI.Model
{
    internal class WpfRootEntryFactory
    {
        /// <summary>
        /// Clearing comes first because every folder built below is registered again, including the
        /// combined local folder that FilterPickers creates and registers. FilterPickers must run
        /// before the loop, because Local-type pickers reuse the combined folder it hands back
        /// through the out parameter.
        /// </summary>
        public static WpfRootPickerEntries CreateRootPickerFolders(PickerDisplayLocations displayLocation, ulong caps, IconImages iconImages)
        {
            PickerEntryParser.WpfParser.ClearParsers();
            PickerEntry.VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder;
            return CreateRootFoldersInternal(FilterPickers(iconImages, displayLocation, caps, out combinedLocalRootFolder), caps, iconImages, combinedLocalRootFolder);
        }

        /// <summary>
        /// Walks the filtered pickers in order, so entry order follows picker order, and adds the
        /// dummy entries at the end. ShareFile roots need no known folder. The Local type reuses
        /// the combined folder, and gives no entry when that folder is null. Every other type first
        /// fetches its internal root known folder and is skipped when that folder is null or its
        /// type-specific check fails. Types not handled by any branch produce no entry.
        /// </summary>
        private static WpfRootPickerEntries CreateRootFoldersInternal(Picker[] pickers, ulong caps, IconImages iconImages, PickerEntry.VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder)
        {
            WpfRootPickerEntries rootPickerEntries = new WpfRootPickerEntries();
            foreach (var picker in pickers)
            {
                PickerEntry.BaseRootPickerFolder rootPickerFolder = null;

                if (picker.Type == PickerType.Sharefile)
                {
                    rootPickerFolder = picker.CreateRootFolder(null, null, string.Empty, iconImages, false);
                    PickerEntryParser.WpfParser.AddParser(rootPickerFolder);
                }
                else if (picker.Type == PickerType.Local)
                {
                    rootPickerFolder = combinedLocalRootFolder;
                }
                else
                {
                    // Result blocks this thread until the service returns. A faulted task throws
                    // an AggregateException at this point.
                    ICloudFolder knownFolder = picker.ServiceInternal.GetKnownFolder(KnownFolderKey.InternalRootFolder).Result;

                    if (knownFolder != null)
                    {
                        if (picker.Type == PickerType.Shared)
                        {
                            // A Shared picker gets a root entry only when UIFeature.Win10Feature
                            // is false.
                            if (!UIFeature.Win10Feature)
                            {
                                rootPickerFolder = picker.CreateRootFolder(knownFolder, null, "0", iconImages, false);
                                PickerEntryParser.WpfParser.AddParser(rootPickerFolder);
                            }
                        }
                        else if (picker.Type == PickerType.BuildIn)
                        {
                            rootPickerFolder = picker.CreateRootFolder(knownFolder, null, "2", iconImages, false);
                            PickerEntryParser.WpfParser.AddParser(rootPickerFolder);
                        }
                        else if (picker.Type == PickerType.Network)
                        {
                            try
                            {
                                // The network root is added only while the LanmanWorkstation
                                // Windows service reports Running. If querying the service throws,
                                // the catch below leaves the network entry out.
                                var serviceController = new System.ServiceProcess.ServiceController("LanmanWorkstation");
                                if (serviceController.Status == System.ServiceProcess.ServiceControllerStatus.Running)
                                {
                                    rootPickerFolder = picker.CreateRootFolder(knownFolder, null, "4", iconImages, false);
                                    PickerEntryParser.WpfParser.AddParser(rootPickerFolder);
                                }
                            }
                            catch (Exception exp)
                            {
                                var o = exp.InnerException;
                            }
                        }
                        else if (picker.Type == PickerType.OneDriveForBusiness)
                        {
                            Version osVersion = (Environment.OSVersion).Version;

                            // The folder is added when any one of these checks holds. For example,
                            // 6.1.7601 (major below 10) adds it, while 10.0.19045 with revision 0
                            // matches none of the checks and skips it.
                            if (osVersion.Major < 10 || osVersion.Minor < 0 || osVersion.Build < 17134 || osVersion.Revision < 0)
                            {
                                rootPickerFolder = picker.CreateRootFolder(knownFolder, null, "5", iconImages, false);
                                PickerEntryParser.WpfParser.AddParser(rootPickerFolder);
                            }
                        }
                        else if (picker.Type == PickerType.LocalAppdata)
                        {
                            rootPickerFolder = picker.CreateRootFolder(knownFolder, null, "6", iconImages, false);
                            PickerEntryParser.WpfParser.AddParser(rootPickerFolder);
                        }
                    }
                }

                // A null value means the picker was skipped by the checks above, so no entry is
                // added.
                if (rootPickerFolder != null)
                {
                    rootPickerEntries.Add(new WpfRootPickerEntry(rootPickerFolder));
                }
            }

            var isStandardVersion = HostApp.IsStandardVersion;
            // A dummy entry may be added for each creator that supports multiple accounts under
            // these caps; CreateDummyRootPickerEntries decides whether it is.
            foreach (PickerCreator creator in PickerManager.Instance.FilterMultiAccountSupportCloudPickerCreator(caps))
            {
                CreateDummyRootPickerEntries(pickers, creator, rootPickerEntries, isStandardVersion, iconImages);
            }

            return rootPickerEntries;
        }

        /// <summary>
        /// Returns the pickers that get a top-level entry: pickers not marked NeedCombine whose
        /// type flag is set, followed by the combined local picker when combining is on.
        /// InitCombineLocalPicker must run before CombineLocalPickers, because the second one adds
        /// children to the folder the first one creates.
        /// </summary>
        private static Picker[] FilterPickers(IconImages iconImages, PickerDisplayLocations displayLocation, ulong caps, out PickerEntry.VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder)
        {
            var pickers = PickerManager.Instance.GetPickers(caps);
            List<Picker> pickerList = new List<Picker>(pickers.Length);
            combinedLocalRootFolder = InitCombineLocalPicker(pickers, iconImages, displayLocation);
            CombineLocalPickers(pickers, pickerList, iconImages, combinedLocalRootFolder, displayLocation);

            if (combinedLocalRootFolder != null)
            {
                pickerList.Add(combinedLocalRootFolder.Picker);
            }

            return pickerList.ToArray();
        }

        private static PickerEntry.VirtualWpfCombinedLocalPickerFolder InitCombineLocalPicker(Picker[] pickers, IconImages iconImages, PickerDisplayLocations displayLocation)
        {
            // Combining happens only when the CombineLocalPickerFolder flag is set and a
            // Local-type picker exists. Otherwise this returns null and no folder is made for
            // Local pickers.
            if ((displayLocation & PickerDisplayLocations.CombineLocalPickerFolder) == PickerDisplayLocations.CombineLocalPickerFolder)
            {
                // Array.Find returns the first Local picker, so only that one becomes the base of
                // the combined folder.
                var localPicker = Array.Find(pickers, p => p.Type == PickerType.Local);

                if (localPicker != null)
                {
                    ICloudFolder knownFolder = localPicker.ServiceInternal.GetKnownFolder(KnownFolderKey.InternalRootFolder).Result;
                    // The combined folder is registered here because the main loop never registers
                    // the folder it uses for Local pickers.
                    var combinedLocalRootFolder = new PickerEntry.VirtualWpfCombinedLocalPickerFolder(localPicker.CreateRootFolder(knownFolder, null, "3", iconImages, false), knownFolder, iconImages, true);
                    PickerEntryParser.WpfParser.AddParser(combinedLocalRootFolder);
                    return combinedLocalRootFolder;
                }
            }

            return null;
        }

        private static void CombineLocalPickers(Picker[] pickers, List<Picker> pickerList, IconImages iconImages, PickerEntry.VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder, PickerDisplayLocations displayLocation)
        {
            for (int i = 0; i < pickers.Length; i++)
            {
                Picker picker = pickers[i];
                // A picker goes to the top level only if it is not marked NeedCombine and its type
                // flag is set. Every other picker falls through to the combined-folder path when a
                // combined folder exists. For example, a Shared picker whose Shared flag is clear
                // reaches AddLocalPickers.
                if (!picker.NeedCombine)
                {
                    if ((picker.Type == PickerType.Sharefile && ((displayLocation & PickerDisplayLocations.ShareFile) == PickerDisplayLocations.ShareFile)) ||
                        (picker.Type == PickerType.Shared && ((displayLocation & PickerDisplayLocations.Shared) == PickerDisplayLocations.Shared)) ||
                        (picker.Type == PickerType.BuildIn && ((displayLocation & PickerDisplayLocations.ThisPC) == PickerDisplayLocations.ThisPC)) ||
                        (picker.Type == PickerType.LocalAppdata && ((displayLocation & PickerDisplayLocations.LocalAppdata) == PickerDisplayLocations.LocalAppdata)) ||
                        (picker.Type == PickerType.Network && ((displayLocation & PickerDisplayLocations.Network) == PickerDisplayLocations.Network)) ||
                        (picker.Type == PickerType.OneDriveForBusiness && ((displayLocation & PickerDisplayLocations.OneDriveforBusiness) == PickerDisplayLocations.OneDriveforBusiness))
                       )
                    {
                        pickerList.Add(picker);
                        continue;
                    }
                }

                if (combinedLocalRootFolder != null)
                {
                    AddLocalPickers(i, picker, iconImages, combinedLocalRootFolder, displayLocation);
                }
            }
        }

        private static void AddLocalPickers(int index, Picker picker, IconImages iconImages, PickerEntry.VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder, PickerDisplayLocations displayLocation)
        {
            // Only two cases join the combined folder: ShareFile pickers with the ShareFile flag
            // set (which get here only when NeedCombine is true), and Shared pickers whose Shared
            // flag is clear. Any other picker that falls through is dropped. Children added here
            // are not registered with the parser.
            if ((picker.Type == PickerType.Sharefile && ((displayLocation & PickerDisplayLocations.ShareFile) == PickerDisplayLocations.ShareFile)) ||
                (picker.Type == PickerType.Shared && ((displayLocation & PickerDisplayLocations.Shared) == 0))
               )
            {
                ICloudFolder knownFolder = picker.ServiceInternal.GetKnownFolder(KnownFolderKey.InternalRootFolder).Result;
                if (knownFolder != null)
                {
                    PickerEntry.BaseRootPickerFolder rootPickerFolder = picker.CreateRootFolder(knownFolder, null, "3", iconImages, false);
                    combinedLocalRootFolder.AddLocalRootPickerFolder(rootPickerFolder);
                }
            }
        }

        /// <summary>
        /// For Login, the new picker's root comes first, built without a known folder and not
        /// registered here. FilterPickers then runs over all pickers for these caps, which can
        /// register the combined local folder again. A dummy entry is added only when this picker's
        /// creator is among the multi-account creators.
        /// </summary>
        public static WpfRootPickerEntries CreateCloudRootFolders(Picker picker, PickerDisplayLocations displayLocation,
            ulong caps, IconImages iconImages, Operation operation)
        {
            WpfRootPickerEntries rootPickerEntries = new WpfRootPickerEntries();

            if (operation == Operation.Login)
            {
                PickerEntry.BaseRootPickerFolder rootPickerFolder = picker.CreateRootFolder(null, null, string.Empty, iconImages, false);
                rootPickerEntries.Add(new WpfRootPickerEntry(rootPickerFolder));
            }

            PickerEntry.VirtualWpfCombinedLocalPickerFolder combinedLocalRootFolder;
            var pickers = FilterPickers(iconImages, displayLocation, caps, out combinedLocalRootFolder);
            var isStandardVersion = HostApp.IsStandardVersion;
            var creator = PickerManager.Instance.FilterMultiAccountSupportCloudPickerCreator(caps).Find(p => p.Id == picker.PickerCreatorId);
            if (creator != null)
            {
                CreateDummyRootPickerEntries(pickers, creator, rootPickerEntries, isStandardVersion, iconImages);
            }
            return rootPickerEntries;
        }

        /// <summary>
        /// Standard version with an existing picker for this creator: no dummy is added. Otherwise,
        /// when no picker exists, a file-pane dummy is added if it reports IsShowOnFilePane. A
        /// non-file-pane dummy is then added unless the file-pane one was added in the standard
        /// version. Examples: standard with no picker and shown gives 1 entry; non-standard with a
        /// picker gives only the non-file-pane one; non-standard with no picker and shown gives
        /// both.
        /// </summary>
        private static void CreateDummyRootPickerEntries(Picker[] pickers, PickerCreator creator, WpfRootPickerEntries rootPickerEntries, bool isStandardVersion, IconImages iconImages)
        {
            var picker = Array.Find(pickers, p => p.PickerCreatorId == creator.Id);

            if (isStandardVersion && picker != null)
            {
                return;
            }

            var pickerEntry = new PickerEntry.NotAuthPickerFolder(null, creator, iconImages);
            bool isAdd = false;
            if (picker == null)
            {
                var rootPickerEntry = new DummyWpfRootPickerEntry(pickerEntry, true);
                if (rootPickerEntry.IsShowOnFilePane)
                {
                    rootPickerEntries.Add(rootPickerEntry);
                    isAdd = true;
                }
            }

            if ((!isAdd || !isStandardVersion))
            {
                rootPickerEntries.Add(new DummyWpfRootPickerEntry(pickerEntry, false));
            }
        }
    }
}
