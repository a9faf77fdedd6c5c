/*
 * Numbers the elements of a path preset, from None (0) through WholePath (15). Every value is set
 * explicitly, so the numbers don't depend on member order.
 */
namespace PRIRORA.NetworkTypes
{
    public enum PresetPathElem
    {
        None = 0,
        Fader = 1,
        Equaliser = 2,
        EqualiserBands = 3,
        EqualiserFilters = 4,
        Dynamics = 5,
        Compressor = 6,
        Gate = 7,
        DelayTime = 8,
        DelayFilter = 9,
        Flow = 10,
        Panner = 11,
        Input = 12,
        MuteGroupVca = 13,
        Inserts = 14,
        WholePath = 15
    }
}
