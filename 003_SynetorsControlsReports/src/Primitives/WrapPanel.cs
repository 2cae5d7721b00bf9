/*
 * Lays out children in wrapping rows when Orientation is Horizontal and in wrapping columns
 * otherwise. The measure pass measures each child against the full available size and walks them
 * in order, starting a new line whenever the next child would pass the limit, to report the
 * panel's desired size. The arrange pass repeats that walk against finalSize using the children's
 * DesiredSize from measure. Each time a line closes, it passes that line's child index range to
 * ArrangeLine or ArrangeColumn, which place the children. Afterwards the panel writes the total
 * extent back to its own Height or Width.
 */
using System.Windows;
using System.Windows.Controls;

namespace Synetors.Controls.Reports.Primitives
{
	/// <summary>
	/// A custom WrapPanel that arranges its children in wrapping lines or columns
	/// </summary>
	public class WrapPanel : Panel
	{
		/// <summary>
		/// Registered with null metadata, so there are no AffectsMeasure or AffectsArrange flags:
		/// changing Orientation does not by itself invalidate layout.
		/// </summary>
		public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(WrapPanel), null);

		public WrapPanel()
		{

			this.Orientation = Orientation.Horizontal;
		}
		public Orientation Orientation
		{
			get
			{
				return (Orientation)GetValue(OrientationProperty);
			}
			set
			{
				SetValue(OrientationProperty, value);
			}
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			Point current = new Point();
			double maxItemWidth = 0.0;
			double maxItemHeight = 0.0;

			if (this.Orientation == Orientation.Horizontal)
			{
				// Example with a limit of 100 and children of width/height 40/10, 40/20 and 30/15:
				// the first row reaches X=80 with thickness 20. The third child gives 110 > 100,
				// so it wraps to X=30, Y=20. The result is a height of 20+15=35 and a width of
				// max(80,30)=80.
				double maxWidth = System.Math.Min(availableSize.Width, this.MaxWidth);
				double maxItemThickness = 0.0;

				foreach (UIElement item in this.Children)
				{
					item.Measure(availableSize);

					// A first child wider than the limit also takes this branch, but Y only grows
					// by a thickness of 0, so it stays on the first row.
					if ((current.X + item.DesiredSize.Width) > maxWidth)
					{
						maxItemWidth = (current.X > maxItemWidth) ? current.X : maxItemWidth;
						current.X = item.DesiredSize.Width;
						current.Y += maxItemThickness;
						maxItemThickness = item.DesiredSize.Height;
					}
					else
					{
						if (item.DesiredSize.Height > maxItemThickness)
						{
							maxItemThickness = item.DesiredSize.Height;
						}
						current.X += item.DesiredSize.Width;
					}
				}

				maxItemHeight = current.Y + maxItemThickness;
				// With a single row, the width is that row's total. Otherwise it is the widest row,
				// the last row included.
				maxItemWidth = (current.Y > 0) ? System.Math.Max(maxItemWidth, current.X) : current.X;
			}
			else
			{
				double maxHeight = System.Math.Min(availableSize.Height, this.MaxHeight);
				double maxItemThickness = 0.0;

				foreach (UIElement item in this.Children)
				{
					item.Measure(availableSize);

					if ((current.Y + item.DesiredSize.Height) > maxHeight)
					{
						maxItemHeight = (current.Y > maxItemHeight) ? current.Y : maxItemHeight;
						current.Y = item.DesiredSize.Height;
						current.X += maxItemThickness;
						maxItemThickness = item.DesiredSize.Width;
					}
					else
					{
						if (item.DesiredSize.Width > maxItemThickness)
						{
							maxItemThickness = item.DesiredSize.Width;
						}
						current.Y += item.DesiredSize.Height;
					}
				}

				// With more than one column, the reported height is the limit itself. For example,
				// with a limit of 100 and children of height 60 and 60, two columns form and the
				// height is 100, not 60.
				maxItemHeight = (current.X > 0) ? maxHeight : current.Y;
				maxItemWidth = current.X + maxItemThickness;
			}

			return new Size(maxItemWidth, maxItemHeight);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			Point current = new Point();
			int initialLineIndex = 0;

			if (this.Orientation == Orientation.Horizontal)
			{
				double largestHeightSoFar = 0.0;
				for (int i = 0; i < this.Children.Count; i++)
				{
					UIElement item = this.Children[i];
					if (item.DesiredSize.Height > largestHeightSoFar)
					{
						largestHeightSoFar = item.DesiredSize.Height;
					}

					current.X += item.DesiredSize.Width;
					if ((i + 1) < this.Children.Count)
					{
						if ((current.X + this.Children[i + 1].DesiredSize.Width > finalSize.Width))
						{
							this.ArrangeLine(initialLineIndex, i, largestHeightSoFar, current.Y);

							current.X = 0;
							current.Y += largestHeightSoFar;
							largestHeightSoFar = 0.0;
							initialLineIndex = i + 1;
						}
					}
					else
					{
						this.ArrangeLine(initialLineIndex, i, largestHeightSoFar, current.Y);
					}
				}

				// The total is written to the panel's own Height, which fixes it for later layout
				// passes. With no children the total is 0, so Height is left alone.
				if ((this.Height != (current.Y + largestHeightSoFar)) && (current.Y + largestHeightSoFar) != 0d)
				{
					this.Height = current.Y + largestHeightSoFar;
				}
			}
			else
			{
				double largestWidthSoFar = 0.0;
				for (int i = 0; i < this.Children.Count; i++)
				{
					UIElement item = this.Children[i];
					if (item.DesiredSize.Width > largestWidthSoFar)
					{
						largestWidthSoFar = item.DesiredSize.Width;
					}

					current.Y += item.DesiredSize.Height;
					if ((i + 1) < this.Children.Count)
					{
						if ((current.Y + this.Children[i + 1].DesiredSize.Height > finalSize.Height))
						{
							this.ArrangeColumn(initialLineIndex, i, largestWidthSoFar, current.X);

							current.Y = 0;
							current.X += largestWidthSoFar;
							largestWidthSoFar = 0.0;
							initialLineIndex = i + 1;
						}
					}
					else
					{
						this.ArrangeColumn(initialLineIndex, i, largestWidthSoFar, current.X);
					}
				}

				if ((this.Width != (current.X + largestWidthSoFar)) && ((current.X + largestWidthSoFar)) != 0d)
				{
					this.Width = current.X + largestWidthSoFar;
				}
			}

			return base.ArrangeOverride(finalSize);
		}

		private void ArrangeColumn(int initialLineIndex, int lastLineIndex, double largestWidth, double horizontalOrigin)
		{
			double activeY = 0.0;
			for (int lineIndex = initialLineIndex; lineIndex <= lastLineIndex; lineIndex++)
			{
				UIElement item = this.Children[lineIndex];
				// Every child in the column gets the column's widest width and its own desired
				// height, stacked from the top.
				item.Arrange(new Rect(horizontalOrigin, activeY, largestWidth, item.DesiredSize.Height));
				activeY += item.DesiredSize.Height;
			}
		}

		private void ArrangeLine(int initialLineIndex, int lastLineIndex,
			double largestHeight, double verticalOrigin)
		{
			double activeX = 0.0;
			for (int lineIndex = initialLineIndex; lineIndex <= lastLineIndex; lineIndex++)
			{
				UIElement item = this.Children[lineIndex];
				// Every child in the row keeps its own width but is stretched to the row's tallest
				// height.
				item.Arrange(new Rect(activeX, verticalOrigin, item.DesiredSize.Width, largestHeight));
				activeX += item.DesiredSize.Width;
			}
		}
	}
}
