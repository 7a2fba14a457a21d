using System.Reflection;
using System.Windows;
using GalroVel.ViewModel;

namespace GalroVel.Model.ControlModel
{
    /// <summary>
    /// A control placed in a row of the action window's grid (built from the dlg.template).
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ControlBaseModel : ModelBase
    {
        private int _rowIndex;
        private int _widthIndex;

        public ControlBaseModel()
        {
        }

        public ControlBaseModel(int rowIndex, int widthIndex, ListViewNavigator listViewNavigator, IBGTViewModels viewModels)
        {
            _rowIndex = rowIndex;
            _widthIndex = widthIndex;
            ListViewNavigator = listViewNavigator;
            BGTViewModels = viewModels;
        }

        public int RowIndex
        {
            get { return _rowIndex; }
            set { if (_rowIndex != value) { _rowIndex = value; Notify("RowIndex"); } }
        }

        public int WidthIndex
        {
            get { return _widthIndex; }
            set { if (_widthIndex != value) { _widthIndex = value; Notify("WidthIndex"); } }
        }

        public ListViewNavigator ListViewNavigator { get; set; }

        public IBGTViewModels BGTViewModels { get; set; }

        /// <summary>
        /// The grid a container lays its rows and columns out in; StarRows and StarColumns list
        /// the indexes ("1,3") that take the remaining space.
        /// </summary>
        public int RowCount { get; set; }

        public int ColumnCount { get; set; }

        public string StarRows { get; set; }

        public string StarColumns { get; set; }
    }

    /// <summary>
    /// A check box or radio button: name, checked/enabled state and a notice when it is toggled.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ToggleButtonBaseModel : ModelBase
    {
        public delegate void NotifyEventHandler();

        public event NotifyEventHandler NotifyEvent;

        private bool _isChecked;
        private bool _isEnabled = true;
        private string _name;
        private Thickness _margin;

        public ListViewNavigator ListViewNavigator { get; set; }

        public IBGTViewModels BGTViewModels { get; set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    Notify("IsChecked");
                    NotifyEvent?.Invoke();
                }
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { if (_isEnabled != value) { _isEnabled = value; Notify("IsEnabled"); } }
        }

        public string Name
        {
            get { return _name; }
            set { if (_name != value) { _name = value; Notify("Name"); } }
        }

        public Thickness Margin
        {
            get { return _margin; }
            set { if (_margin != value) { _margin = value; Notify("Margin"); } }
        }
    }
}
