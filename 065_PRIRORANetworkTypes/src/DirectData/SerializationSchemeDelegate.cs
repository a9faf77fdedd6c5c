/*
 * Picks a MementoSerializationScheme from a data major version number.
 */
namespace PRIRORA.NetworkTypes.DirectData
{
    public delegate MementoSerializationScheme SerializationSchemeDelegate(int majorVer);
}
