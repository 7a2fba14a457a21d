using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService;
using CloudStoragePicker.V240.WPFUI;
using CloudStoragePicker.PickerEntry;
using CloudStoragePicker.V230.WPFUI;
using CloudStoragePicker.V240.WPFUI.Model;
namespace CloudStoragePicker.WPFUI
{
    internal static class WPFPinManager
    {
        #region Pin Item
        /// <summary>
        /// ParsePath holds the archive path, then "||", then the path inside the archive, and pos
        /// is the index of "||". For example, "dir\a.zip||sub\x.txt" gives pos 9, currentPathLevel
        /// "sub\x.txt" and serverPath "dir\a.zip".
        /// </summary>
        public static Task<bool> OpenZipMemberItem(Picker picker,WpfPinEntry pinEntry,int pos,IQuickAccessContext RootContext)
        {
            // The result comes only through tcs. Any exception thrown before the load continuation
            // is attached ends as PinItemNotFoundException.
            return Task<bool>.Factory.StartNewTCS<bool>
            (tcs =>
            {
                try
                {
                    // This is set before the lookup, so it holds the pin even when the lookup
                    // fails.
                    PinManager.CurrentSelectItem = pinEntry.PinInfo;
                    string currentPathLevel = pinEntry.PinInfo.ParsePath.Substring(pos + "||".Length);
                    string serverPath = pinEntry.PinInfo.ParsePath.Substring(0, pos);
                    // For "dir\a.zip" the index is 3 and the name looked up is "a.zip". With no
                    // separator LastIndexOf gives -1, so the whole serverPath is used.
                    int index = serverPath.LastIndexOf(Path.DirectorySeparatorChar.ToString());
                    CloudStorageService.ICloudFile file = picker.ServiceInternal.GetFileById(pinEntry.PinInfo.EntryId, serverPath.Substring(index + Path.DirectorySeparatorChar.ToString().Length));
                    IPickerFile pickerEntry = new FakePickerFile(picker.ShortDesc, picker, file, RootContext.IconImages);
                   
                    WpfCloudFile nCloudFileInfo = new WpfCloudFile(pickerEntry);
                    // FTPWinDrag entries must finish loading before the file pane is told to open
                    // them. Other picker types open at once.
                    if(nCloudFileInfo.Picker.Type == PickerType.FTPWinDrag)
                    {
                        DownloadList selectList = new DownloadList(new DownloadItem(nCloudFileInfo.Picker, pickerEntry.Entry, string.Empty));
                        if (selectList.Count > 0)
                        {
                            selectList[0].entry.Load().ContinueWithTCSTaskInContext(tcs, task =>
                            {
                                switch (task.Status)
                                {
                                    case TaskStatus.RanToCompletion:
                                        // The inner path is opened only after the file pane
                                        // accepts the archive. A refusal completes with false
                                        // rather than an error.
                                        if (RootContext.Callback.OnFilePaneOpenByQuickAccess(MenuItemOperation.AddButton, selectList))
                                        {
                                            RootContext.Callback.OnFilePaneOpenPathByQuickAccess(currentPathLevel, pinEntry.PinInfo.IsFile);
                                            tcs.TrySetResult(true);
                                        }
                                        else
                                        {
                                            tcs.TrySetResult(false);
                                        }
                                        break;
                                    case TaskStatus.Canceled:
                                        tcs.TrySetCanceled();
                                        break;
                                    case TaskStatus.Faulted:
                                        Exception error = task.Exception.InnerException;
                                        // Network and connection failures pass through unchanged
                                        // so callers can tell them apart from a missing pin. Every
                                        // other failure becomes PinItemNotFoundException.
                                        if (error is CloudNoNetworkConnnectionException || error is CloudConnectFailureException)
                                        {
                                            tcs.TrySetException(error);
                                        }
                                        else
                                        {
                                            tcs.TrySetException(new PinItemNotFoundException());
                                        }
                                        break;
                                    default:
                                        throw new InvalidOperationException("Task not completed");
                                }
                            });
                        }
                        else
                        {
                            // An empty list counts as success without opening anything.
                            tcs.TrySetResult(true);
                        }
                    }
                    else
                    {
                        // A zip opens the archive and then the inner path. Anything else opens its
                        // full path, and currentPathLevel goes unused. In this branch the result
                        // is true whatever the callbacks return.
                        if (FilesOpUtils.ValidateZipFile(pickerEntry.Name))
                        {
                            DownloadList selectList = new DownloadList(new DownloadItem(nCloudFileInfo.Picker, pickerEntry.Entry, string.Empty));
                            if (selectList.Count > 0)
                            {
                                RootContext.Callback.OnFilePaneOpenByQuickAccess(MenuItemOperation.AddButton, selectList);
                            }
                            RootContext.Callback.OnFilePaneOpenPathByQuickAccess(currentPathLevel, pinEntry.PinInfo.IsFile);
                        }
                        else
                        {
                            RootContext.Callback.OnActionPaneOpenInFilePane(pickerEntry.FullPath);
                        }

                        tcs.TrySetResult(true);
                    }
                }
                catch (Exception)
                {
                    tcs.TrySetException(new PinItemNotFoundException());
                }
            });
        }

