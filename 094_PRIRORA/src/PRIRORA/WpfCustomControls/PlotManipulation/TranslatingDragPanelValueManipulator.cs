/*
 * Changes the inherited Value when the user drags across the hosting DragPanel with a captured
 * mouse or a single touch manipulator. OnParentPanelChanged moves the mouse, manipulation and size
 * handlers to the new panel and refreshes the cached centerPoint and angularReferencePoint.
 * DragPanel_SizeChanged and the AngularReference property callbacks also keep these two points
 * current. The mouse path builds a from/to pair from consecutive positions in lastMousePosition,
 * the touch path rebuilds it from the reported translation, and both hand it to ApplyDrag.
 * ApplyDrag turns the pair into a value change, either as an angle around angularReferencePoint or
 * as a panel-relative vector.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PRIRORA.UtilsLib.Maths;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.WpfCustomControls.PlotManipulation;

/// <summary>
/// 	Manipulator, der Werte verändert, wenn mit dem Finger, der Maus oder einem anderen Manipulator
/// 	das zugeordnete <see cref="DragPanel" /> bedient wird.
/// </summary>
public class TranslatingDragPanelValueManipulator : DragPanelValueManipulator
{
	/// <summary>
	/// Panel-relative position from the previous mouse event: set on button down, advanced on each
	/// captured move, and reset to centerPoint when the panel changes.
	/// </summary>
	private Point lastMousePosition;
	private Point centerPoint;
	/// <summary>
	/// Pivot for Angular travel at the AngularReferenceX/Y fractions of the panel's actual size;
	/// the defaults of 0.5 put it on the center.
	/// </summary>
	private Point angularReferencePoint;

	/// <summary>
	/// 	Identifiziert das gleichnamige Dependency-Property als statische, Klassen-Öffentliche Eigenschaft.
	/// </summary>
	public static readonly DependencyProperty DragTravelProperty = DependencyProperty.Register(
		nameof(DragTravel),
		typeof(Travel),
		typeof(TranslatingDragPanelValueManipulator),
		new PropertyMetadata(Travel.Horizontal));

	/// <summary>
	/// 	Identifiziert das gleichnamige Dependency-Property als statische, Klassen-Öffentliche Eigenschaft.
	/// </summary>
	public static readonly DependencyProperty DragScaleProperty = DependencyProperty.Register(
		nameof(DragScale),
		typeof(double),
		typeof(TranslatingDragPanelValueManipulator),
		new PropertyMetadata(1.0));

	/// <summary>
	/// 	Identifiziert das gleichnamige Dependency-Property als statische, Klassen-Öffentliche Eigenschaft.
	/// </summary>
	public static readonly DependencyProperty AngularReferenceXProperty =
		DependencyProperty.Register(
			nameof(AngularReferenceX),
			typeof(double),
			typeof(TranslatingDragPanelValueManipulator),
			new PropertyMetadata(0.5, (sender, args) => ((TranslatingDragPanelValueManipulator)sender).UpdateAngularReferencePoint()));

	/// <summary>
	/// 	Identifiziert das gleichnamige Dependency-Property als statische, Klassen-Öffentliche Eigenschaft.
	/// </summary>
	public static readonly DependencyProperty AngularReferenceYProperty =
		DependencyProperty.Register(
			nameof(AngularReferenceY),
			typeof(double),
			typeof(TranslatingDragPanelValueManipulator),
			new PropertyMetadata(0.5, (sender, args) => ((TranslatingDragPanelValueManipulator)sender).UpdateAngularReferencePoint()));

	#region DragScale

	/// <summary>
	/// 	Kapselt das gleichnamige Dependency-Property.
	/// </summary>
	public double DragScale
	{
		get => (double)GetValue(DragScaleProperty);
		set => SetValue(DragScaleProperty, value);
	}

	#endregion

	#region DragTravel

	/// <summary>
	/// 	Kapselt das gleichnamige Dependency-Property.
	/// </summary>
	public Travel DragTravel
	{
		get => (Travel)GetValue(DragTravelProperty);
		set => SetValue(DragTravelProperty, value);
	}

	#endregion

	#region AngularReferenceX

	/// <summary>
	/// 	Kapselt das gleichnamige Dependency-Property.
	/// </summary>
	public double AngularReferenceX
	{
		get => (double)GetValue(AngularReferenceXProperty);
		set => SetValue(AngularReferenceXProperty, value);
	}

	#endregion

	#region AngularReferenceY

	/// <summary>
	/// 	Kapselt das gleichnamige Dependency-Property.
	/// </summary>
	public double AngularReferenceY
	{
		get => (double)GetValue(AngularReferenceYProperty);
		set => SetValue(AngularReferenceYProperty, value);
	}

	#endregion

	/// <summary>
	/// 	Diese Methode wird aufgerufen, wenn das hostende <see cref="DragPanel" /> gewechselt hat.
	/// </summary>
	/// <param name="oldDragPanel">Das alte <see cref="DragPanel" />.</param>
	protected override void OnParentPanelChanged(DragPanel? oldDragPanel)
	{
		base.OnParentPanelChanged(oldDragPanel);

		if (oldDragPanel is not null)
		{
			oldDragPanel.ManipulationStarting -= DragPanel_ManipulationStarting;
			oldDragPanel.ManipulationDelta -= DragPanel_ManipulationDelta;
			oldDragPanel.PreviewMouseDown -= DragPanel_PreviewMouseDown;
			oldDragPanel.PreviewMouseUp -= DragPanel_PreviewMouseUp;
			oldDragPanel.PreviewMouseMove -= DragPanel_PreviewMouseMove;

			// Any mouse capture on the old panel is released so it stops routing input after this
			// manipulator leaves it.
			if (oldDragPanel.IsMouseCaptured)
			{
				oldDragPanel.ReleaseMouseCapture();
			}

			oldDragPanel.SizeChanged -= DragPanel_SizeChanged;
		}

		if (DragPanel is { } newDragPanel)
		{
			newDragPanel.ManipulationStarting += DragPanel_ManipulationStarting;
			newDragPanel.ManipulationDelta += DragPanel_ManipulationDelta;
			newDragPanel.PreviewMouseDown += DragPanel_PreviewMouseDown;
			newDragPanel.PreviewMouseUp += DragPanel_PreviewMouseUp;
			newDragPanel.PreviewMouseMove += DragPanel_PreviewMouseMove;

			newDragPanel.SizeChanged += DragPanel_SizeChanged;
		}

		UpdateCenterPoint();
		UpdateAngularReferencePoint();

		lastMousePosition = centerPoint;
	}

	private void DragPanel_SizeChanged(object sender, SizeChangedEventArgs e)
	{
		UpdateCenterPoint();
		UpdateAngularReferencePoint();
	}

	private void UpdateCenterPoint() =>
		centerPoint = DragPanel is { } space
			               ? new Point(space.ActualWidth * 0.5, space.ActualHeight * 0.5)
			               : new Point(0, 0);

	/// <summary>
	/// A 400 × 200 panel with AngularReferenceX 0.25 and AngularReferenceY 0.5 puts the pivot at
	/// (100, 100); without a panel it falls back to (0,0).
	/// </summary>
	private void UpdateAngularReferencePoint() => angularReferencePoint = DragPanel is { } wrapPanel
		                                              ? new Point(
			                                              wrapPanel.ActualWidth * AngularReferenceX,
			                                              wrapPanel.ActualHeight * AngularReferenceY)
		                                              : new Point(0, 0);

	private void DragPanel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
	{
		if (!IsEnabled || DragPanel is not { } dragPanel)
		{
			return;
		}

		// Every enabled manipulator records the press position, so each measures later moves from
		// the same start, even if another one takes the capture.
		lastMousePosition = e.GetPosition(dragPanel);

		if (!IsUltimateValueManipulatorInDragPanel)
		{
			return;
		}

		// Only the ultimate manipulator captures the mouse. Because DragPanel_PreviewMouseMove
		// checks only the panel's capture, every manipulator on the panel then reacts to the
		// moves.
		if (!dragPanel.IsMouseCaptured)
		{
			dragPanel.CaptureMouse();
		}

		e.Handled = true;
	}

	private void DragPanel_PreviewMouseUp(object sender, MouseButtonEventArgs e)
	{
		if (!IsEnabled || DragPanel is not { } dragPanel)
		{
			return;
		}

		if (!IsUltimateValueManipulatorInDragPanel)
		{
			return;
		}

		if (dragPanel.IsMouseCaptured)
		{
			dragPanel.ReleaseMouseCapture();
		}

		e.Handled = true;
	}

	private void DragPanel_PreviewMouseMove(object sender, MouseEventArgs e)
	{
		if (!IsEnabled || DragPanel is not { } dragPanel || !dragPanel.IsMouseCaptured)
		{
			return;
		}

		// The old position is read before it is overwritten, so ApplyDrag receives just the step
		// between two consecutive events.
		var previousPosition = lastMousePosition;
		lastMousePosition = e.GetPosition(dragPanel);
		ApplyDrag(previousPosition, lastMousePosition);

		if (!IsUltimateValueManipulatorInDragPanel)
		{
			return;
		}

		e.Handled = true;
	}

	private void DragPanel_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
	{
		if (!IsEnabled || DragPanel is not { } dragPanel || !e.Manipulators.Any()
		    || !IsUltimateValueManipulatorInDragPanel)
		{
			return;
		}

		e.ManipulationContainer = dragPanel;
		e.Handled = true;
	}

	private void DragPanel_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
	{
		// Only single-finger manipulations drag; gestures with two or more fingers are left alone
		// here.
		if (!IsEnabled || e.Manipulators.Count() != 1 || DragPanel is not { } dragPanel)
		{
			return;
		}

		var currentPosition = e.Manipulators.ElementAt(0).GetPosition(dragPanel);
		// The start of this step is rebuilt from the reported translation: current (120, 40) with
		// Translation (20, −5) gives previous (100, 45).
		var previousPosition = currentPosition - e.DeltaManipulation.Translation;
		ApplyDrag(previousPosition, currentPosition);

		if (!IsUltimateValueManipulatorInDragPanel)
		{
			return;
		}

		e.Handled = true;
	}

	private void ApplyDrag(Point from, Point to)
	{
		if (DragPanel is not { } dragPanel)
		{
			return;
		}

		double delta;

		// The angle swept around angularReferencePoint is divided by 360, so with AbsValueRange
		// 200 and DragScale 1 an angle of 90 moves Value by 50.
		if (DragTravel == Travel.Angular)
		{
			var angle = Extensions.ToAngularDelta(to - angularReferencePoint, from - angularReferencePoint);
			delta = AbsValueRange * DragScale * angle / 360.0;
		}
		else
		{
			var vector =
				to
				- from;
			// Dividing by the actual size makes the motion a fraction of the panel: 50 px across a
			// 200 px wide panel gives 0.25. ToScalar turns this into a scalar using DragTravel and
			// DragScale, and the result is then scaled by AbsValueRange.
			var vector2 = new Vector(vector.X / dragPanel.ActualWidth, vector.Y / dragPanel.ActualHeight);
			delta = AbsValueRange * Extensions.ToScalar(vector2, DragTravel, DragScale);
		}

		var value = Value;
#pragma warning disable S3358
		// Inverted flips the sign, so the same gesture moves Value the other way.
		var newValue = value + (Inverted ? -delta : delta);
#pragma warning restore S3358

		if (WrapAtEndstops)
		{
			// The value is folded back into the range that starts at MinValue: MinValue 0, range
			// 360 and 370 give 0 + 370 mod 360 = 10. RangeLimit still runs afterwards in both
			// cases.
			newValue = MinValue + ModMathsUtils.PositiveMod(newValue - MinValue, AbsValueRange);
		}

		newValue = RangeLimitHelper.RangeLimit(newValue, MinValue, MaxValue);
		// The tolerance scales with the range: AbsValueRange 200 gives 0.002, and any change no
		// larger than that leaves Value untouched.
		var tolerance = AbsValueRange * 1E-05;

		if (!ValuesAreConsideredDifferent(value, newValue, tolerance))
		{
			return;
		}

		Value = newValue;
	}
}
