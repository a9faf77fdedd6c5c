/*
 * Event arguments that carry one Arguments instance, set at construction and returned unchanged
 * through the read-only SplitClient property.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.WelveZo.Implementation.Operations;

namespace WelveZo.Device
{
    internal sealed class IconQueue : EventArgs
    {
        private readonly Arguments arguments;

        public IconQueue(Arguments arguments)
        {
            this.arguments = arguments;
        }

        public Arguments SplitClient
        {
            get
            {
                return this.arguments;
            }
        }
    }
}