        /// <summary>
        /// Same flow as OpenZipMemberItem, but the file is looked up by its pinned name and no
        /// inner path is opened.
        /// </summary>
        public static Task<bool> OpenLocalOrCloudFile(Picker picker, WpfPinEntry pinEntry, IQuickAccessContext RootContext)
        {
            return Task<bool>.Factory.StartNewTCS<bool>
            (tcs =>
            {
                try
                {
                    PinManager.CurrentSelectItem = pinEntry.PinInfo;
                    CloudStorageService.ICloudFile file = picker.ServiceInternal.GetFileById(pinEntry.PinInfo.EntryId, pinEntry.PinInfo.Name);
                    IPickerFile pickerEntry = new FakePickerFile(picker.ShortDesc, picker, file, RootContext.IconImages);

                    WpfCloudFile nCloudFileInfo = new WpfCloudFile(pickerEntry);
                    if (nCloudFileInfo.Picker.Type == PickerType.FTPWinDrag)
                    {
                        DownloadList selectList = new DownloadList(new DownloadItem(nCloudFileInfo.Picker, pickerEntry.Entry, string.Empty));
                        if (selectList.Count > 0)
                        {
                            selectList[0].entry.Load().ContinueWithTCSTask(tcs, task =>
                            {
                                switch (task.Status)
                                {
                                    case TaskStatus.RanToCompletion:
                                        // For this creator id the file pane call is posted to the
                                        // scheduler of the synchronization context current when
                                        // the continuation runs. tcs completes only after that
                                        // call has run.
                                        if (nCloudFileInfo.Picker.PickerCreatorId == 45)
                                        {
                                            Task.Factory.StartNew(() =>
                                            {
                                                RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.AddButton, selectList);
                                                tcs.TrySetResult(true);
                                            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());

                                        }
                                        else
                                        {
                                            RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.AddButton, selectList);
                                            tcs.TrySetResult(true);
                                        }
                                        break;
                                    case TaskStatus.Canceled:
                                        tcs.TrySetCanceled();
                                        break;
                                    case TaskStatus.Faulted:
                                        Exception error = task.Exception.InnerException;
                                        if (error is CloudNoNetworkConnnectionException || error is CloudConnectFailureException)
                                        {
                                            tcs.TrySetException(error);
                                        }
                                        else
                                        {
                                            tcs.TrySetException(new PinItemNotFoundException());
                                        }
                                        break;
                                    default:
                                        throw new InvalidOperationException("Task not completed");
                                }
                            });
                        }
                        else
                        {
                            tcs.TrySetResult(true);
                        }
                    }
                    else
                    {
                        if (FilesOpUtils.ValidateZipFile(pickerEntry.Name))
                        {
                            DownloadList selectList = new DownloadList(new DownloadItem(nCloudFileInfo.Picker, pickerEntry.Entry, string.Empty));
                            if (selectList.Count > 0)
                            {
                                RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.AddButton, selectList);
                            }
                        }
                        else
                        {
                            RootContext.Callback.OnActionPaneOpenInFilePane(pickerEntry.FullPath);
                        }

                        tcs.TrySetResult(true);
                    }
                }
                catch (Exception)
                {
                    tcs.TrySetException(new PinItemNotFoundException());
                }
            });
        }
        #endregion
    }
}
