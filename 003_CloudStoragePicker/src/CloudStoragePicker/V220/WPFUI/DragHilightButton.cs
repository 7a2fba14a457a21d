using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CloudStoragePicker.V220.WPFUI
{
    /// <summary>
    /// Shows HilightForeground in place of the normal Foreground while something is dragged over
    /// the button.
    /// </summary>
    class DragHilightButton : Button
    {
        // Using a DependencyProperty as the backing store for HilightForeground.
        public static readonly DependencyProperty HilightForegroundProperty;

        static DragHilightButton()
        {
            HilightForegroundProperty = DependencyProperty.Register("HilightForeground", typeof(Brush),
                typeof(DragHilightButton), new PropertyMetadata(null));

            // Coercion lets the drag state override any set or inherited Foreground without
            // replacing it. Re-coercing after the drag restores the base value.
            Control.ForegroundProperty.OverrideMetadata(typeof(DragHilightButton), new FrameworkPropertyMetadata(null, null, ForegroundCoerceValueCallback));
        }

        private static object ForegroundCoerceValueCallback(DependencyObject d, object baseValue)
        {
            return ((DragHilightButton)d).ForegroundCoerceValue(baseValue);
        }

        public Brush HilightForeground
        {
            get { return (Brush)GetValue(HilightForegroundProperty); }
            set { SetValue(HilightForegroundProperty, value); }
        }

        bool _isDragOver;

        /// <summary>
        /// If HilightForeground is unset, Foreground is null during a drag.
        /// </summary>
        private object ForegroundCoerceValue(object baseValue)
        {
            if (_isDragOver)
            {
                return HilightForeground;
            }
            else
            {
                return baseValue;
            }
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            _isDragOver = true;
            // Changing the field alone does not notify the property system, so Foreground has to
            // be re-coerced.
            CoerceValue(Control.ForegroundProperty);
        }

        /// <summary>
        /// A drop does not raise DragLeave, so the highlight is cleared here too.
        /// </summary>
        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            _isDragOver = false;
            CoerceValue(Control.ForegroundProperty);
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            base.OnDragLeave(e);
            _isDragOver = false;
            CoerceValue(Control.ForegroundProperty);
        }

    }
}
