/*
 * Event arguments that carry one Arguments instance, set once at construction and read back
 * through Data.
 */
namespace WelveZo.Device
{
    using System;
    using PRIRORA.WelveZo.Implementation.Operations;

    sealed class ArgumentsEventArgs : EventArgs
    {
        private readonly Arguments data;

        public ArgumentsEventArgs(Arguments data)
        {
            this.data = data;
        }

        public Arguments Data
        {
            get { return data; }
        }
    }
}
