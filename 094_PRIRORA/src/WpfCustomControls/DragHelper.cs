/*
 * Base for drag helpers that holds the element being dragged and throttles updates. Subclasses
 * call MarkUpdated after each applied move, and IsUpdateDue reports whether at least 20 ms of
 * Stopwatch time has passed since then.
 */
using System;
using System.Diagnostics;
using System.Windows;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls;

internal abstract class DragHelper<T> : IDisposable where T : UIElement, IDraggable
{
    private T target;
    private long timeOfLastUpdateInTicks;

    protected DragHelper(T target)
    {
        Target = target;
        // Starting the clock here means the first update is also held back until 20 ms after
        // construction.
        MarkUpdated();
    }

    public static long CurrentTimestamp => Stopwatch.GetTimestamp();

    /// <summary>
    /// Frequency is ticks per second, so this is 20 ms; at 10,000,000 ticks per second it is
    /// 200,000 ticks.
    /// </summary>
    public static double MinUpdateIntervalInTicks => Stopwatch.Frequency * 0.02;

    public T Target
    {
        get => target;
        private set => target = value;
    }

    public long TimeOfLastUpdateInTicks
    {
        get => timeOfLastUpdateInTicks;
        private set => timeOfLastUpdateInTicks = value;
    }

    public long TicksSinceLastUpdate => CurrentTimestamp - TimeOfLastUpdateInTicks;

    public bool IsUpdateDue => TicksSinceLastUpdate >= MinUpdateIntervalInTicks;

    protected void MarkUpdated() => TimeOfLastUpdateInTicks = CurrentTimestamp;

    public void Dispose() => Dispose(true);

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            Target = default;
        }
    }
}
