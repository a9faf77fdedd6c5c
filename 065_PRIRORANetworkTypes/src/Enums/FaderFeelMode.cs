/*
 * Lists three fader feel settings; Light is 0 and therefore the default.
 */
namespace PRIRORA.NetworkTypes.Enums
{
    public enum FaderFeelMode
    {
        Light,
        Medium,
        Heavy
    }
}
