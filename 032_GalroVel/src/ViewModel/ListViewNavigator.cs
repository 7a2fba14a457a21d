/*
 * Acts as the shared hub for the view models. It holds the current GalroVelInfo, the window
 * handles and a native S4DEL manager handle, and it turns user actions into events that other view
 * models subscribe to. Init must run before the native handle is used. Unint raises UnIntEvent so
 * subscribers such as PreviewViewModel can clean up, and only then releases the manager. Filtering
 * and showing ignored files are handed to Executor as task factories, so Executor must be assigned
 * before FilterFiles or ShowIgnoredFiles is called. Query methods such as GetShowFilesLastAccessed
 * ask whichever handler is attached and fall back to false when none is.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

using GalroVel.Model;
using GalroVel.Commands;
using GalroVel.CommonUtils;

namespace GalroVel.ViewModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ListViewNavigator
    {
        /// <summary>
        /// Supplies the CurrentFolder, tool type and guid that this class and the view models read.
        /// The setter only stores a different reference and raises no change notification.
        /// </summary>
        private IGalroVelInfo _galroVelInfo = null;
        [Obfuscation(Exclude = true)]
        public IGalroVelInfo GalroVelInfo
        {
            get
            {
                return _galroVelInfo;
            }

            set
            {
                if (_galroVelInfo != value)
                {
                    _galroVelInfo = value;                   
                }
            }
        }

        private IntPtr _parentHandle = IntPtr.Zero;
        [Obfuscation(Exclude = true)]
        public IntPtr ParentHandle
        {
            get
            {
                return _parentHandle;
            }

            set
            {
                if (_parentHandle != value)
                {
                    _parentHandle = value;                   
                }
            }
        }

        /// <summary>
        /// Created once in the constructor and never replaced, so it is non-null for the object's
        /// whole life.
        /// </summary>
        private FileIcon _fileIcon;
        [Obfuscation(Exclude = true)]
        public FileIcon FileIcon
        {
            get 
            { 
                return _fileIcon; 
            }
        }        

        /// <summary>
        /// Receives a factory rather than a started task, so the executor decides when and how the
        /// work runs.
        /// </summary>
        private Func<Func<Task>, Task> _executor;
        [Obfuscation(Exclude = true)]
        public Func<Func<Task>, Task> Executor 
        {
            get
            {
                return _executor;
            }
            set
            {
                _executor = value;
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsCloudFolder
        {
            get
            {
                // Throws if GalroVelInfo has not been assigned yet; callers must set it before
                // reading this.
                return (this.GalroVelInfo.CurrentFolder is BGTCloudFolder);
            }
        }

        /// <summary>
        /// When the last-accessed view is on, counts the LastAccessedEntries whose Ignored flag is
        /// false; otherwise returns the size of IgnoredFileEntries. Example: three last-accessed
        /// entries with one ignored gives 2.
        /// </summary>
        public int EntriesCount()
        {
            if (GetShowFilesLastAccessed())
            {
                return this.GalroVelInfo.CurrentFolder.LastAccessedEntries.Count(i => i.Ignored == false);
            }

            return this.GalroVelInfo.CurrentFolder.IgnoredFileEntries.Count;
        }

        /// <summary>
        /// Mirrors EntriesCount. It sums Size over the non-ignored last-accessed entries, with
        /// ignored ones adding 0, or over every IgnoredFileEntries item. Each entry is read as a
        /// BaseBGTFile.
        /// </summary>
        public long EntriesSize()
        {
            if (GetShowFilesLastAccessed())
            {
                return this.GalroVelInfo.CurrentFolder.LastAccessedEntries.Sum(x => (x.Ignored == false) ? (x as BaseBGTFile).Size : 0);
            }

            return this.GalroVelInfo.CurrentFolder.IgnoredFileEntries.Sum(x => (x as BaseBGTFile).Size);
        }

        /// <summary>
        /// Read from the registry on every access, not cached.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool IsShowScheduleFile
        {
            get
            {
                return RegeditOperation.IsShowScheduleFile();
            }
        }

        /// <summary>
        /// Set only by Init, so it stays false until then and callers see the non-pro path before
        /// initialisation.
        /// </summary>
        private bool _isProOrEvalProPhaseOrEnterprise = false;
        [Obfuscation(Exclude = true)]
        public bool IsProOrEvalProPhaseOrEnterprise
        {
            get
            {
                return _isProOrEvalProPhaseOrEnterprise;
            }
        }

        /// <summary>
        /// Passed to the upgrade window by ShowUpgradeQuavoTorWindow; null until Init has run.
        /// </summary>
        private string _upgradeOrBuyUri;

        private IntPtr _s4delManager = IntPtr.Zero;
        [Obfuscation(Exclude = true)]
        public IntPtr S4delManager
        {
            get
            {
                return _s4delManager;
            }
        }

        private IntPtr _windowHandle = IntPtr.Zero;
        [Obfuscation(Exclude = true)]
        public IntPtr WindowHandle
        {
            get
            {
                return _windowHandle;
            }
        }

        /// <summary>
        /// Stores the licence flag, the upgrade link and the owner window handle, then creates the
        /// native manager. Creation must come first, because InitS4DELManager receives the new
        /// handle.
        /// </summary>
        public void Init(bool isProOrEvalProPhaseOrEnterprise, string upgradeOrBuyUri, IntPtr windowHandle)
        {
            _isProOrEvalProPhaseOrEnterprise = isProOrEvalProPhaseOrEnterprise;
            _upgradeOrBuyUri = upgradeOrBuyUri;

            _windowHandle = windowHandle;
            _s4delManager = NativeMethods.CreateS4DELManager();
            NativeMethods.InitS4DELManager(_s4delManager);

        }

        public event UnInt UnIntEvent;
        public delegate void UnInt();
        /// <summary>
        /// Subscribers run before DeleteS4DELManager, so they can still use S4delManager during
        /// their cleanup.
        /// </summary>
        public void Unint()
        {
            if (UnIntEvent != null)
            {
                UnIntEvent();
            }

            NativeMethods.DeleteS4DELManager(_s4delManager);
        }               

        public ListViewNavigator()
        {
            _fileIcon = new FileIcon();
        }

        public event EventHandler OnShowIgnoredFiles;

        /// <summary>
        /// Hands FilterFilesTask to the executor; the filtering itself is done by the OnFilterFiles
        /// subscribers.
        /// </summary>
        public void FilterFiles()
        {
            _executor(() => { return FilterFilesTask(); });
        }

        /// <summary>
        /// Raises OnFilterFiles from a task started with Task.Factory.StartNew, so the handlers run
        /// off the calling thread.
        /// </summary>
        private Task FilterFilesTask()
        {
            return Task.Factory.StartNew(() =>
            {
                if (OnFilterFiles != null)
                {
                    OnFilterFiles(this, EventArgs.Empty);
                }
            });
        }

        public void ShowIgnoredFiles()
        {
            _executor(() => { return ShowIgnoredFilesTask(); });
        }

        /// <summary>
        /// The returned task is completed through tcs only after OnShowIgnoredFiles has returned,
        /// so waiting on it also waits for the handlers.
        /// </summary>
        private Task ShowIgnoredFilesTask()
        {
            return Task.Factory.StartNewTCS<VoidTaskResult>(tcs =>
            {
                // Entries are cleared before the handlers run, so they start from an empty list.
                this.GalroVelInfo.CurrentFolder.Entries.Clear();
                Task.Factory.StartNew(() =>
                {
                    OnShowIgnoredFiles(this, EventArgs.Empty);
                    tcs.TrySetResult();
                });
            });
        }


        /// <summary>
        /// Shows a modal upgrade window centred on its owner and blocks until it is closed. The
        /// system Information icon is converted to a WPF image, and the window gets the summary
        /// text and the upgrade link stored by Init.
        /// </summary>
        public void ShowUpgradeQuavoTorWindow(string summary)
        {
            var img = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Information.Handle,
                                                                System.Windows.Int32Rect.Empty,
                                                                BitmapSizeOptions.FromEmptyOptions());

            Controls.UpgradeQuavotorWindow requestWindow = new Controls.UpgradeQuavotorWindow(img, summary, _upgradeOrBuyUri);
            requestWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            requestWindow.ShowDialog();
        }

        public event EventHandler OnFilterFiles;

        public event DoActionEventHandler DoActionEvent;
        public delegate void DoActionEventHandler(WzBGTCommand cmd);
        /// <summary>
        /// Forwards the command to the DoActionEvent subscribers; does nothing when none are
        /// attached.
        /// </summary>
        public void DoAction(WzBGTCommand cmd)
        {
            if (DoActionEvent != null)
            {
                DoActionEvent(cmd);
            }
        }

        public event ClickCleanSelectedFilesEventHandler ClickCleanSelectedFilesEvent;
        public delegate void ClickCleanSelectedFilesEventHandler();
        public void ClickCleanSelectedFiles()
        {
            if (ClickCleanSelectedFilesEvent != null)
            {
                ClickCleanSelectedFilesEvent();
            }
        }

        public event CanExecuteCleanSelectedFilesEventHandler CanExecuteCleanSelectedFilesEvent;
        public delegate bool CanExecuteCleanSelectedFilesEventHandler();
        /// <summary>
        /// Returns false when no handler is attached. With several handlers, the delegate returns
        /// the last handler's result, as any multicast delegate with a return value does.
        /// </summary>
        public bool CanExecuteCleanSelectedFiles()
        {
            return (CanExecuteCleanSelectedFilesEvent == null) ? false : CanExecuteCleanSelectedFilesEvent();
        }


        public event ClickOrganizeSelectedFilesEventHandler ClickOrganizeSelectedFilesEvent;
        public delegate void ClickOrganizeSelectedFilesEventHandler();
        public void ClickOrganizeSelectedFiles()
        {
            if (ClickOrganizeSelectedFilesEvent != null)
            {
                ClickOrganizeSelectedFilesEvent();
            }
        }

        public event CanExecuteOrganizeSelectedFilesEventHandler CanExecuteOrganizeSelectedFilesEvent;
        public delegate bool CanExecuteOrganizeSelectedFilesEventHandler();
        public bool CanExecuteOrganizeSelectedFiles()
        {
            return (CanExecuteOrganizeSelectedFilesEvent == null) ? false : CanExecuteOrganizeSelectedFilesEvent();
        }

        public event ClickStopShowingSelectedFilesEventHandler ClickStopShowingSelectedFilesEvent;
        public delegate void ClickStopShowingSelectedFilesEventHandler();
        public void ClickStopShowingSelectedFiles()
        {
            if (ClickStopShowingSelectedFilesEvent != null)
            {
                ClickStopShowingSelectedFilesEvent();
            }
        }        

        public event GetShowFilesLastAccessedEventHandler GetShowFilesLastAccessedEvent;
        public delegate bool GetShowFilesLastAccessedEventHandler();
        /// <summary>
        /// Decides which entry set EntriesCount and EntriesSize use; false when no handler is
        /// attached.
        /// </summary>
        public bool GetShowFilesLastAccessed()
        {
            return (GetShowFilesLastAccessedEvent == null) ? false : GetShowFilesLastAccessedEvent();
        }

        public event ClickResumeShowingSelectedFilesEventHandler ClickResumeShowingSelectedFilesEvent;
        public delegate void ClickResumeShowingSelectedFilesEventHandler(); 
        public void ClickResumeShowingSelectedFiles()
        {
            if (ClickResumeShowingSelectedFilesEvent != null)
            {
                ClickResumeShowingSelectedFilesEvent();
            }
        }

        public event GetShowIgnoredFilesOnlyEventHandler GetShowIgnoredFilesOnlyEvent;
        public delegate bool GetShowIgnoredFilesOnlyEventHandler();
        /// <summary>
        /// Checked by EnableRecycleRadiobutton, which skips its changes while this returns true.
        /// </summary>
        public bool GetShowIgnoredFilesOnly()
        {
            return (GetShowIgnoredFilesOnlyEvent == null) ? false : GetShowIgnoredFilesOnlyEvent();
        }
    }
}
