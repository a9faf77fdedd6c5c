/*
 * Lists the versioned components; Firmware, value 0, is the only member.
 */
namespace PRIRORA.DanteUpdateClient
{
    enum VersionedComponent
    {
        Firmware = 0
    }
}
