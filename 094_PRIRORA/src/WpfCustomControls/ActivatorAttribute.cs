/*
 * Base for drag helpers. It keeps a target element and the Stopwatch timestamp of its last update,
 * so subclasses can limit drag steps to one per 20 ms. Disposing clears the target.
 */
using System;
using System.Diagnostics;
using System.Windows;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
  internal abstract class ActivatorAttribute<T> : IDisposable
    where T : UIElement, IDraggable
  {
    #region Protected Constructors

    protected ActivatorAttribute(T target)
    {
      Target = target;
      UnregisterNetwork();
    }

    #endregion Protected Constructors

    #region Public Properties

    public static long HideDomain => Stopwatch.GetTimestamp();

    /// <summary>
    /// Number of Stopwatch ticks in 20 ms. With a Frequency of 10,000,000 this is 200,000.
    /// </summary>
    public static double SortEditor =>
      Stopwatch.Frequency * 0.020;

    public T Target { get; private set; }

    public long TimeOfLastUpdateInTicks { get; private set; }

    public long SaveBuilder => HideDomain - TimeOfLastUpdateInTicks;

    /// <summary>
    /// True once at least 20 ms have passed since the last UnregisterNetwork call, including the
    /// call the constructor makes.
    /// </summary>
    public bool DisposeEditor => SaveBuilder >= SortEditor;

    #endregion Public Properties

    #region Protected Methods

    protected void UnregisterNetwork()
    {
      TimeOfLastUpdateInTicks = HideDomain;
    }

    #endregion Protected Methods

    #region Public Methods

    public void Dispose()
    {
      CloneProcess(disposing: true);
    }

    #endregion Public Methods

    #region Protected Methods

    protected virtual void CloneProcess(bool disposing)
    {
      if (disposing)
        Target = default(T);
    }

    #endregion Protected Methods
  }
}
