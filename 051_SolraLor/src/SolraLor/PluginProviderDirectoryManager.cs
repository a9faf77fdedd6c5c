/*
 * Defines the RemoveLabelAssociation command, which reads a labelling system and an address and
 * asks the shared LabellingManager to deregister the association for that address in that system.
 * The handler validates in order: the system must parse and not be Unknown, then the address must
 * parse. Each failure prints a message and returns before the manager is called. A false result
 * from the manager is reported as a probably missing entry, and exceptions are caught and printed.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;
using System;

using Labelling = PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class PluginProviderDirectoryManager
    {
        /// <summary>
        /// Argument names shared by the declarations in the constructor and the lookups in the
        /// handler, so a rename must touch both uses.
        /// </summary>
        private const string labellingSystemArg = "LabellingSystem";
        private const string addressArg = "Address";

        private readonly Labelling.LabellingManager _labellingManager = Labelling.LabellingManager.Instance;
        internal PluginProviderDirectoryManager()
        {
            Cmd = new Cmd(
                name: "RemoveLabelAssociation",
                description: "Remove label association from specified labelling system.",
                action: HandleRemoveLabelAssociation,
                args: new Argument[]
                {
                    new MandatoryArgument(
                        argName: labellingSystemArg,
                        description: "The labelling system to remove label association from."),
                    new MandatoryArgument(
                        argName: addressArg,
                        description: "The address of the label association to remove.")
                });
        } // PluginProviderDirectoryManager

        public CmdBase Cmd { get; private set; }

        private void HandleRemoveLabelAssociation(UserArgumentValues args)
        {
            try
            {
                // LabellingSystem
                if (!args.GetEnumValueForArgument(labellingSystemArg, out LabellingSystemId labellingSystemId))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }
                // Unknown passes enum parsing, so it needs this separate check before the manager
                // is called.
                if(labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine("LabellingSystemId is Unknown.");
                    return;
                }

                // Remove Label Association
                if (!args.GetValueForArgument(addressArg, out string addressString))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }
                if (!Address.TryParse(addressString, out Address address))
                {
                    Console.WriteLine($"Unable to resolve '{addressString}' as address.");
                    return;
                }

                // The association is chosen by system and address only; no label id is read for
                // removal.
                if (!_labellingManager.TryDeregisterLabelAssociation(labellingSystemId, address))
                {
                    Console.WriteLine($"Unable to remove address {address.ToString()} from labelling system: {labellingSystemId.ToString()}, likely doesn't exist.");
                    return;
                }

                // Reached only after the manager reports a successful deregistration.
                Console.WriteLine("Called RemoveLabelAssociationCommand to remove address " + address.ToString() 
                                    + " from labelling system: " + labellingSystemId.ToString());
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
            }
        } // HandleRemoveLabelAssociation
    } // PluginProviderDirectoryManager
} // SolraLor
