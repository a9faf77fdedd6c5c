/*
 * Event data that wraps an Arguments instance, set once in the constructor and exposed unchanged
 * through a read-only property.
 */
namespace WelveZo.Device {
    using System;
    using PRIRORA.WelveZo.Implementation;
    using PRIRORA.WelveZo.Implementation.Operations;

    internal sealed class ParameterReceivedEventArgs : EventArgs {
        private readonly Arguments arguments;

        public ParameterReceivedEventArgs(Arguments arguments) {
            this.arguments = arguments;
        }

        public Arguments Arguments => arguments;
    }
}
