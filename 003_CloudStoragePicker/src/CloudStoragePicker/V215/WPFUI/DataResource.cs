using System;
using System.ComponentModel.Design;
using System.Windows;

namespace CloudStoragePicker.V215.WPFUI
{
    /// <summary>
    /// As a Freezable placed in Resources it inherits the owner's DataContext, so elements outside
    /// the visual tree can bind through BindingTarget.
    /// </summary>
    public class DataResource : Freezable
    {
        public static readonly DependencyProperty BindingTargetProperty =
            DependencyProperty.Register("BindingTarget", typeof(Object),
                typeof(DataResource), new UIPropertyMetadata(null));

        public DataResource()
        {
        }

        public object BindingTarget
        {
            get { return GetValue(BindingTargetProperty); }
            set { SetValue(BindingTargetProperty, value); }
        }

        /// <summary>
        /// Freezable requires this override. GetType makes clones keep the derived type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }

        protected sealed override void CloneCore(Freezable sourceFreezable)
        {
            base.CloneCore(sourceFreezable);
        }
    }
}
