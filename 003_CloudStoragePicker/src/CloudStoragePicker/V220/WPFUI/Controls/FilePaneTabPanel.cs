/*
 * Lays tab headers out in one row whose total width should fit TabControlWidth minus 24 px for the
 * arrow buttons, while keeping each tab at least 76 px wide. If the natural widths fit, tabs keep
 * them. If even 76 px per tab cannot fit, every tab is squeezed to the minimum and the row grows
 * wider than the space. Otherwise the widths shrink proportionally, narrowest first.
 * ArrangeOverride reuses the measured widths, with the same 76 px floor, placing tabs left to
 * right.
 */
namespace CloudStoragePicker.V220.WPFUI.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    internal class FilePaneTabPanel : TabPanel
    {
        /// <summary>
        /// Registered without metadata, so it defaults to 0. Until it is bound, the available width
        /// is negative and the first branch below applies.
        /// </summary>
        public static readonly DependencyProperty TabControlWidthProperty =
            DependencyProperty.Register(nameof(TabControlWidth), typeof(double), typeof(FilePaneTabPanel));

        private const double TabControlButtonWidth = 24;

        private const double TabItemMinWidth = 76;

        public double TabControlWidth
        {
            get => (double)this.GetValue(TabControlWidthProperty);
            set => this.SetValue(TabControlWidthProperty, value);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            double sumWidth = 0;
            foreach (UIElement element in this.InternalChildren)
            {
                // First pass with unlimited width gives each tab its natural width; the sum counts
                // each tab as at least 76 px.
                element.Measure(new Size(double.PositiveInfinity, constraint.Height));
                sumWidth += Math.Max(element.DesiredSize.Width, TabItemMinWidth);
            }

            var leftAvaliableWidth = this.TabControlWidth - TabControlButtonWidth;
            if (leftAvaliableWidth < 0)
            {
                // When the control is narrower than the button area, its own width is reported and
                // the tabs are not shrunk.
                return new Size(this.TabControlWidth, constraint.Height);
            }
            else if (sumWidth > leftAvaliableWidth)
            {
                // For example, 5 tabs need 380 px at minimum; with only 300 px available, every
                // tab is measured at 76 px and the reported width exceeds the space.
                if (TabItemMinWidth * this.InternalChildren.Count > leftAvaliableWidth)
                {
                    sumWidth = 0;
                    foreach (UIElement element in this.InternalChildren)
                    {
                        element.Measure(new Size(TabItemMinWidth, constraint.Height));
                        sumWidth += Math.Max(element.DesiredSize.Width, TabItemMinWidth);
                    }
                }
                else
                {
                    List<UIElement> uiElements = new List<UIElement>(this.InternalChildren.Cast<UIElement>());
                    // Sorted ascending by effective width so the ratio pass meets the narrowest
                    // tabs first; the null handling puts nulls first.
                    uiElements.Sort((x, y) =>
                    {
                        if ((x == null) && (y == null))
                        {
                            return 0;
                        }

                        if (x == null)
                        {
                            return -1;
                        }

                        if (y == null)
                        {
                            return 1;
                        }

                        return (Math.Max(x.DesiredSize.Width, TabItemMinWidth)).CompareTo(Math.Max(y.DesiredSize.Width, TabItemMinWidth));
                    });

                    this.AdjusTabItemsWidthWithRatio(uiElements, leftAvaliableWidth, sumWidth, constraint.Height, 0);
                    // Summed again because measuring the tabs changed their desired widths.
                    sumWidth = uiElements.Sum(element => Math.Max(element.DesiredSize.Width, TabItemMinWidth));
                }

                return new Size(sumWidth, constraint.Height);
            }

            // The tabs fit, so their natural total is reported.
            return new Size(Math.Min(sumWidth, leftAvaliableWidth), constraint.Height);
        }

        /// <summary>
        /// Shrinks the tabs from index onward by ratio = remaining space / remaining natural width.
        /// If the current, narrowest tab stays above 76 px, every later tab also stays above it, so
        /// all are scaled and recursion stops. Otherwise that tab is pinned at 76 px, and both
        /// totals are reduced before the next tab is tried. For example, widths 80, 100 and 200 in
        /// 300 px: 80 would become 63, so it is pinned at 76; then 100 would become 74.7, so it is
        /// pinned too; then 200 is scaled to 148, giving 300 in total.
        /// </summary>
        private void AdjusTabItemsWidthWithRatio(List<UIElement> uiElements, double leftWidth, double totalWidth, double tabItemHeight, int index)
        {
            var ratio = leftWidth / totalWidth;
            if (uiElements[index].DesiredSize.Width * ratio > TabItemMinWidth)
            {
                for (int i = index; i < uiElements.Count; i++)
                {
                    uiElements[i].Measure(new Size(Math.Max(uiElements[i].DesiredSize.Width * ratio, TabItemMinWidth), tabItemHeight));
                }

                return;
            }

            var pinnedWidth = Math.Max(uiElements[index].DesiredSize.Width, TabItemMinWidth);
            uiElements[index].Measure(new Size(TabItemMinWidth, tabItemHeight));

            if ((++index) < uiElements.Count)
            {
                this.AdjusTabItemsWidthWithRatio(uiElements, leftWidth - TabItemMinWidth, totalWidth - pinnedWidth, tabItemHeight, index);
            }
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            double x = 0;

            foreach (UIElement element in this.InternalChildren)
            {
                // Uses the width chosen during measuring, with the same 76 px floor, so
                // arrangement matches the reported total.
                double w = Math.Max(element.DesiredSize.Width, TabItemMinWidth);
                element.Arrange(new Rect(x, 0, w, element.DesiredSize.Height));
                x += w;
            }

            return arrangeSize;
        }
    }
}
