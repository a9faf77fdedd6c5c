using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.UtilsLib.Ranges;
using Vector = System.Windows.Vector;

namespace PRIRORA.WpfCustomControls.PlotManipulation
{
   /// <summary>
   /// A value manipulator that sets the value by dragging on
   /// the drag panel.  The drag can be horizontal or vertical.  The change in value
   /// is added to the value at the time of each drag update.
   /// </summary>
   public class LocationThumbOnDragPanelValueManipulator : PlotThumbManipulator
   {

      private const Orientation DefaultOrientation = Orientation.Horizontal;

      /// <summary>
      /// NaN marks that no drag is in progress; any arithmetic on it stays NaN until a drag event
      /// stores the current value again.
      /// </summary>
      private const double InvalidValue = double.NaN;
      private double _currentValueWhenDragStarted = InvalidValue;
      /// <summary>
      /// Holds the mouse position the value last followed, so each move gives the delta since
      /// then, not since the press.
      /// </summary>
      private Point _lastPosition; // for mouse movement.

      /// <summary>
      /// Cleared whenever the parent panel changes.
      /// </summary>
      private bool ShouldUpdateValueFromMousePosition { get; set; }

      public static readonly DependencyProperty OrientationProperty =
         DependencyProperty.Register( nameof( Orientation ), typeof ( Orientation ), typeof ( LocationThumbOnDragPanelValueManipulator ), new PropertyMetadata( DefaultOrientation ) );

      public static readonly DependencyProperty AllowTwoFingersDragProperty =
         DependencyProperty.Register( nameof( AllowTwoFingersDrag ), typeof ( bool ), typeof ( LocationThumbOnDragPanelValueManipulator ), new PropertyMetadata( true ) );

      public static readonly DependencyProperty ShouldHandleManipulationProperty =
         DependencyProperty.Register( nameof( ShouldHandleManipulation ), typeof ( bool ), typeof ( LocationThumbOnDragPanelValueManipulator ), new PropertyMetadata( true ) );

      public bool AllowTwoFingersDrag
      {
         get { return ( bool ) GetValue( AllowTwoFingersDragProperty ); }
         set { SetValue( AllowTwoFingersDragProperty, value ); }
      }

      public Orientation Orientation
      {
         get { return ( Orientation ) GetValue( OrientationProperty ); }
         set { SetValue( OrientationProperty, value ); }
      }

      public bool ShouldHandleManipulation
      {
         get { return ( bool ) GetValue( ShouldHandleManipulationProperty ); }
         set { SetValue( ShouldHandleManipulationProperty, value ); }
      }

      public LocationThumbOnDragPanelValueManipulator()
      {
      }

      private static Vector ExtractTranslation( ManipulationDeltaEventArgs e )
      {
         return new Vector( e.DeltaManipulation.Translation.X, e.DeltaManipulation.Translation.Y );
      }

      /// <summary>
      /// True when the x of the position lies within the width of the drag panel.
      /// </summary>
      /// <param name="position"></param>
      /// <returns></returns>
      private bool XInDragPanel( Point position )
      {
         var ret = position.X >= 0 && position.X <= DragPanel.ActualWidth;
         return ret;
      }

      private bool YInDragPanel( Point position )
      {
         var ret = position.Y >= 0 && position.Y <= DragPanel.ActualHeight;
         return ret;
      }

      /// <summary>
      /// True when every manipulator lies horizontally within the drag panel.
      /// </summary>
      /// <param name="args"></param>
      /// <returns></returns>
      private bool ManipulatorsAllInDragPanelBounds( ManipulationDeltaEventArgs args )
      {
         return args.Manipulators.All( ManipulatorXInDragPanel );
      }

      /// <summary>
      /// True when every manipulator lies vertically within the drag panel.
      /// </summary>
      /// <param name="args"></param>
      /// <returns></returns>
      private bool ManipulatorsAllInDragPanel( ManipulationDeltaEventArgs args )
      {
         return args.Manipulators.All( ManipulatorYInDragPanel );
      }

      private void SafeProcessUpdate( ManipulationDeltaEventArgs args )
      {
         var positionDelta = ExtractTranslation( args );
         SafeProcessDelta( positionDelta );
      }

      private void SafeProcessDelta( Vector positionDelta )
      {
         var range = AbsValueRange;
         // A zero or negative span leaves nothing to scale the drag by, so the value is left
         // alone.
         if ( range <= 0 )
         {
            return;
         }
         if ( !IsEnabled )
         {
            return;
         }
         // The panel converts the pixel delta to a fraction of travel, and the orientation picks
         // X, or -Y so that dragging up raises the value.
         var relativeTravelDelta = Extensions.ToScalar( DragPanel.ConvertPositionDeltaToNormalizedTravelDelta( PlotThumb, positionDelta ), Orientation );
         if ( relativeTravelDelta.Equals( 0 )) return;
         // we add the change in value to the value at the start of the drag.  This keeps the thumb under the finger (roughly).
         var dragValueDelta = relativeTravelDelta * range;
         if ( Inverted )
            dragValueDelta = -dragValueDelta;
         // The drag start value is stored again before every update, so this adds only the latest
         // step to the current value.
         var unrestrictedValue = _currentValueWhenDragStarted + dragValueDelta;
         // Clamped to MinValue..MaxValue so a long drag past the ends stops at the limit.
         var newValue = unrestrictedValue.RangeLimit( MinValue, MaxValue );
         // Changes within the 0.01 tolerance are ignored, which avoids setting Value again for
         // tiny moves.
         if ( !DragPanelValueManipulator.ValuesAreConsideredDifferent( newValue, Value, 0.01 ) ) return;
         Value = newValue;
      }

