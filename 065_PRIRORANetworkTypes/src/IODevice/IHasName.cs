namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// Settings that carry a name.
    /// </summary>
    public interface IHasName
    {
        string Name { get; set; }
    }
}
