/*
 * A tab panel that lays tabs out in one row and shrinks them to fit TabControlWidth minus a
 * 24-unit button width, never going below 76 per tab. MeasureOverride first measures every tab
 * with unlimited width. If the total is too wide, it either forces every tab to the minimum, when
 * even the minimums overflow, or scales tabs in proportion through AdjusTabItemsWidthWithRatio.
 * ArrangeOverride then places tabs left to right at the larger of each desired width and the
 * minimum. The available width comes from the bound TabControlWidth, not from the measure
 * constraint.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace CloudStoragePicker.V240.WPFUI.Controls
{
    internal class FilePaneTabPanel : TabPanel
    {
        private const double TabControlButtonWidth = 24;
        private const double TabItemMinWidth = 76;
        /// <summary>
        /// The default is 0 until the owner binds or sets the property.
        /// </summary>
        public static readonly DependencyProperty TabControlWidthProperty = DependencyProperty.Register("TabControlWidth", typeof(double), typeof(FilePaneTabPanel));

        public double TabControlWidth
        {
            get { return (double)GetValue(TabControlWidthProperty); }
            set { SetValue(TabControlWidthProperty, value); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var desiredWidth = 0.0;
            foreach (UIElement element in InternalChildren)
            {
                element.Measure(new Size(double.PositiveInfinity, constraint.Height));

                desiredWidth += System.Math.Max(element.DesiredSize.Width, TabItemMinWidth);
            }

            var maxPanelWidth = TabControlWidth - TabControlButtonWidth;
            // Below 24 wide there is no room for tabs; with the default width of 0, for example,
            // maxPanelWidth is -24 and the panel reports width 0.
            if (maxPanelWidth < 0)
            {
                return new Size(TabControlWidth, constraint.Height);
            }

            if (desiredWidth > maxPanelWidth) //Start to adjust size
            {
                // For example, with a width of 400 the budget is 376, so 5 tabs at the 76 minimum
                // (380) cannot fit, and every tab is set to the minimum.
                if ((TabItemMinWidth * InternalChildren.Count) > maxPanelWidth)
                {
                    desiredWidth = 0.0;
                    foreach (UIElement element in InternalChildren)
                    {
                        element.Measure(new Size(TabItemMinWidth, constraint.Height));

                        desiredWidth += System.Math.Max(element.DesiredSize.Width, TabItemMinWidth);
                    }
                }
                else
                {
                    List<UIElement> elements = new List<UIElement>(InternalChildren.Cast<UIElement>());
                    // Sorted from narrowest to widest effective width, so the tabs most likely to
                    // fall below the minimum are checked first; nulls sort first.
                    elements.Sort((x, y) =>
                    {
                        if (x == null && y == null) return 0;
                        if (x == null) return -1;
                        if (y == null) return 1;
                        return System.Math.Max(x.DesiredSize.Width, TabItemMinWidth).CompareTo(System.Math.Max(y.DesiredSize.Width, TabItemMinWidth));
                    });

                    AdjusTabItemsWidthWithRatio(elements, maxPanelWidth, desiredWidth, constraint.Height, 0);
                    // The total is recomputed from the new desired sizes, which also applies the
                    // minimum to each tab.
                    desiredWidth = elements.Sum(element => System.Math.Max(element.DesiredSize.Width, TabItemMinWidth));
                }

                return new Size(desiredWidth, constraint.Height);
            }
            return new Size(System.Math.Min(desiredWidth, maxPanelWidth), constraint.Height);
        }

        /// <summary>
        /// The ratio is the remaining budget over the remaining tabs' total. If the narrowest
        /// remaining tab stays above the minimum once scaled, all the rest are scaled, because they
        /// are sorted. Otherwise that tab is pinned at 76 and the step repeats for the next tab.
        /// Example: budget 300, widths 80, 120 and 200: the ratio is 0.75 and 80 scales to 60, so
        /// 80 is pinned at 76. The new ratio is (300−76)/(400−80)=0.7, giving 84 and 140, for a
        /// total of 300.
        /// </summary>
        private void AdjusTabItemsWidthWithRatio(List<UIElement> uiElements, double leftWidth, double totalWidth, double tabItemHeight, int index)
        {
            var ratio = leftWidth / totalWidth;
            if (uiElements[index].DesiredSize.Width * ratio > TabItemMinWidth)
            {
                for (var i = index; i < uiElements.Count; i++)
                {
                    uiElements[i].Measure(new Size(System.Math.Max(uiElements[i].DesiredSize.Width * ratio, TabItemMinWidth), tabItemHeight));
                }
            }
            else
            {
                var pinnedWidth = System.Math.Max(uiElements[index].DesiredSize.Width, TabItemMinWidth);
                uiElements[index].Measure(new Size(TabItemMinWidth, tabItemHeight));
                index++;
                if (index < uiElements.Count)
                {
                    AdjusTabItemsWidthWithRatio(uiElements, leftWidth - TabItemMinWidth, totalWidth - pinnedWidth, tabItemHeight, index);
                }
            }
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            var x = 0.0;
            foreach (UIElement element in InternalChildren)
            {
                // Layout uses each tab's own desired width, floored at the minimum, and ignores
                // arrangeSize, which is returned unchanged.
                var width = System.Math.Max(element.DesiredSize.Width, TabItemMinWidth);
                element.Arrange(new Rect(x, 0, width, element.DesiredSize.Height));
                x += width;
            }

            return arrangeSize;
        }
    }
}
