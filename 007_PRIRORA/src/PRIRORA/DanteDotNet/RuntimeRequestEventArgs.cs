/*
 * Event data carrying a timeout in milliseconds, fixed at construction. Being unsigned, it cannot
 * be negative.
 */
using System;

namespace PRIRORA.DanteDotNet
{
    public class RuntimeRequestEventArgs : EventArgs
    {
        private readonly uint timeoutMs;

        public RuntimeRequestEventArgs(uint timeoutMs)
        {
            this.timeoutMs = timeoutMs;
        }

        public uint TimeoutMs
        {
            get
            {
                return this.timeoutMs;
            }
        }
    }
}
