/*
 * Wraps a picker file as a pane entry whose shown values fill in once the picker file has loaded:
 * either at once in the constructor, or in a continuation on the creating thread's synchronization
 * context. Rename swaps in the picker file the rename returns and reloads the values. Delete,
 * recycle and move forward to the picker file when it supports them and otherwise return faulted
 * tasks. The date taken is fetched separately, and only when asked for.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CloudStoragePicker;
using CloudStorageService;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Model
{
    /// <summary>
    /// A file of this version's file pane: shown once its picker file has loaded (name, type,
    /// size, dates, attributes, and for an image the date it was taken), renamed, deleted or
    /// moved through it.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfCloudFile : WpfCloudEntry
    {
        /// <summary>
        /// A successful rename replaces this, so every later call goes to the renamed file.
        /// </summary>
        private IPickerFile _pickerFile;
        private long _size;
        /// <summary>
        /// Requests the separate date-taken load in OnLoad; this is fixed for the entry's life.
        /// </summary>
        private readonly bool _loadDateTaken;

        public WpfCloudFile(IPickerFile pickerFile, CancellationToken cancellationToken, bool loadDateTaken)
            : base(pickerFile)
        {
            _cancellationToken = cancellationToken;
            _pickerFile = pickerFile;
            _picker = pickerFile.Picker;
            _loadDateTaken = loadDateTaken;
            // When the file is not yet loaded, FromCurrentSynchronizationContext needs a current
            // context and throws without one. The continuation runs only if Load completes without
            // fault or cancellation, so a failed load leaves the entry's values unset.
            if (pickerFile.Loaded)
                OnLoad();
            else
                pickerFile.Load().ContinueWith(task => OnLoad(), CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion,
                    TaskScheduler.FromCurrentSynchronizationContext());
        }

        public long Size
        {
            get { return _size; }
            private set
            {
                _size = value;
                Notify("Size");
            }
        }

        public override bool SupportMove
        {
            get { return _pickerFile.SupportMove; }
        }

        public override bool SupportCopy
        {
            get { return _pickerFile.SupportCopy; }
        }

        public override bool SupportOpenWith
        {
            get { return true; }
        }

        /// <summary>
        /// The entry (and its id) is set once the file has loaded; unknown dates stay empty.
        /// </summary>
        private void OnLoad()
        {
            _entry = _pickerFile;
            _picker = _pickerFile.Picker;
            Size = _pickerFile.FileSize;
            // A default DateTime counts as unknown and is shown empty, not as that date.
            Time = _pickerFile.ModifiedDate == default(DateTime) ? (DateTime?)null : _pickerFile.ModifiedDate;
            DateCreated = _pickerFile.CreateDate == default(DateTime) ? (DateTime?)null : _pickerFile.CreateDate;
            SortGroup = _pickerFile.SortGroup;
            FileAttributes = _pickerFile.GetFileAttributes();
            // With no attributes from the picker file, the abbreviation text is empty.
            Attributes = FileAttributes.HasValue ? FileAttributes.Value.ToAbbreviations() : string.Empty;
            Name = _pickerFile.DisplayName;
            Type = _pickerFile.TypeName;
            InvalidateIcon();
            // Date taken is fetched only when requested and the path is an image, and then only if
            // the picker is not of type Picker or its entry implements ICloudFileImageDateTaken. A
            // faulted or cancelled fetch leaves DateTaken as it was. A later OnLoad, such as after
            // a rename, fetches it again.
            if (_loadDateTaken && ImageHelper.IsImageFile(_pickerFile.FullPath)
                && (_pickerFile.Picker.Type != PickerType.Picker || _pickerFile.Entry is ICloudFileImageDateTaken))
                _pickerFile.LoadDateTaken(_cancellationToken).ContinueWith(task =>
                    DateTaken = task.Result == default(DateTime) ? (DateTime?)null : task.Result, TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        /// <summary>
        /// The file shows its state after the attempt whatever the outcome; a rename the user
        /// chose to skip ends cancelled.
        /// </summary>
        public override Task Rename(IntPtr owner, string newFileName)
        {
            // An unsupported rename completes at once as success and changes nothing.
            if (!_pickerFile.SupportRename)
                return Task.Factory.CompletedTask();
            var done = new TaskCompletionSource<bool>();
            _pickerFile.Rename(owner, newFileName).ContinueWith(task =>
            {
                if (task.Status == TaskStatus.RanToCompletion)
                    _pickerFile = (IPickerFile)task.Result;
                // OnLoad runs on success and on failure alike, so after a failed rename the entry
                // shows the unchanged file's values again.
                OnLoad();
                // For example, a user skipping the rename faults with
                // CloudOperationIgnoredByUserException, and the returned task ends cancelled, not
                // faulted. Any other fault passes on its inner exception, and a cancelled rename
                // also ends cancelled.
                if (task.Status == TaskStatus.RanToCompletion)
                    done.SetResult(true);
                else if (task.IsFaulted && !(task.Exception.InnerException is CloudOperationIgnoredByUserException))
                    done.SetException(task.Exception.InnerException);
                else
                    done.SetCanceled();
            }, TaskScheduler.FromCurrentSynchronizationContext());
            return done.Task;
        }

        public override Task Delete()
        {
            return _pickerFile.SupportDelete ? _pickerFile.Delete() : Task.Factory.FaultedTask(new CloudDeleteNotSupportException());
        }

        public override Task MoveToRecycleBin(IntPtr owner)
        {
            return _pickerFile.SupportDelete ? _pickerFile.MoveToRecycleBin(owner) : Task.Factory.FaultedTask(new CloudDeleteNotSupportException());
        }

        public override Task Move(WpfCloudFolder folder)
        {
            // The target's PickerFolder is what the picker file moves into; without move support
            // the caller gets a CloudMoveNotSupportException fault.
            return _pickerFile.SupportMove ? _pickerFile.Move(folder.PickerFolder) : Task.Factory.FaultedTask(new CloudMoveNotSupportException());
        }
    }
}
