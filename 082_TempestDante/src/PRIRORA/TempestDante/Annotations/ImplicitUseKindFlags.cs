/*
 * Bit flags naming kinds of implicit use; Default sets Access, Assign and fixed-signature
 * instantiation (value 7), leaving bit 8 clear.
 */
using System;
using JetBrains.Annotations;

namespace PRIRORA.TempestDante.Annotations
{
    [PublicAPI, Flags]
    public enum ImplicitUseKindFlags
    {
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        Access = 1 << 0,
        Assign = 1 << 1,
        InstantiatedWithFixedConstructorSignature = 1 << 2,
        InstantiatedNoFixedConstructorSignature = 1 << 3
    }
}
