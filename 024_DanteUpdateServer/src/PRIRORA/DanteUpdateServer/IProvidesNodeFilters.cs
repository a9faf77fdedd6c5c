/*
 * Lets an implementer supply an array of NodeFilter values.
 */
using PRIRORA.TempestDante;

namespace PRIRORA.DanteUpdateServer
{
    public interface IProvidesNodeFilters
    {
        NodeFilter[] Filters { get; }
    }
}
