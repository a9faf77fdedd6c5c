/*
 * Declares a one-method contract that checks a Domains.Domain and reports the result as a bool.
 */
namespace PRIRORA.SolraLor.Validation
{
    public interface ISnapshotDomainValidator
    {
        bool TryValidateDomain(Domains.Domain domain);
    }
}
