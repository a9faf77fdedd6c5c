/*
 * Leaves only IsBuffering to subclasses. StartBuffering, StopBuffering and SetAutoValidateDevice,
 * when called through IBuffersTxComponentStates, throw NotSupportedException unless a subclass
 * re-implements the interface.
 */
using System;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.UtilsLib;
using EventHandler = System.EventHandler;

namespace WelveZo.Device
{
    /// <summary>
    /// A decorator for <see cref="IBuffersTxComponentStates"/>.
    /// </summary>
    internal abstract class ContextConverter  : IBuffersTxComponentStates

    {


        /// <summary>
        /// Abstract, so each subclass must report whether it is buffering.
        /// </summary>
        public abstract Boolean IsBuffering
        {
            get;
        }

        /// <summary>
        /// The sliceId argument is never read.
        /// </summary>
        bool IBuffersTxComponentStates.StartBuffering(object sliceId)
        {
            throw new NotSupportedException();
        }

        bool IBuffersTxComponentStates.StopBuffering(object sliceId)
        {
            throw new NotSupportedException();
        }

        void IBuffersTxComponentStates.SetAutoValidateDevice(bool value)
        {
            throw new NotSupportedException();
        }
    }
}
