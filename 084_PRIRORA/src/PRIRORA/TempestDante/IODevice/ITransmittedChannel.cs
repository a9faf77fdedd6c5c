/*
 * Channel contract with a single call to refresh its name.
 */
namespace PRIRORA.TempestDante.IODevice
{
    public interface ITransmittedChannel
    {
        void RefreshName();
    }
}
