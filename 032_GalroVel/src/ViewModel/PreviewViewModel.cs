/*
 * Backs the maximize-preview button. On a click it checks the licence, opens or reuses a single
 * PreviewWindow and previews the first selected entry. Local entries are previewed from their
 * FullPath. Cloud entries are downloaded into a fresh temporary folder, and the resulting path is
 * cached by file Id in _previewCache, where a null value marks a download in progress and an empty
 * string a failed one. When ListViewNavigator raises UnIntEvent, the window is force-closed and
 * the cached temporary folders are deleted.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.IO;
using System.Collections.Generic;
using System.Linq;

using GalroVel.Model;
using GalroVel.Model.ControlModel;
using GalroVel.Commands;
using GalroVel.View;


namespace GalroVel.ViewModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class PreviewViewModel : ControlBaseModel
    {
        private readonly ModelCommand _clickMaximizePreviewButtonCommand;
        /// <summary>
        /// Maps a cloud file Id to its downloaded path. The value is null while a download is under
        /// way, empty after a failed download, and otherwise the file inside a per-download
        /// temporary folder.
        /// </summary>
        private Dictionary<string, string> _previewCache = new Dictionary<string, string>();

        private ImageSource _previewImage = null;
        private Thickness _thickness;
        [Obfuscation(Exclude = true)]
        public Thickness Margin
        {
            get
            {
                return _thickness;
            }
            set
            {
                if (_thickness != value)
                {
                    _thickness = value;
                    this.Notify("Margin");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public ImageSource PreviewImage
        {
            get
            {
                return _previewImage;
            }

            set
            {
                if (_previewImage != value)
                {
                    _previewImage = value;
                    this.Notify("PreviewImage");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickMaximizePreviewButtonCommand { get { return _clickMaximizePreviewButtonCommand; } }

        /// <summary>
        /// Subscribes to UnIntEvent so that Unint runs before the navigator releases its native
        /// manager.
        /// </summary>
        public PreviewViewModel(int rowIndex,
                                ListViewNavigator listViewNavigator,
                                IBGTViewModels bGTViewModels)
            : base(rowIndex, 0, listViewNavigator, bGTViewModels)
        {
            _clickMaximizePreviewButtonCommand = new ModelCommand(new Action<object>(this.ExecuteClickMaximizePreviewButton),
                                                                  new Func<object, bool>(this.CanExecuteClickMaximizePreviewButton));

            this.ListViewNavigator.UnIntEvent += Unint;
        }

        private bool CanExecuteClickMaximizePreviewButton(object parameter)
        {
            return true;
        }

        private PreviewWindow _previewWindow;

        /// <summary>
        /// Non-pro users get the upgrade window and no preview. Only the first selected entry is
        /// previewed, and an empty selection leaves the window open with its previous content.
        /// </summary>
        private void ExecuteClickMaximizePreviewButton(object parameter)
        {
            if (!this.ListViewNavigator.IsProOrEvalProPhaseOrEnterprise)
            {
                this.ListViewNavigator.ShowUpgradeQuavoTorWindow(Properties.Resources.UPGRADE_WINDOW_PREVIEW_SUMMARY);
                return;
            }

            // The window is created once and reused on later clicks.
            if (_previewWindow == null)
            {
                // Create window
                _previewWindow = PreviewWindow.CreatePreviewWindow();
            }

            _previewWindow.Show();
            _previewWindow.Activate();

            // This is brittle, bad mainly because ViewModel knows about the view.
            _previewWindow.ViewModel.IsPreviewSupported = true;

            var selections = BGTViewModels.ListViewModel.GetSelectedEntries();

            if (selections == null ||
                selections.Length == 0)
            {
                return;
            }

            string reservedId = null;

            try
            {
                var entry = selections[0];

                if (entry == null)
                {
                    return;
                }

                if (entry is BGTCloudFile)
                {

                    string previewFile = null;
                    var fileEntry = entry as BGTCloudFile;
                    var found = _previewCache.TryGetValue(fileEntry.Id, out previewFile);

                    // Out-of-band deletion
                    if (found && !String.IsNullOrEmpty(previewFile) && !File.Exists(previewFile))
                    {
                        // Dropping the entry when its file is gone forces a new download below.
                        _previewCache.Remove(fileEntry.Id);
                        found = false;
                    }

                    _previewWindow.ViewModel.PreviewTitle = entry.Name;

                    // The Id is not cached yet, so it is reserved with null; a second click during
                    // the download then returns early instead of starting another download.
                    if (!found)
                    {
                        _previewWindow.ViewModel.IsPreviewReady = false;

                        // Reserve the key while we download.
                        _previewCache.Add(fileEntry.Id, null);
                        reservedId = fileEntry.Id;

                        CloudItemList download;


                        download = Utils.BGTEntryListToCloudItemList(selections.Take(1).ToList());

                        // Fetch the item for preview
                        ICustomCloud cloud = Utils.GetWzBGTcustomcloud(((BGTCloudFile)entry).PickerId, ((BGTCloudFile)entry).AuthId);

                        // A random subfolder of the temp path keeps each download separate, so
                        // ClearPreviewItemCache can later delete the whole folder.
                        var tempFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

                        Directory.CreateDirectory(tempFile);
                        if (cloud.DownloadCloudItem(download,
                                                    tempFile,
                                                    this.ListViewNavigator.WindowHandle,
                                                    Properties.Resources.TOOL_PREVIEW_DOWNLOAD_TITLE,
                                                    Properties.Resources.TOOL_PREVIEW_DOWNLOAD_BUTTON))
                        {
                            // The previewed path is the entry's Name inside tempFile.
                            previewFile = Path.Combine(tempFile, entry.Name);
                        }
                        else
                        {
                            // A failed download leaves no folder behind. Errors while deleting are
                            // ignored, and previewFile becomes empty.
                            try
                            {
                                Directory.Delete(tempFile, true);
                            }
                            catch
                            {

                            }
                            // Because the empty string is cached, later clicks for this Id reuse
                            // it and pass an empty path to Preview instead of downloading again.
                            previewFile = string.Empty;
                        }
                    }
                    else
                    {
                        // A cached null is a reservation made by a click whose download is still
                        // running, so this click does nothing.
                        if (previewFile == null)
                        {
                            // Download in progress.
                            return;
                        }
                    }

                    // Add to cache
                    _previewCache[((BGTCloudFile)entry).Id] = previewFile;

                    _previewWindow.Preview(previewFile);
                }
                else
                {

                    // Non-cloud entries need no download and no cache entry.
                    _previewWindow.Preview(entry.FullPath);
                }

            }
            catch (Exception)
            {
                string reserved;
                // The reservation is released only if it still holds null. A failure before the
                // download finished therefore lets the next click retry, while a completed path
                // stays cached. Apart from this, the exception is swallowed and the click ends
                // without a preview.
                if (reservedId != null && _previewCache.TryGetValue(reservedId, out reserved) && reserved == null)
                {
                    _previewCache.Remove(reservedId);
                }
            }
        }

        /// <summary>
        /// Uses the window's normal Close, whereas Unint calls ForceClosed.
        /// </summary>
        public void Close()
        {
            if (_previewWindow != null)
            {
                _previewWindow.Close();
            }
        }

        private void Unint()
        {
            if (_previewWindow != null)
            {
                // Bypass close blocking
                _previewWindow.ForceClosed();
            }

            ClearPreviewItemCache();
        }

        /// <summary>
        /// Deletes the folder that holds each cached file, which is that download's temporary
        /// folder. Failed downloads (empty values) are skipped, and any exception is swallowed so
        /// one entry cannot stop the rest. The dictionary itself is not cleared.
        /// </summary>
        private void ClearPreviewItemCache()
        {
            foreach (var kvp in _previewCache)
            {
                try
                {
                    // clear specific previews for save space ...
                    if (kvp.Value != string.Empty)
                    {
                        Directory.Delete(Path.GetDirectoryName(kvp.Value), true);
                    }

                }
                catch
                {

                }
            }
        }
    }
}
