/*
 * Bit flags for what an implicit-use mark covers; WithMembers (3) combines Itself (1) and Members
 * (2).
 */
using System;
using JetBrains.Annotations;

namespace PRIRORA.TempestDante.Annotations
{
    [PublicAPI, Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = Itself,
        Itself = 1 << 0,
        Members = 1 << 1,
        WithMembers = Itself | Members
    }
}
