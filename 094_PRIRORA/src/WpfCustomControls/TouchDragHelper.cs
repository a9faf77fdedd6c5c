/*
 * Applies the same drag lifecycle as the mouse helper to a single touch device. StartDrag captures
 * one device, and other devices are rejected until EndDrag. ShouldUpdate filters events to that
 * device's id and the 20 ms throttle. UpdateDrag scales the movement with an acceleration factor
 * before passing it to ApplyDrag.
 */
using System;
using System.Windows;
using System.Windows.Input;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls;

internal sealed class TouchDragHelper<T> : DragHelper<T> where T : UIElement, IDraggable
{
    private const double AccelerationThreshold = 40d;
    private const double AccelerationDivisor = 10d;
    private const double TouchDivisor = 6d;

    private TouchPoint lastTouchPoint;
    private TouchDevice currentTouchDevice;

    public TouchDragHelper(T target) : base(target)
    {
    }

    public bool ShouldUpdate(TouchEventArgs e) => CurrentTouchDevice != null && CurrentTouchDevice.Id == e.TouchDevice.Id && TicksSinceLastUpdate >= MinUpdateIntervalInTicks;
    private TouchPoint LastTouchPoint
    {
        get => lastTouchPoint;
        set => lastTouchPoint = value;
    }

    private TouchDevice CurrentTouchDevice
    {
        get => currentTouchDevice;
        set => currentTouchDevice = value;
    }

    public bool StartDrag(TouchDevice device)
    {
        // Only one device drives a drag at a time, so a second finger is rejected while the first
        // is held.
        if (CurrentTouchDevice != null)
        {
            return false;
        }

        LastTouchPoint = device.GetTouchPoint(Target);

        if (!device.Capture(Target))
        {
            return false;
        }

        // The device is stored only after capture succeeds, so a failed capture leaves the helper
        // idle.
        CurrentTouchDevice = device;
        Target.Focus();

        return true;
    }

    public bool UpdateDrag()
    {
        if (CurrentTouchDevice == null)
        {
            return false;
        }

        var point = CurrentTouchDevice.GetTouchPoint(Target);
        Vector delta = point.Position - LastTouchPoint.Position;
        LastTouchPoint = point;

        MarkUpdated();

        // As with the mouse, moving right or up is positive.
        double offset = delta.X - delta.Y;
        double magnitude = Math.Abs(offset);
        double acceleration = 1d;
        // Above 40 units the multiplier grows by 0.1 per unit; offset 60 gives 1 + 20 / 10 = 3.
        if (magnitude > AccelerationThreshold)
        {
            acceleration += (magnitude - AccelerationThreshold) / AccelerationDivisor;
        }

        // Offset 60 then yields 3 * 60 / 6 = 30, while offset 30 yields 30 / 6 = 5.
        Target.ApplyDrag(acceleration * offset / TouchDivisor);

        return true;
    }

    public bool EndDrag()
    {
        if (CurrentTouchDevice == null)
        {
            return false;
        }

        CurrentTouchDevice.Capture(null);
        // Clearing the device lets the next StartDrag accept any device.
        CurrentTouchDevice = null;

        return true;
    }
}
