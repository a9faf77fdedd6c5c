/*
 * Kinds of client data, with display labels in Description.
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    public enum ClientDataType
    {
        [Description( "I/O Database" )] IoDatabase = 0,
        [Description( "Tempest Engine" )] TempestEngine = 1,
        [Description( "Surface Config" )] Surface = 2,
    }
}
