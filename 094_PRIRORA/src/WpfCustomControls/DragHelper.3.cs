/*
 * Holds the element being dragged and a Stopwatch timestamp of the last applied drag step, so
 * subclasses can throttle updates to one per 20 ms through IsUpdateDue. Subclasses call
 * MarkUpdated after each step they apply, and disposing drops the target reference.
 */
namespace WpfCustomControls;

using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using PRIRORA.WpfCustomControls.Modification;

internal abstract class DragHelper<T> : IDisposable
    where T : UIElement, IDraggable
{
    #region Fields

    private T? target;
    private long timeOfLastUpdateInTicks;
    #endregion Fields

    #region Constructors

    protected DragHelper(T target)
    {
        this.Target = target;
        // Stamping the clock here means the first update is due only 20 ms after the helper is
        // created.
        this.MarkUpdated();
    }

    #endregion Constructors

    #region Properties

    public static long CurrentTimeInTicks => Stopwatch.GetTimestamp();

    /// <summary>
    /// With a Stopwatch frequency of 10,000,000 ticks per second, this gives 200,000 ticks.
    /// </summary>
    public static double UpdateIntervalInTicks => Stopwatch.Frequency * 0.02; // 20 ms

    public T? Target
    {
        get => target;
        private set => target = value;
    }

    public long TimeOfLastUpdateInTicks
    {
        get => timeOfLastUpdateInTicks;
        private set => timeOfLastUpdateInTicks = value;
    }

    public long TicksSinceLastUpdate => CurrentTimeInTicks - TimeOfLastUpdateInTicks;

    public bool IsUpdateDue => TicksSinceLastUpdate >= UpdateIntervalInTicks;

    #endregion Properties

    #region Methods
    protected void MarkUpdated()
    {
        this.TimeOfLastUpdateInTicks = CurrentTimeInTicks;
    }

    ~DragHelper()
    {
        this.Dispose(false);
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The finalizer passes false, so the target is cleared only on an explicit Dispose.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            this.Target = null;
        }
    }

    #endregion Methods
}
