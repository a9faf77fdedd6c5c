namespace WelveZo.Device {
    using System;
    using PRIRORA.WelveZo.Device;

    /// <summary>
    ///     The MockDeviceSystem-Only version of a Device.
    /// </summary>
    internal abstract class AssistantTree : IBuffersTxComponentStates {
        /// <summary>
        ///     Whether we are in the middle of buffering, or not.
        /// </summary>
        public abstract bool IsBuffering { get; }

        // Cannot be built externally
        protected AssistantTree() { }

        #region Sync Methods

        /// <summary>
        /// Buffering is not supported on this type, so any call through the interface throws.
        /// </summary>
        bool IBuffersTxComponentStates.StartBuffering(object owner) {
            throw new NotSupportedException();
        }

        bool IBuffersTxComponentStates.StopBuffering(object owner) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Auto-validation cannot be toggled on this type; the call always throws.
        /// </summary>
        void IBuffersTxComponentStates.SetAutoValidateDevice(bool enabled) {
            throw new NotSupportedException();
        }

        #endregion
    }
}
