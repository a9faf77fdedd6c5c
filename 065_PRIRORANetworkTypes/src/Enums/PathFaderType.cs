namespace PRIRORA.NetworkTypes.Enums
{
    /// <summary>
    /// No member is named anywhere in the code; only the type is, as a prepare or value argument.
    /// </summary>
    public enum PathFaderType
    {
    }
}
