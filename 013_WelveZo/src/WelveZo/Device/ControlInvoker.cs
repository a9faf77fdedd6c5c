using System;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace WelveZo.Device
{
    /// <summary>
    /// An adapter that isolates control component buffer from environment.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This type is thread-safe.
    /// </para>
    /// </remarks>
    internal abstract class ControlInvoker : IBuffersTxComponentStates
    {
        /// <summary>
        /// Gets a value indicating whether buffering is taking place.
        /// </summary>
        /// <value>
        /// True if buffering is taking place, otherwise false.
        /// </value>
        public abstract bool IsBuffering { get; }

        /// <summary>
        /// This adapter does not support buffering; any caller reaching it through the interface
        /// gets NotSupportedException.
        /// </summary>
        bool IBuffersTxComponentStates.StartBuffering(object key)
        {
            throw new NotSupportedException();
        }

        bool IBuffersTxComponentStates.StopBuffering(object key)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Also not supported here; only IsBuffering is left for derived types to provide.
        /// </summary>
        void IBuffersTxComponentStates.SetAutoValidateDevice(bool value)
        {
            throw new NotSupportedException();
        }
    }
}
