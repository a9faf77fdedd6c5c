/*
 * Exposes a single read-only Processor property for implementers to provide.
 */
namespace PRIRORA.DanteDotNet.Routing
{
    public interface IProvidesProcessor
    {
        Processor Processor { get; }
    }
}
