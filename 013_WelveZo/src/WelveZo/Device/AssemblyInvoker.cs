namespace WelveZo.Device
{
    using System;

    using PRIRORA.WelveZo.Implementation.Operations;

    /// <summary>
    /// A context class to be used as user state when sending arguments to a device.
    /// The user can get this object cast to the appropriate type and check how many ParameterIdStates failed, which ones they were, so it can make corrections and try again.
    /// </summary>
    internal sealed class AssemblyInvoker : EventArgs
    {
        private readonly Arguments arguments;
        public AssemblyInvoker(Arguments arguments)
        {
            this.arguments = arguments;
        }

        /// <summary>
        /// The user state.
        /// </summary>
        public Arguments ProcessTextFile => arguments;
    }
}
