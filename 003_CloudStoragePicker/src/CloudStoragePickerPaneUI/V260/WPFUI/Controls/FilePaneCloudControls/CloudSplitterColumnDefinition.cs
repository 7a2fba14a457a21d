/*
 * Lets a grid column switch between a collapsed width and a remembered expanded width. Setting
 * IsExpanded writes one stored width into Width, and any Width change made while expanded, such as
 * a splitter drag, is copied back into ExpandedWidth for the next expand.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;


namespace CloudStoragePickerPaneUI.V260.WPFUI.Controls.FilePaneCloudControls
{
    public class CloudSplitterColumnDefinition : ColumnDefinition
    {
        public CloudSplitterColumnDefinition()
        {
            CollapsedWidth = new GridLength(0);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Only while expanded: a column dragged to 300 px keeps 300 as ExpandedWidth, and
            // collapsing to 0 does not overwrite it.
            if (e.Property == ColumnDefinition.WidthProperty && IsExpanded)
            {
                ExpandedWidth = Width;
            }
        }

        /// <summary>
        /// Each change callback copies the new value into the same-named CLR property, so bindings
        /// to these properties drive the column.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(CloudSplitterColumnDefinition), new FrameworkPropertyMetadata(false, (s, e) => ((CloudSplitterColumnDefinition)s).IsExpanded = (bool)e.NewValue));

        public static readonly DependencyProperty CollapsedWidthProperty = DependencyProperty.Register("CollapsedWidth", typeof(GridLength), typeof(CloudSplitterColumnDefinition), new FrameworkPropertyMetadata(new GridLength(0), (s, e) => ((CloudSplitterColumnDefinition)s).CollapsedWidth = (GridLength)e.NewValue));

        public static readonly DependencyProperty ExpandedWidthProperty = DependencyProperty.Register("ExpandedWidth", typeof(GridLength), typeof(CloudSplitterColumnDefinition), new FrameworkPropertyMetadata(new GridLength(0), (s, e) => ((CloudSplitterColumnDefinition)s).ExpandedWidth = (GridLength)e.NewValue));

        private bool _isExpanded;

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }

            set
            {
                if (_isExpanded != value)
                {
                    // Set before Width so a collapse's Width change is not recorded as
                    // ExpandedWidth.
                    _isExpanded = value;
                    Width = _isExpanded ? ExpandedWidth : CollapsedWidth;
                }
            }
        }

        public GridLength CollapsedWidth { get; set; }

        public GridLength ExpandedWidth { get; set; }
    }
}
