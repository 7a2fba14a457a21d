/*
 * Holds the file list's two view flags, last-accessed files and ignored files only, and tells the
 * other control groups when the ignored-files flag changes. Its setters move the list between the
 * two views through ListViewNavigator and keep the flags opposite unless Utils.DotNet4Version is
 * set. They then raise parameterless events, and each subscriber reads the new state back from
 * this model.
 */
using Microsoft.Win32;
using System.Reflection;
using System.Windows;

namespace GalroVel.ViewModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilesVisibilityViewModel : Model.ControlModel.ControlBaseModel
    {
        #region " delegate event "
        /// <summary>
        /// The events carry no data; handlers read ShowIgnoredFilesOnly, which is already stored
        /// when they run.
        /// </summary>
        public delegate void NotifyCheckBoxEventHandler();
        public event NotifyCheckBoxEventHandler NotifyCheckBoxEvent;

        public delegate void NotifyRadioButtonEventHandler();
        public event NotifyRadioButtonEventHandler NotifyRadioButtonEvent;

        public delegate void NotifyCmdButtonEventHandler();
        public event NotifyCmdButtonEventHandler NotifyCmdButtonEvent;

        public delegate void NotifyLabelEventHandler();
        public event NotifyLabelEventHandler NotifyLabelButtonEvent;


        public delegate void NotifyComboBoxEventHandler();
        public event NotifyLabelEventHandler NotifyComboBoxEvent;
        #endregion

        private bool _showFilesLastAccessed;
        private bool _showIgnoredFilesOnly;

        private string _showFilesText;
        private string _showIgnoredFilesText;

        private Thickness _thickness;

        public FilesVisibilityViewModel(int rowIndex, string showFilesText, string showIgnoredFilesText, ListViewNavigator listViewNavigator, IBGTViewModels bGTViewModels)
            : base(rowIndex, 0, listViewNavigator, bGTViewModels)
        {
            _showFilesText = showFilesText;
            _showIgnoredFilesText = showIgnoredFilesText;
        }


        [Obfuscation(Exclude = true)]
        public Thickness Margin
        {
            get
            {
                return _thickness;
            }
            set
            {
                // A change notification is raised only when the margin actually changes.
                if (_thickness != value)
                {
                    _thickness = value;
                    Notify("Margin");
                }
            }
        }


        [Obfuscation(Exclude = true)]
        public bool ShowFilesLastAccessed
        {
            get
            {
                return _showFilesLastAccessed;
            }
            set
            {
                if (_showFilesLastAccessed != value)
                {
                    _showFilesLastAccessed = value;
                    Notify("ShowFilesLastAccessed");

                    // Outside DotNet4Version the two flags stay opposite. The recursion stops
                    // because the other setter finds its field already equal: setting this flag to
                    // true sets ShowIgnoredFilesOnly to false, which does nothing if it is already
                    // false.
                    if(!Utils.DotNet4Version)
                    {
                        ShowIgnoredFilesOnly = !value;
                    }
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool ShowIgnoredFilesOnly
        {
            get
            {
                return _showIgnoredFilesOnly;
            }
            set
            {
                if (_showIgnoredFilesOnly != value)
                {
                    // Select-all is cleared and the list refilled before the field is stored. The
                    // field is stored before the cross-set and the events, so the opposite
                    // setter's call back into this one does nothing and the handlers see the new
                    // value.
                    BGTViewModels.ListViewModel.IsSelectedAll = false;

                    if (value)
                    {
                        ListViewNavigator.ShowIgnoredFiles();
                    }
                    else
                    {
                        ListViewNavigator.FilterFiles();
                    }

                    _showIgnoredFilesOnly = value;
                    Notify("ShowIgnoredFilesOnly");

                    if (!Utils.DotNet4Version)
                    {
                        ShowFilesLastAccessed = !value;
                    }

                    // Subscribers run in a fixed order: checkboxes, radio buttons, command
                    // buttons, labels, then combo box. None of them is raised unless the value
                    // changed.
                    if(NotifyCheckBoxEvent != null)
                    {
                        NotifyCheckBoxEvent();
                    }

                    if (NotifyRadioButtonEvent != null)
                    {
                        NotifyRadioButtonEvent();
                    }

                    if(NotifyCmdButtonEvent != null)
                    {
                        NotifyCmdButtonEvent();
                    }

                    if(NotifyLabelButtonEvent != null)
                    {
                        NotifyLabelButtonEvent();
                    }

                    if(NotifyComboBoxEvent != null)
                    {
                        NotifyComboBoxEvent();
                    }
                }
            }
        }

        public string ShowFilesText
        {
            get
            {
                return _showFilesText;
            }
        }

        public string ShowIgnoredFilesText
        {
            get
            {
                return _showIgnoredFilesText;
            }
        }

        public void Init()
        {
            // Skipped for UnprotectedCloud. Otherwise, starting from both flags false, this turns
            // last-accessed on while ShowIgnoredFilesOnly stays false, so the list is not
            // refiltered and no event is raised.
            if (ListViewNavigator.GalroVelInfo.GetBGToolType() != BGToolType.UnprotectedCloud)
            {
                ShowFilesLastAccessed = true;
                ShowIgnoredFilesOnly = false;
            }
        }
    }
}
