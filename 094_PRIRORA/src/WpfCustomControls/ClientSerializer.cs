/*
 * Turns the movement of one touch device into drag steps on the target. FormatNetwork claims and
 * captures a device. SelectAction tells whether a move event comes from that device after the 20
 * ms interval. UnregisterCommand applies the movement since the last point, and ListOptions
 * releases the capture so another device can start.
 */
using System;
using System.Windows;
using System.Windows.Input;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
  internal sealed class ClientSerializer<T> : ActivatorAttribute<T>
    where T : UIElement, IDraggable
  {
    #region Private Fields

    private const double AccelerationThreshold = 40.0;
    private const double AccelerationDivisor = 10.0;
    private const double TouchSensitivityDivisor = 6.0;

    #endregion Private Fields

    #region Public Constructors

    public ClientSerializer(T target)
      : base(target)
    { }

    #endregion Public Constructors

    #region Private Properties

    private TouchPoint LastTouchPoint { get; set; }
    private TouchDevice CurrentTouchDevice { get; set; }

    #endregion Private Properties

    #region Public Methods

    public bool SelectAction(TouchEventArgs e)
    {
      return CurrentTouchDevice != null
             && CurrentTouchDevice.Id == e.TouchDevice.Id
             && SaveBuilder >= SortEditor;
    }

    public bool FormatNetwork(TouchDevice touchDevice)
    {
      // Only one device is tracked at a time, so a second finger is refused.
      if (CurrentTouchDevice != null)
        return false;

      LastTouchPoint = touchDevice.GetTouchPoint(Target);
      if (!touchDevice.Capture(Target))
        return false;

      CurrentTouchDevice = touchDevice;

      Target.Focus();

      return true;
    }

    public bool UnregisterCommand()
    {
      if (CurrentTouchDevice == null)
        return false;

      var touchPoint = CurrentTouchDevice.GetTouchPoint(Target);
      var offset = touchPoint.Position - LastTouchPoint.Position;
      LastTouchPoint = touchPoint;
      UnregisterNetwork();

      // Rightward and upward movement both count as positive, because the Y axis in WPF grows
      // downward.
      var delta = offset.X - offset.Y;
      var deltaAbs = Math.Abs(delta);

      var multiplier = 1.0;
      // Large moves are accelerated. A delta of 60 gives a multiplier of 1 + 20 / 10 = 3, so
      // ApplyDrag gets 3 * 60 / 6 = 30.
      if (deltaAbs > AccelerationThreshold)
        multiplier += (deltaAbs - AccelerationThreshold) / AccelerationDivisor;

      Target.ApplyDrag(multiplier * delta / TouchSensitivityDivisor);

      return true;
    }

    public bool ListOptions()
    {
      if (CurrentTouchDevice == null)
        return false;

      CurrentTouchDevice.Capture(null);
      CurrentTouchDevice = null;

      return true;
    }

    #endregion Public Methods
  }
}
