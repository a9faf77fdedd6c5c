namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Selects the memento serialization scheme for a major version
    /// </summary>
    public delegate MementoSerializationScheme SerializationSchemeDelegate(int majorVer);
}
