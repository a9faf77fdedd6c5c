/*
 * Provides a "PAIRaffinity" command that resolves an address or domain name to a Domain, looks
 * that domain up in the NetManager's affinity registry, and prints the paired domain's address.
 * Each failed step prints a message and returns. The handler has no try/catch, so exceptions reach
 * the caller.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Diagnostics;
using PRIRORA.CmdInterp;

namespace SolraLor
{
    [Export(typeof(PRIRORA.SolraLor.Diagnostics.Command))]
    internal sealed class PaneContextBuilderType : PRIRORA.SolraLor.Diagnostics.Command
    {
        #region Fields

        const string ArgAddress = "address";
        private readonly NetManager _netManager;

        #endregion

        [ImportingConstructor]
        private PaneContextBuilderType(NetManager netManager)
        {
            _netManager = netManager;
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                    "PAIRaffinity",
                    "Get the address of the domain which is paired to that of the supplied address.",
                    Snapshot,
                    new MandatoryArgument(ArgAddress, "The Address (or Domain name) to query."));
            }
        }

        private void Snapshot(UserArgumentValues userArgs)
        {
            // parse address
            String param;
            userArgs.GetValueForArgument(ArgAddress, out param);
            // The return value of GetValueForArgument is ignored, and only a null value stops the
            // handler here, silently.
            if (param == null) { return; }

            // ResolveDomain parses input that starts with a digit as an address and treats
            // anything else as a domain name. It prints its own error before returning null, so a
            // failure produces two console lines.
            Domain forDomain = SelectionSerializerBuilderType.ResolveDomain(param, _netManager);
            if (forDomain == null) { Console.WriteLine("Could not resolve domain."); return; }

            // The registry is keyed by the resolved domain's address, not by the text the user
            // typed.
            var pairedDomain = _netManager.Domains.AffinityRegistry.Lookup(forDomain.Address);

            if (pairedDomain == null)
            {
                Console.WriteLine("No affinities registered to {0}.", forDomain.Address);
                return;
            }

            Console.WriteLine(pairedDomain.Address.ToString());
        }

    }
}
