/*
 * Changes the inherited Value through two-finger pinches or mouse-wheel turns on the hosting
 * DragPanel. OnParentPanelChanged moves the wheel and manipulation handlers from the old panel to
 * the new one. Each handler checks IsEnabled and ShouldHandleManipulation, and the wheel handler
 * also checks UseMouseWheel, before calling HandlePinch or HandleMouseWheel. Both paths scale
 * their change by AbsValueRange and ScaleFactor and pass it through RangeLimitHelper.RangeLimit.
 * They assign the result only when ValuesAreConsideredDifferent reports a change beyond 0.01.
 * Every enabled manipulator on the panel updates Value, but only the one for which
 * IsUltimateValueManipulatorInDragPanel holds marks events handled and configures the gesture.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.WpfCustomControls.PlotManipulation;

/// <summary>
/// 	Derivat von <see cref="DragPanelValueManipulator" />, der durch Auseinander- / Zusammenziehen mit zwei Fingern
/// 	oder per Mausrad einen Wert verändert.
/// </summary>
public class ScalingDragPanelValueManipulator : DragPanelValueManipulator
{
	/// <summary>
	/// Axis of the current two-finger gesture: it stays null until the first delta with at least
	/// two manipulators fixes it. It is cleared at gesture start, at completion and whenever fewer
	/// than two manipulators remain, so each pinch decides its axis afresh.
	/// </summary>
	private Orientation? pinchOrientation;

	#region Dependency Properties

	/// <summary>
	/// 	Identifiziert das gleichnamige Dependency-Property als statische, Klassen-Öffentliche Eigenschaft.
	/// </summary>
	public static readonly DependencyProperty ShouldHandleManipulationProperty = DependencyProperty.Register(
		nameof(ShouldHandleManipulation),
		typeof(bool),
		typeof(ScalingDragPanelValueManipulator),
		new PropertyMetadata(true));

	/// <summary>
	/// 	Identifiziert das gleichnamige Dependency-Property als statische, Klassen-Öffentliche Eigenschaft.
	/// </summary>
	public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
		nameof(Orientation),
		typeof(Orientation?),
		typeof(ScalingDragPanelValueManipulator),
		new PropertyMetadata(null));

	/// <summary>
	/// 	Identifiziert das gleichnamige Dependency-Property als statische, Klassen-Öffentliche Eigenschaft.
	/// </summary>
	public static readonly DependencyProperty UseMouseWheelProperty = DependencyProperty.Register(
		nameof(UseMouseWheel),
		typeof(bool),
		typeof(ScalingDragPanelValueManipulator),
		new PropertyMetadata(true));

	/// <summary>
	/// 	Identifiziert das gleichnamige Dependency-Property als statische, Klassen-Öffentliche Eigenschaft.
	/// </summary>
	public static readonly DependencyProperty ScaleFactorProperty = DependencyProperty.Register(
		nameof(ScaleFactor),
		typeof(double),
		typeof(ScalingDragPanelValueManipulator),
		new PropertyMetadata(1.0));

	#region ShouldHandleManipulation

	/// <summary>
	/// 	Kapselt das gleichnamige Dependency-Property.
	/// </summary>
	public bool ShouldHandleManipulation
	{
		get => (bool)GetValue(ShouldHandleManipulationProperty);
		set => SetValue(ShouldHandleManipulationProperty, value);
	}

	#endregion

	#region Orientation

	/// <summary>
	/// 	Kapselt das gleichnamige Dependency-Property.
	/// </summary>
	public Orientation? Orientation
	{
		// When null, pinches along either axis change Value; otherwise only pinches whose detected
		// axis matches are used.
		get => (Orientation?)GetValue(OrientationProperty);
		set => SetValue(OrientationProperty, value);
	}

	#endregion

	#region UseMouseWheel

	/// <summary>
	/// 	Kapselt das gleichnamige Dependency-Property.
	/// </summary>
	public bool UseMouseWheel
	{
		get => (bool)GetValue(UseMouseWheelProperty);
		set => SetValue(UseMouseWheelProperty, value);
	}

	#endregion

	#region ScaleFactor

	/// <summary>
	/// 	Kapselt das gleichnamige Dependency-Property.
	/// </summary>
	public double ScaleFactor
	{
		get => (double)GetValue(ScaleFactorProperty);
		set => SetValue(ScaleFactorProperty, value);
	}

	#endregion

	#endregion

	/// <summary>
	///  Diese Methode wird aufgerufen, wenn das hostende <see cref="DragPanel"/> gewechselt hat.
	/// </summary>
	/// <param name="oldDragPanel">Das alte <see cref="DragPanel"/>.</param>
	protected override void OnParentPanelChanged(DragPanel oldDragPanel)
	{
		base.OnParentPanelChanged(oldDragPanel);
		// Handlers leave the old panel before joining the new one, so after a switch only the
		// current panel's events reach this manipulator.
		if (oldDragPanel is not null)
		{
			oldDragPanel.MouseWheel -= DragPanel_MouseWheel;
			oldDragPanel.ManipulationStarting -= DragPanel_ManipulationStarting;
			oldDragPanel.ManipulationCompleted -= DragPanel_ManipulationCompleted;
			oldDragPanel.ManipulationDelta -= DragPanel_ManipulationDelta;
		}

		if (DragPanel is not null)
		{
			DragPanel.MouseWheel += DragPanel_MouseWheel;
			DragPanel.ManipulationStarting += DragPanel_ManipulationStarting;
			DragPanel.ManipulationCompleted += DragPanel_ManipulationCompleted;
			DragPanel.ManipulationDelta += DragPanel_ManipulationDelta;
		}
	}

	private void HandlePinch(ManipulationDeltaEventArgs args)
	{
		if (args.Manipulators.Count() < 2)
		{
			pinchOrientation = null;
			return;
		}

		if (pinchOrientation is null)
		{
			var manipulators = args.Manipulators.ToArray();
			// Only the first two manipulators decide the axis, and the larger separation wins,
			// with ties going to Vertical. Fingers at (10,50) and (90,60) give |dx| 80 against
			// |dy| 10, so Horizontal.
			pinchOrientation = Math.Abs(manipulators[0].GetPosition(this).X - manipulators[1].GetPosition(this).X)
			          > Math.Abs(manipulators[0].GetPosition(this).Y - manipulators[1].GetPosition(this).Y)
				          ? System.Windows.Controls.Orientation.Horizontal
				          : System.Windows.Controls.Orientation.Vertical;
		}

		// pinchOrientation stays set after a mismatch, so every later delta of the same gesture is
		// skipped too.
		if (Orientation is not null && Orientation != pinchOrientation)
		{
			return;
		}

		var range = AbsValueRange;

		if (range <= 0)
		{
			return;
		}

		var newValue = Value;

		// Scale.X below 1 means the fingers moved together. With Scale.X 0.9, range 100 and
		// ScaleFactor 1, delta is 0.1 × 100 × 1 = 10, so Value rises by 10 unless Inverted;
		// spreading to 1.1 gives −10.
		var delta = (1 - args.DeltaManipulation.Scale.X) * range * ScaleFactor;

		if (Inverted)
		{
			newValue -= delta;
		}
		else
		{
			newValue += delta;
		}

		newValue = RangeLimitHelper.RangeLimit(newValue, MinValue, MaxValue);

		if (!ValuesAreConsideredDifferent(Value, newValue, 0.01))
		{
			return;
		}

		Value = newValue;
	}

	private void HandleMouseWheel(MouseWheelEventArgs args)
	{
		var range = AbsValueRange;

		if (range <= 0)
		{
			return;
		}

		var newValue = Value;

		// Each notch moves a twentieth of the range times ScaleFactor: range 100 and ScaleFactor 1
		// give a step of 5. Inverted is not consulted on this path.
		var step = ScaleFactor * range / 20;

		// A Delta of zero takes the else branch and subtracts a step.
		if (args.Delta > 0)
		{
			newValue += step;
		}
		else
		{
			newValue -= step;
		}

		newValue = RangeLimitHelper.RangeLimit(newValue, MinValue, MaxValue);

		if (!ValuesAreConsideredDifferent(Value, newValue, 0.01))
		{
			return;
		}

		Value = newValue;
	}

	private void DragPanel_MouseWheel(object sender, MouseWheelEventArgs args)
	{
		if (!IsEnabled || !ShouldHandleManipulation || !UseMouseWheel)
		{
			return;
		}

		HandleMouseWheel(args);

		if (!IsUltimateValueManipulatorInDragPanel)
		{
			return;
		}

		args.Handled = true;
	}

	private void DragPanel_ManipulationStarting(object sender, ManipulationStartingEventArgs args)
	{
		if (!IsEnabled || !ShouldHandleManipulation)
		{
			return;
		}

		// The axis is cleared even when this manipulator is not the ultimate one, so an axis from
		// an earlier gesture is not reused.
		pinchOrientation = null;
		if (!IsUltimateValueManipulatorInDragPanel)
		{
			return;
		}

		// Scale is enabled so that ManipulationDelta carries the pinch factor, and positions are
		// reported relative to DragPanel.
		args.Mode = ManipulationModes.TranslateX
		            | ManipulationModes.TranslateY
		            | ManipulationModes.Scale;
		args.ManipulationContainer = DragPanel;
		args.Handled = true;
	}

	private void DragPanel_ManipulationDelta(object sender, ManipulationDeltaEventArgs args)
	{
		if (!IsEnabled || !ShouldHandleManipulation)
		{
			return;
		}

		HandlePinch(args);

		if (!IsUltimateValueManipulatorInDragPanel)
		{
			return;
		}

		args.Handled = true;
	}

	private void DragPanel_ManipulationCompleted(object sender, ManipulationCompletedEventArgs args)
	{
		if (!IsEnabled || !ShouldHandleManipulation)
		{
			return;
		}

		pinchOrientation = null;

		if (!IsUltimateValueManipulatorInDragPanel)
		{
			return;
		}

		args.Handled = true;
	}
}
