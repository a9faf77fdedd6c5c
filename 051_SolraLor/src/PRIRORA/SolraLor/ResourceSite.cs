/*
 * Builds the AddLabelAssociation console command, which registers an address-to-label-id link
 * through LabellingManager.TryRegisterLabelAssociation. The handler reads system, address and
 * label id, in that order, and stops with a console message at the first one that fails. The
 * address goes through two steps: the raw string is fetched, then parsed by Address.TryParse, and
 * an unparsable string gets its own message that echoes the input. A rejection by the manager is
 * reported separately from argument errors, and any exception is caught and printed.
 */
namespace PRIRORA.SolraLor
{
    using System;
    using CmdInterp;
    using Labelling;

    /// <summary>
    /// Console command that links an SolraLor address to a label id in a given labelling system.
    /// </summary>
    internal sealed class ResourceSite
    {
        private readonly LabellingManager _labellingManager = LabellingManager.Instance;
        private CmdBase _cmd;
        private const string ArgLabellingSystem = "LabellingSystem";
        private const string ArgLabelId = "LabelId";
        private const string ArgAddress = "Address";

        internal ResourceSite()
        {
            // The handler fetches each argument by name through these constants, not by the order
            // in which they are declared here.
            Cmd = new Cmd(
                "AddLabelAssociation",
                "Add label association to specified labelling system.",
                PerformAddLabelAssociationCommand,
                new MandatoryArgument(ArgLabellingSystem, "The labelling system to add label to"),
                new MandatoryArgument(ArgAddress, "The associated SolraLor Address"),
                new MandatoryArgument(ArgLabelId, "The label id"));
        }

        public CmdBase Cmd
        {
            get { return _cmd; }
            private set
            {
                _cmd = value;
            }
        }
        private void PerformAddLabelAssociationCommand(UserArgumentValues prompts)
        {
            try
            {
                LabellingSystemId system;
                if (!prompts.GetEnumValueForArgument(ArgLabellingSystem, out system))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }
                if (system == LabellingSystemId.None)
                {
                    Console.WriteLine(system + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                String rawAddress;
                if (!prompts.GetValueForArgument(ArgAddress, out rawAddress))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }

                Address address;

                // The raw text is kept for later messages, so the user sees exactly what was typed
                // even after a successful parse.
                if (!Address.TryParse(rawAddress, out address))
                {
                    Console.WriteLine("Unable to resolve '" + rawAddress + "' as address.");
                    return;
                }

                ushort labelId;
                // Any ushort from 0 to 65535 is accepted here; only the manager can still refuse
                // the id.
                if (!prompts.GetUshortValueForArgument(ArgLabelId, out labelId))
                {
                    Console.WriteLine("LabelId value was not able to convert to ushort.");
                    return;
                }

                // A false return, as opposed to an exception, means the association was not
                // registered, and the success echo below is skipped.
                if (!_labellingManager.TryRegisterLabelAssociation(system, new LabelAssociation(address, labelId)))
                {
                    Console.WriteLine("Failed to Register Label Association with '" + rawAddress + "' as address.");
                    return;
                }

                Console.WriteLine("Called AddLabelAssociationCommand with " + system + ", " + labelId + ", " + rawAddress);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + ex.Message);
            }
        }
    }
}
