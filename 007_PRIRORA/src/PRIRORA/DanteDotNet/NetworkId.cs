/*
 * Names the primary and secondary networks as indexes zero and one.
 */
namespace PRIRORA.DanteDotNet
{
    public enum NetworkId
    {
        Primary = 0,
        Secondary = 1,
    }
}
