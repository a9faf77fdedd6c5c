/*
 * A byte of flags with one bit per KVM display connection, combined with bitwise OR.
 */
using System;

namespace PRIRORA.NetworkTypes.Enums
{
    [Serializable, Flags]
    public enum KvmDisplayConnections : byte
    {
        /// <summary>
        /// Marked obsolete as an error, so any use fails to compile, yet the declaration still
        /// takes bit value 1.
        /// </summary>
        [Obsolete("KVM hardware does not report the connection status of the secondary screen correctly.", true)]
        Internal3 = 1 << 0,
        UserPc1 = 1 << 1,
        UserPc2 = 1 << 2,
        Aux = 1 << 3
    }
}
