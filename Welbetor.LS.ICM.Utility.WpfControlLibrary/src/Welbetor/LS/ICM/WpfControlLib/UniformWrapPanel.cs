/*
 * Lays out children as equal tiles in a grid, filling each row left to right before the next.
 * Measuring takes the first child's desired size as the tile shape and stores TileCordinator's
 * column count and tile size. Arranging places each child using those stored values.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.ICM.WpfControlLib
{
	public class UniformWrapPanel : Panel
	{
		protected TileCordinator tileCordinator = new TileCordinator();

		protected SizingInf childrenSizingInfo;

		protected Size childrenSize = Size.Empty;

		protected override Size MeasureOverride(Size availableSize)
		{
			if (base.InternalChildren.Count < 1)
			{
				return new Size(double.IsInfinity(availableSize.Width) ? 0.0 : availableSize.Width, double.IsInfinity(availableSize.Height) ? 0.0 : availableSize.Height);
			}
			tileCordinator.N = base.InternalChildren.Count;
			// An unbounded dimension becomes 1600 wide or 1200 high so the tile calculation has a
			// finite window; this is also the size the panel reports.
			availableSize.Width = (double.IsInfinity(availableSize.Width) ? 1600.0 : availableSize.Width);
			availableSize.Height = (double.IsInfinity(availableSize.Height) ? 1200.0 : availableSize.Height);
			tileCordinator.WindowWidth = availableSize.Width;
			tileCordinator.WindowHeight = availableSize.Height;
			UIElement firstChild = base.InternalChildren[0];
			firstChild.Measure(availableSize);
			// A first child with no width or height gives no tile shape, so children get the full
			// size and the previously stored tile size stays in use.
			if (firstChild.DesiredSize.Width <= 0.0 || firstChild.DesiredSize.Height <= 0.0)
			{
				foreach (UIElement child in base.InternalChildren)
				{
					child.Measure(availableSize);
				}
				return availableSize;
			}
			tileCordinator.OriginalChildWidth = firstChild.DesiredSize.Width;
			tileCordinator.OriginalChildHeight = firstChild.DesiredSize.Height;
			childrenSizingInfo = tileCordinator.Calculate();
			childrenSize = new Size(childrenSizingInfo.SizedChildWidth, childrenSizingInfo.SizedChildHeight);
			foreach (UIElement child in base.InternalChildren)
			{
				child.Measure(childrenSize);
			}
			return availableSize;
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			if (base.InternalChildren == null || base.InternalChildren.Count < 1 || childrenSize.IsEmpty)
			{
				return finalSize;
			}
			double x = 0.0;
			double y = 0.0;
			int row = 0;
			int column = 0;
			foreach (UIElement child in base.InternalChildren)
			{
				// With 3 columns and 5 children, the tiles land in columns 0, 1 and 2 of row 0,
				// then columns 0 and 1 of row 1.
				if (column >= childrenSizingInfo.ColCount)
				{
					row++;
					column = 0;
				}
				x = (double)column * childrenSizingInfo.SizedChildWidth;
				y = (double)row * childrenSizingInfo.SizedChildHeight;
				column++;
				child.Arrange(new Rect(new Point(x, y), childrenSize));
			}
			return finalSize;
		}
	}
}
