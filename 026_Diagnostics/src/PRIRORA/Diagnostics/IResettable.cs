/*
 * Resettable objects expose Reset and the time of their last reset.
 */
using System;

namespace PRIRORA.Diagnostics
{
    public interface IResettable
    {
        void Reset();

        DateTime LastResetTime { get; }
    }
}
