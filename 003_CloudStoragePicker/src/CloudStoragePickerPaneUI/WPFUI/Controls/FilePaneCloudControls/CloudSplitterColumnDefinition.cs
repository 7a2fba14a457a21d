/*
 * Switches a grid column's Width between a remembered expanded width and a collapsed width when
 * IsExpanded toggles. Any Width change made while expanded, such as a splitter drag, is stored as
 * the new expanded width, so collapsing and expanding restores the last size.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace CloudStoragePickerPaneUI.WPFUI.Controls.FilePaneCloudControls
{
    public class CloudSplitterColumnDefinition : ColumnDefinition
    {
        public CloudSplitterColumnDefinition()
        {
            CollapsedWidth = new GridLength( 0 );
        }

        // listen for width changes
        protected override void OnPropertyChanged( DependencyPropertyChangedEventArgs e )
        {
            base.OnPropertyChanged( e );
            // Width is recorded only while expanded, so the collapsed width set on collapse never
            // overwrites the stored size; dragging to 250 while expanded stores 250.
            if( e.Property == WidthProperty && IsExpanded )
                ExpandedWidth = Width;
        }

        private bool _isExpanded;

        /// <summary>
        /// Values set through binding or XAML arrive in this callback, which forwards them to the
        /// IsExpanded setter, where the width switch happens.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty
            = DependencyProperty.Register( "IsExpanded", typeof( bool ), typeof( CloudSplitterColumnDefinition ),
                new FrameworkPropertyMetadata( false, ( s, e ) => ( s as CloudSplitterColumnDefinition ).IsExpanded = (bool)e.NewValue ) );

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if( _isExpanded == value ) return;
                // The flag is set before Width so the change handler sees the new state and skips
                // recording the width on collapse.
                _isExpanded = value;
                // set this according to our expanded width when we are expanded,
                // or to our collapsed width when we are collapsed
                Width = _isExpanded ? ExpandedWidth : CollapsedWidth;
            }
        }

        /// <summary>
        /// The width callbacks copy values into plain auto-properties, which the IsExpanded setter
        /// reads.
        /// </summary>
        public static readonly DependencyProperty CollapsedWidthProperty
            = DependencyProperty.Register( "CollapsedWidth", typeof( GridLength ), typeof( CloudSplitterColumnDefinition ),
                new FrameworkPropertyMetadata( new GridLength( 0 ), ( s, e ) => ( s as CloudSplitterColumnDefinition ).CollapsedWidth = (GridLength)e.NewValue ) );

        public GridLength CollapsedWidth { get; set; }

        public static readonly DependencyProperty ExpandedWidthProperty
            = DependencyProperty.Register( "ExpandedWidth", typeof( GridLength ), typeof( CloudSplitterColumnDefinition ),
                new FrameworkPropertyMetadata( new GridLength( 0 ), ( s, e ) => ( s as CloudSplitterColumnDefinition ).ExpandedWidth = (GridLength)e.NewValue ) );

        public GridLength ExpandedWidth { get; set; }

    }
}
