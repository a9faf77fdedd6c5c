using System;
using System.Diagnostics.CodeAnalysis;

using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;
using PRIRORA.UtilsLib;

namespace GPIO32.Update
{
  /// <summary>
  /// Implements a memory loading session for the GPIO32.
  /// </summary>
  /// <seealso cref="DanteProgrammingSession" />
  [SuppressMessage ("Style", "CC0044:No unused privates", Justification = "Provided via reflection loading.")]
  internal sealed class Gpio32ProgrammingSession : DanteProgrammingSession
  {
    /// <summary>
    /// Ten times the default timeout as this device can be slow and it's safer to just wait
    /// </summary>
    private const int TimeoutMultiplier = 10;

    /// <summary>Initializes a new instance of the <see cref="Gpio32ProgrammingSession"/> class.</summary>
    /// <param name="memoryBlockSpecification">The memory block specification.</param>
    public Gpio32ProgrammingSession (MemoryBlockProgrammingSpecification memoryBlockSpecification) : base (memoryBlockSpecification)
    {
      // The base constructor has already run with this argument before this assertion checks it.
      PriroraAssert.Assert (memoryBlockSpecification != null);
    }


    /// <summary>Gets the start download command timeout.</summary>
    /// <value>The start download command timeout.</value>
    public override TimeSpan StartDownloadCommandTimeout => ExtendTimeout (base.StartDownloadCommandTimeout);


    /// <summary>Gets the confirm page timeout.</summary>
    /// <value>The confirm page timeout.</value>
    public override TimeSpan ConfirmPageTimeout => ExtendTimeout (base.ConfirmPageTimeout);


    /// <summary>Gets the end programming response timeout.</summary>
    /// <value>The end programming response timeout.</value>
    public override TimeSpan EndProgrammingResponseTimeout => ExtendTimeout (base.EndProgrammingResponseTimeout);
    

    /// <summary>
    /// Extends the timeout by the timeout multiplier.
    /// </summary>
    /// <param name="timeout">The default timeout.</param>
    /// <returns>System.TimeSpan.</returns>
    private static TimeSpan ExtendTimeout (TimeSpan timeout) => new TimeSpan (timeout.Ticks * Gpio32ProgrammingSession.TimeoutMultiplier);
  }
}
