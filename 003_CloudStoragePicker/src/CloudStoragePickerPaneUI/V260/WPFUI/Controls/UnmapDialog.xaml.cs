/*
 * UnmapDialog lists the drives that can be unmapped and unmaps the ones the user checks. The
 * constructor keeps each name from DriveMapper.AllDrives that IsDriveMapped reports as mapped and
 * IsNotMapDrive does not exclude. Every entry starts unchecked. Drives exposes the list, and
 * IsEmpty lets a caller see that there is nothing to offer. OK passes each checked name to
 * UnmapDrive and closes the dialog with a true result.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Controls
{
    /// <summary>
    /// Interaction logic for UnmapDialog.xaml
    /// </summary>
    public partial class UnmapDialog : Window
    {
        /// <summary>
        /// Each row raises PropertyChanged on every set, even when the value does not change, so a
        /// bound checkbox and the IsSelected flag stay in step.
        /// </summary>
        public class Drive : INotifyPropertyChanged
        {
            protected void Notify(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            string _driveName;
            public string DriveName
            {
                get { return _driveName; }
                set
                {
                    _driveName = value;
                    Notify("DriveName");
                }
            }

            bool _isSelected;
            public bool IsSelected
            {
                get { return _isSelected; }
                set
                {
                    _isSelected = value;
                    Notify("IsSelected");
                }
            }
        }

        ObservableCollection<Drive> _drives;
        public ObservableCollection<Drive> Drives { get { return _drives; } }

        /// <summary>
        /// IsEmpty reads the live count, so it is only meaningful after the constructor has filled
        /// the list.
        /// </summary>
        public bool IsEmpty { get { return _drives.Count == 0; } }

        public UnmapDialog()
        {
            // The collection is created and filled before InitializeComponent, so Drives and
            // IsEmpty never see a null list.
            _drives = new ObservableCollection<Drive>();
            foreach (string driveName in CloudStoragePicker.DriveMapper.AllDrives)
            {
                if (CloudStoragePicker.DriveMapper.IsDriveMapped(driveName))
                {
                    if (!CloudStoragePicker.DriveMapper.IsNotMapDrive(driveName))
                    {
                        _drives.Add(new Drive { DriveName = driveName, IsSelected = false });
                    }
                }
            }

            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // The checked rows are copied into a list first, so the drives unmapped are exactly
            // those checked when OK was clicked.
            List<Drive> selected = new List<Drive>(from u in _drives where u.IsSelected select u);
            foreach (Drive d in selected)
            {
                CloudStoragePicker.DriveMapper.UnmapDrive(d.DriveName);
            }

            // Setting DialogResult closes a window opened with ShowDialog and makes ShowDialog
            // return true.
            DialogResult = true;
        }
    }
}
