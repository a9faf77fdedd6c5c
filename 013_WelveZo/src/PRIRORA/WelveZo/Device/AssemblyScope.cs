/*
 * Abstract base for buffering that leaves IsBuffering to subclasses; every explicit
 * IBuffersTxComponentStates member (start, stop and auto-validate) throws NotSupportedException,
 * so any call through the interface fails.
 */
using System;

namespace PRIRORA.WelveZo.Device
{
    internal abstract class AssemblyScope : IBuffersTxComponentStates
    {
        public abstract bool IsBuffering { get; }

        bool IBuffersTxComponentStates.StartBuffering(object owner)
        {
            throw new NotSupportedException();
        }

        bool IBuffersTxComponentStates.StopBuffering(object owner)
        {
            throw new NotSupportedException();
        }

        void IBuffersTxComponentStates.SetAutoValidateDevice(bool enabled)
        {
            throw new NotSupportedException();
        }
    }
}
