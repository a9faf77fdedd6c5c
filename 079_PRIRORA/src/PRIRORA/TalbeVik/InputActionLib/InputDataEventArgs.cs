namespace PRIRORA.TalbeVik.InputActionLib {
    using System;

    using NetworkTypes.InputActionLib;

    /// <summary>
    /// Base class for Input Action arguments.
    /// </summary>
    public abstract class InputDataEventArgs : EventArgs, ISpecifiesInputActionData {
        /// <inheritdoc />
        public abstract IInputActionData Data { get; }
    }
}
