/*
 * Adorner that shows a supplied element inside a grid with a given opacity over an owner element,
 * and moves it so the element's centre follows a screen point. UpdatePosition turns that point
 * into a translation offset and asks the adorner layer to update. That update makes the layer call
 * GetDesiredTransform, which appends the offset to the base transform.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using PRIRORA.Severity;

// ReSharper disable once CheckNamespace
namespace PRIRORA.WpfCustomControls
{
	public class TouchEffectAdorner : Adorner
	{
		private readonly Grid grid;
		private double offsetX;
		private double offsetY;
		private readonly AdornerLayer layer;

		private readonly GeneralTransformGroup transformGroup;
		private readonly TranslateTransform translateTransform;

		public TouchEffectAdorner(UIElement owner, FrameworkElement adornElement, double opacity, AdornerLayer adornerLayer) :
			base(owner)
		{
			transformGroup = new GeneralTransformGroup();
			translateTransform = new TranslateTransform();

			// ReSharper disable once SuspiciousTypeConversion.Global
			layer = adornerLayer;

			grid = new Grid
			{
				Opacity = opacity,
				Width = 0,
				Height = 0
			};

			// ReSharper disable once SuspiciousTypeConversion.Global
			var contentControl = adornElement.Parent as ContentControl;
			// The element is first taken out of a ContentControl parent, because it cannot be
			// added to the grid while it is still that control's content.
			if (contentControl != null)
			{
				contentControl.Content = null;
			}

			grid.Children.Add(adornElement);
			// The grid size is copied once from the element's current rendered size, and
			// UpdatePosition's centring uses these values.
			grid.Width = adornElement.ActualWidth;
			grid.Height = adornElement.ActualHeight;

			AddVisualChild(grid);
		}

		private static readonly SeverityTraceSource Trace =
			new SeverityTraceSource("TouchEffectAdorner");

		protected override int VisualChildrenCount => 1;

		/// <summary>
		/// The grid is the only visual child, matching VisualChildrenCount of 1, so it is returned
		/// for any index.
		/// </summary>
		protected override Visual GetVisualChild(int index)
		{
			return grid;
		}

		protected override Size MeasureOverride(Size constraint)
		{
			grid.Measure(constraint);
			return grid.DesiredSize;
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			grid.Arrange(new Rect(finalSize));
			return finalSize;
		}

		public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
		{
			// The same group and translate objects are reused; clearing first keeps only the
			// latest base transform and offset.
			transformGroup.Children.Clear();
			transformGroup.Children.Add(base.GetDesiredTransform(transform));

			translateTransform.X = offsetX;
			translateTransform.Y = offsetY;

			transformGroup.Children.Add(translateTransform);

			return transformGroup;
		}

		public void UpdatePosition(Point point)
		{
			var adorners = layer?.GetAdorners(AdornedElement);
			// With no layer, or no adorners registered for the element in it, the error is traced
			// and the previous offset stays.
			if (adorners == null || adorners.Length == 0)
			{
				Trace.TraceEvent(TraceEventType.Error, 0,
					"There are no adorners for element {0}", AdornedElement);

				return;
			}

			// A screen point that maps to (100, 50) with a 40 by 20 grid gives an offset of (80,
			// 40), which centres the grid on the point.
			point = AdornedElement.PointFromScreen(point);

			offsetX = point.X - grid.Width/2;
			offsetY = point.Y - grid.Height/2;

			layer.Update(AdornedElement);
		}
	}
}
