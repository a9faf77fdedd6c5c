/*
 * Three kinds of modification: save, load and clear.
 */
namespace PRIRORA.NetworkTypes.DirectData
{
    public enum Modification
    {
        Save,
        Load,
        Clear
    }
}
