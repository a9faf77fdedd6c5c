/*
 * Defines a console command that takes an address or domain name, resolves it to a domain through
 * EmulatorDesignerGroupAttribute.CloseActivator, and prints the address of whatever domain the
 * affinity registry pairs with it.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;

namespace SolraLor
{
    internal sealed class AddinManagerGroupAttribute
    {
        private const string addressOption = "address";

        private readonly NetManager _netMan;

        internal AddinManagerGroupAttribute(NetManager netMan) { _netMan = netMan; }

        public CmdBase AttachConnection { get { 
            return new Cmd(
                name: "PAIRaffinity",
                info: "Get the address of the domain which is paired to that of the supplied address.",
                cmdArgsDelegate: PrintPairedDomain,
                arguments:
                    new MandatoryArgument(addressOption, "The Address (or Domain name) to query.")
                    ); } }
        private void PrintPairedDomain(UserArgumentValues userArgs)
        {
            string addressArg; userArgs.GetValueForArgument(addressOption, out addressArg);
            // A missing argument ends the command without output.
            if (addressArg == null) return;

            var domain = EmulatorDesignerGroupAttribute.CloseActivator(addressArg, _netMan);
            // CloseActivator has already printed a specific reason before returning null; this
            // line adds a general one.
            if (domain == null) { System.Console.WriteLine("Could not resolve domain."); return; }
            // The lookup is keyed by the resolved domain's own address rather than by the user's
            // text, so a name and its numeric address reach the same entry.
            var paired = _netMan.Domains.AffinityRegistry.Lookup(domain.Address);
            if (paired == null)
            {
                System.Console.WriteLine(string.Format("No affinities registered to {0}.", domain.Address));
                return;
            }
            System.Console.WriteLine(paired.Address.ToString());
        }
    }
}