      protected override void OnParentPanelChanged( DragPanel oldDragPanel )
      {
         base.OnParentPanelChanged( oldDragPanel );
         // The capture state of the old panel no longer applies to the new one.
         ShouldUpdateValueFromMousePosition = false;
         // Handlers are removed from the old panel first so it cannot keep changing this value
         // after the switch.
         if ( oldDragPanel != null )
         {
            oldDragPanel.ManipulationStarting -= DragPanel_ManipulationStarting;
            oldDragPanel.ManipulationCompleted -= DragPanel_ManipulationCompleted;
            oldDragPanel.ManipulationDelta -= DragPanel_ManipulationDelta;
            oldDragPanel.PreviewMouseDown -= DragPanel_PreviewMouseDown;
            oldDragPanel.PreviewMouseMove -= DragPanel_PreviewMouseMove;
            oldDragPanel.PreviewMouseUp -= DragPanel_PreviewMouseUp;
         }
         if ( DragPanel != null )
         {
            DragPanel.ManipulationStarting += DragPanel_ManipulationStarting;
            DragPanel.ManipulationCompleted += DragPanel_ManipulationCompleted;
            DragPanel.ManipulationDelta += DragPanel_ManipulationDelta;
            DragPanel.PreviewMouseDown += DragPanel_PreviewMouseDown;
            DragPanel.PreviewMouseMove += DragPanel_PreviewMouseMove;
            DragPanel.PreviewMouseUp += DragPanel_PreviewMouseUp;
         }
      }

      private void DragPanel_ManipulationStarting( object sender, ManipulationStartingEventArgs args )
      {
         // All manipulation modes are allowed; the chosen orientation is applied later when the
         // delta is turned into a scalar.
         args.Mode = ManipulationModes.All;
      }

      private void DragPanel_ManipulationDelta( object sender, ManipulationDeltaEventArgs args )
      {
         if ( !IsEnabled || !ShouldHandleManipulation ) return;
         var count = args.Manipulators.Count();
         // With several touch points and two-finger drag switched off, the whole delta is ignored
         // rather than using only one finger.
         if ( count > 1 && !AllowTwoFingersDrag )
         {
            return;
         }
         // Stored before processing because SafeProcessDelta adds the delta to this value.
         _currentValueWhenDragStarted = Value;

         SafeProcessUpdate( args );
      }

      private void DragPanel_ManipulationCompleted( object sender, ManipulationCompletedEventArgs args )
      {
         // Resets to the no-drag marker once the touch gesture ends.
         _currentValueWhenDragStarted = InvalidValue;
      }

      private void DragPanel_PreviewMouseDown( object sender, MouseButtonEventArgs args )
      {
         // Capturing the mouse keeps the move events coming when the pointer leaves the panel
         // during a drag, so the value keeps following it.
         if ( !DragPanel.IsMouseCaptured )
         {
            DragPanel.CaptureMouse();
         }
      }

      /// <summary>
      /// More reliable than the Manipulation events for small number of PI count and small drag distance.
      /// However  this has to test whether the events actually occur in the
      /// drag pane, which on touc screen, it does not.  So we concatenate the two methods here.
      /// Doing so solves the following bad outcomes: Caliper like behavior fails to occurr when mouse
      /// down just slightly off center, particularly in lesser-sloped values (less angle)..
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="args"></param>
      private void DragPanel_PreviewMouseMove( object sender, MouseEventArgs args )
      {
         var mousePosition = args.GetPosition( DragPanel );
         // The delta is taken from the last stored position, whether or not a button was down
         // then.
         var positionDelta = mousePosition - _lastPosition; // v2 - v1 -> v1 to v2 vector
         // Updated on every uncaptured move so that the first captured move measures only from the
         // last position and does not jump; while captured it advances only when the value changes.
         _currentValueWhenDragStarted = Value;

         // Moves without capture only track position and never change the value.
         if ( !DragPanel.IsMouseCaptured )
         {
            _lastPosition = mousePosition;
            return;
         }

         var valueBeforeMove = Value;
         SafeProcessDelta( positionDelta );
         if ( !valueBeforeMove.Equals( Value ) )
         {
            _lastPosition = mousePosition;
         }
      }

      private void DragPanel_PreviewMouseUp( object sender, MouseButtonEventArgs args )
      {
         // Releasing capture ends mouse dragging, since later moves then fail the capture check.
         if ( DragPanel.IsMouseCaptured )
         {
            DragPanel.ReleaseMouseCapture();
         }
      }

      /// <summary>
      /// Accepts mouse or touch manipulator
      /// </summary>
      /// <param name="manipulator"></param>
      /// <returns></returns>
      private bool ManipulatorXInDragPanel( IManipulator manipulator )
      {
         return XInDragPanel( manipulator.GetPosition( DragPanel ) );
      }

      /// <summary>
      /// Accepts mouse or touch manipulator
      /// </summary>
      /// <param name="manipulator"></param>
      /// <returns></returns>
      private bool ManipulatorYInDragPanel( IManipulator manipulator )
      {
         return YInDragPanel( manipulator.GetPosition( DragPanel ) );
      }

   }

}
