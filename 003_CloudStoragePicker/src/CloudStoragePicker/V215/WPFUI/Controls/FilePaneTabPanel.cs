/*
 * Lays out the tab headers in a single row within TabControlWidth, minus 24 reserved for the
 * scroll button, and no tab is narrower than 76. When the natural widths don't fit, there are two
 * cases. If even the minimum widths overflow, every tab is held to the minimum and the row
 * overflows. Otherwise the tabs are shrunk in proportion, and tabs that would fall below the
 * minimum are pinned at it. ArrangeOverride then places the tabs left to right at those widths.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;
using System.Linq;

namespace CloudStoragePicker.V215.WPFUI.Controls
{
	class FilePaneTabPanel : TabPanel
	{
		/// <summary>
		/// Registered without metadata, so it starts at 0. MeasureOverride then takes its early
		/// return until a width is set.
		/// </summary>
		public static readonly DependencyProperty TabControlWidthProperty =
			DependencyProperty.Register("TabControlWidth", typeof(Double), typeof(FilePaneTabPanel));

		private const double TabControlButtonWidth = 24;
		private const double TabItemMinWidth = 76;

		public double TabControlWidth
		{
			get
			{
				return (double)GetValue(TabControlWidthProperty);
			}
			set
			{
				SetValue(TabControlWidthProperty, value);
			}
		}

		protected override Size MeasureOverride(Size constraint)
		{
			Double totalWidth = 0;
			foreach (UIElement element in InternalChildren)
			{
				// An infinite width gives each tab its natural width.
				element.Measure(new Size(Double.PositiveInfinity, constraint.Height));
				totalWidth += Math.Max(element.DesiredSize.Width, TabItemMinWidth);
			}

			Double leftWidth = TabControlWidth - TabControlButtonWidth;
			// For example, a width of 0 gives -24 here, and the panel simply reports
			// TabControlWidth.
			if (leftWidth < 0) //unexpected
			{
				return new Size(TabControlWidth, constraint.Height);
			}

			if(totalWidth > leftWidth) // shrink
			{
				// For example, with 5 tabs and 300 available, 5 × 76 = 380 is too wide, so every
				// tab gets the minimum width and the total is 380.
				if (TabItemMinWidth * InternalChildren.Count > leftWidth)
				{
					//arrange with TabItemMinWidth
					totalWidth = 0;
					foreach (UIElement element in InternalChildren)
					{
						element.Measure(new Size(TabItemMinWidth, constraint.Height));
						totalWidth += Math.Max(element.DesiredSize.Width, TabItemMinWidth);
					}
				}
				else
				{
					//arrange with ratio
					List<UIElement> uiElements = new List<UIElement>(InternalChildren.Cast<UIElement>());
					// Sorts in ascending order of effective width, with nulls first, so the ratio
					// pass handles the narrowest tabs first.
					uiElements.Sort(delegate(UIElement x, UIElement y)
					{
					    if (x == null && y == null)
						{
							return 0;
						}
						else if (x == null)
						{
							return -1;
						}
						else if (y == null)
						{
							return 1;
						}
						else
						{
						    return Math.Max(x.DesiredSize.Width, TabItemMinWidth).CompareTo(
								Math.Max(y.DesiredSize.Width, TabItemMinWidth));
						}
					});
					AdjusTabItemsWidthWithRatio(uiElements, leftWidth, totalWidth, constraint.Height, 0);

					// Recomputes the total from the new desired sizes.
					totalWidth = uiElements.Sum(element => Math.Max(element.DesiredSize.Width, TabItemMinWidth));
				}

				return new Size(totalWidth, constraint.Height);
			}

			// In this branch the total fits, so the tabs keep their natural widths.
			return new Size(Math.Min(totalWidth, leftWidth), constraint.Height); // Measure
		}

		private void AdjusTabItemsWidthWithRatio(List<UIElement> uiElements, 
			Double leftWidth, Double totalWidth, Double tabItemHeight, int index)
		{
			// Because the list is sorted, if the narrowest remaining tab stays above the minimum
			// after scaling, every wider one does too. Example: with 300 available and widths 60,
			// 120 and 200 (total 396 after the 60 counts as 76), 60 × 0.76 falls below 76. That
			// tab is pinned at 76, and the pass recurses with 224 out of 320 at a ratio of 0.7,
			// giving 84 and 140.
			Double ratio = leftWidth / totalWidth;
			if (uiElements[index].DesiredSize.Width * ratio > TabItemMinWidth)
			{
				for (int i = index; i < uiElements.Count; i++)
				{
					uiElements[i].Measure(new Size(Math.Max(uiElements[i].DesiredSize.Width * ratio,
						TabItemMinWidth), tabItemHeight));
				}

				return;
			}

			Double pinnedWidth = Math.Max(uiElements[index].DesiredSize.Width, TabItemMinWidth);
			uiElements[index].Measure(new Size(TabItemMinWidth, tabItemHeight));
			if ((++index) < uiElements.Count)
			{
				AdjusTabItemsWidthWithRatio(uiElements, leftWidth - TabItemMinWidth, 
					totalWidth - pinnedWidth, tabItemHeight, index);
			}
		}

		protected override Size ArrangeOverride(Size arrangeSize)
		{
			Double offsetX = 0;
			foreach (UIElement element in this.InternalChildren)
			{
				// Each tab gets its measured width, raised to the minimum if needed, and the tabs
				// sit side by side with no wrapping.
				Double width = Math.Max(element.DesiredSize.Width, TabItemMinWidth);
				element.Arrange(new Rect(offsetX, 0, width, element.DesiredSize.Height));
				offsetX += width; // Force each child to be the exact desired size.
			}

			return arrangeSize; // exactly the size passed in.
		}
	}
}
