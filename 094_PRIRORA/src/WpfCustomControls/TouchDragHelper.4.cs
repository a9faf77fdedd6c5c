/*
 * Turns a single-finger touch drag on the target into scaled offsets for ApplyDrag. StartDrag
 * captures one touch device and remembers it, CanUpdate accepts events only from that device once
 * 20 ms have passed, UpdateDrag applies the movement since the previous touch point, and EndDrag
 * releases the device so a new drag can start.
 */
namespace WpfCustomControls;

using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using PRIRORA.WpfCustomControls.Modification;

internal sealed class TouchDragHelper<T> : DragHelper<T>
            where T : UIElement, IDraggable
{
    #region Fields

    private const double SpeedUpThreshold = 40;
    private const double SpeedUpDivisor = 10;

    private const double DragDivisor = 6;

    private TouchPoint lastTouchPoint;

    private TouchDevice currentTouchDevice;
    #endregion Fields

    #region Constructors

    public TouchDragHelper(T target)
        : base(target)
    {
    }

    #endregion Constructors

    #region Properties

    private TouchPoint LastTouchPoint
    {
        get => lastTouchPoint;
        set => lastTouchPoint = value;
    }

    private TouchDevice? CurrentTouchDevice
    {
        get => currentTouchDevice;
        set => currentTouchDevice = value;
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Touches from a second finger are ignored because their device Id differs from the captured
    /// one.
    /// </summary>
    public bool CanUpdate(TouchEventArgs e) => CurrentTouchDevice != null &&
                CurrentTouchDevice.Id == e.TouchDevice.Id && this.TicksSinceLastUpdate >= TouchDragHelper<T>.UpdateIntervalInTicks;

    public bool StartDrag(TouchDevice touchDevice)
    {
        if (this.CurrentTouchDevice != null)
        {
            return false;
        }

        // If capture fails, CurrentTouchDevice stays null, so a later touch can try to start
        // again.
        this.LastTouchPoint = touchDevice.GetTouchPoint(this.Target);
        if (!touchDevice.Capture(this.Target))
        {
            return false;
        }

        CurrentTouchDevice = touchDevice;
        var target = this.Target;
        target.Focus();

        return true;
    }

    public bool UpdateDrag()
    {
        if (CurrentTouchDevice == null)
        {
            return false;
        }

        var position = CurrentTouchDevice.GetTouchPoint(this.Target);
        var delta = position.Position - this.LastTouchPoint.Position;
        this.LastTouchPoint = position;

        // The timestamp is set before ApplyDrag runs, so throttling starts from when the position
        // was read.
        this.MarkUpdated();

        // Right and up movement count as positive, as in the mouse helper.
        var moveOffset = delta.X - delta.Y;
        var som = Math.Abs(moveOffset);
        var speedUp = 1.0;
        // Fast swipes are amplified: an offset of 60 gives speedUp 1 + (60 − 40) / 10 = 3,
        // applying 3 × 60 / 6 = 30. An offset of 12 stays at speedUp 1 and applies 2.
        if (som > SpeedUpThreshold)
        {
            speedUp += (som - SpeedUpThreshold) / SpeedUpDivisor;
        }

        var target = this.Target;
        target.ApplyDrag(speedUp * moveOffset / DragDivisor);
        return true;
    }

    public bool EndDrag()
    {
        if (CurrentTouchDevice == null)
        {
            return false;
        }

        // Releasing capture and clearing the device together lets StartDrag accept a new touch
        // afterwards.
        CurrentTouchDevice.Capture(null);
        this.CurrentTouchDevice = null;
        return true;
    }
    #endregion Methods
}
