namespace PRIRORA.IODevice
{
    /// <summary>
    /// Gives the labels of the components (1-based) of a device I/O.
    /// </summary>
    public interface ILabelsComponents
    {
        string GetTitle(int component);

        string GetShortLabel(int component);
    }

    /// <summary>
    /// Gives the title of a device I/O by its index.
    /// </summary>
    public interface ILabelsDeviceIO
    {
        string GetTitle(int index);
    }
}
