using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    /// <summary>
    /// Entries are added as whole domains but removed by address, so an implementation must be able
    /// to match a stored domain to an address.
    /// </summary>
    internal interface ServerSerializerRegistryTree : IHasSubDomains, IGetsDomains
    {
        bool Add(Domain domain);

        bool Remove(PRIRORA.SolraLor.Address address);
    }
}

namespace PRIRORA.SolraLor.Diagnostics
{
    /// <summary>
    /// Specifies that an object provides a
    /// <see cref="PRIRORA.CmdInterp.SymbolScope"/> with which its command call level can be set.
    /// </summary>
    public interface IProvidesCmdLevel
    {
        /// <summary>
        /// Gets the <see cref="PRIRORA.CmdInterp.SymbolScope"/> with which to build the object's command call level.
        /// </summary>
        PRIRORA.CmdInterp.SymbolScope CmdLevel { get; }
    }
}
