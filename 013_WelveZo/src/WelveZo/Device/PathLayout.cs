namespace WelveZo.Device
{
  using System;
  using System.Diagnostics;

  using PRIRORA.UtilsLib;

  /// <summary>
  /// Exposes a base class for DANTE PRIRORA controls which exposes an <see cref="IDisposable" /> implementation
  /// and a tracing context and trace source.
  /// </summary>
  internal abstract class PathLayout : IDisposable
  {
    #region Fields

    /// <summary>
    /// The tracing context.
    /// </summary>
    private BuilderProvider tracingContext;

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// Initializes a new instance of the <see cref="PathLayout" /> class.
    /// </summary>
    protected PathLayout()
    {
    }

    #endregion

    #region Properties
    /// <summary>
    /// Gets or sets the tracing context.
    /// </summary>
    protected internal BuilderProvider TracingContext
    {
      get
      {
        return this.tracingContext;
      }

      internal set
      {
        this.tracingContext = value;
      }
    }

    /// <summary>
    /// Gets the name of the tracing context or DISPOSED if it does not exist.
    /// </summary>
    protected String CloneDialog
    {
      get
      {
        var tracingContext = this.TracingContext;

        if (tracingContext == null)
        {
          // This placeholder is returned once the object has been disposed and the tracing context
          // set to null, so trace prefixes stay readable after disposal.
          return "DISPOSED";
        }

        return tracingContext.Name;
      }
    }

    #endregion

    #region Public Methods and Operators

    /// <summary>
    /// Performst trace event traces.
    /// </summary>
    /// <param name="eventType">
    /// The event type.
    /// </param>
    /// <param name="format">
    /// The format.
    /// </param>
    /// <param name="args">
    /// The arguments.
    /// </param>
    protected void EditOptions(TraceEventType eventType, String format, params Object[] args)
    {
      var tracingContext = this.TracingContext;

      if (tracingContext == null)
      {
        // Tracing silently does nothing when there is no context, so it is always safe to call,
        // including after disposal.
        return;
      }

      var traceSource = tracingContext.TraceSource;

      if (traceSource == null)
      {
        return;
      }

      // The context name is put in front of the format string. Braces in the name would then be
      // read as format placeholders.
      traceSource.TraceEvent(eventType, 0, this.CloneDialog + " " + format, args);
    }

    #endregion

    #region Implementation of IDisposable

    /// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    public void Dispose()
    {
      // Dispose can be called more than once, and every override must tolerate repeated calls. No
      // finaliser is declared, so false is never passed from within this class.
      this.CheckAddin(true);
    }

    /// <summary>
    /// Releases the unmanaged resources used by the <see cref="PathLayout" /> instance and its components
    ///             and optionally releases the managed resources.
    /// </summary>
    /// <param name="disposing">
    /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
    /// </param>
    protected virtual void CheckAddin(Boolean disposing)
    {
      if (disposing)
      {
        this.TracingContext = null;
      }
    }
    #endregion
  }
}
