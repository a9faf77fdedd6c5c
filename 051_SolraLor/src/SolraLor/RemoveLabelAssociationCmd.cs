/*
 * Provides the "RemoveLabelAssociation" console command, which removes the association stored for
 * one address from a labelling system in LabellingManager.Instance. The constructor declares two
 * mandatory arguments. CmdCallback reads the system and rejects Unknown, then reads and parses the
 * address, and returns with a message at the first failure. It then asks the manager to deregister
 * the association and reports the outcome. Exceptions are caught and printed.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    sealed class RemoveLabelAssociationCmd
    {
        const string laselIngSystemArg = "LabellingSystem";
        const string addressArg = "Address";

        /// <summary>
        /// Reads the same LabellingManager.Instance property as AddLabelAssociationCmd, which is
        /// where the associations come from.
        /// </summary>
        readonly LabellingManager labelsManager = LabellingManager.Instance;

        public CmdBase Cmd { get; private set; }

        internal  RemoveLabelAssociationCmd()
        {
            Cmd = new Cmd(
                // Command string
                "RemoveLabelAssociation",
                // The description
                "Remove label association from specified labelling system.",
                // The Callback
                CmdCallback,
                // The labelling system identifier
                new MandatoryArgument(
                    laselIngSystemArg,
                    "The labelling system to remove label association from."),
                // The address associated to the label id
                new MandatoryArgument(
                    addressArg,
                    "The address of the label association to remove."));
        }
        /// <summary>
        /// The system is checked before the address, so a bad system is reported even when the
        /// address is also bad.
        /// </summary>
        void CmdCallback(UserArgumentValues argsUsed)
        {
            try
            {
                if (!argsUsed.GetEnumValueForArgument(laselIngSystemArg, out LabellingSystemId labellingSystemId))
                {
                    System.Console.WriteLine($"{laselIngSystemArg} value was not sufficient.");
                    return;
                }
                // Unknown reads as an enum value but is refused as a target.
                if (labellingSystemId == LabellingSystemId.Unknown)
                {
                    System.Console.WriteLine($"LabellingSystemId is Unknown.");
                    return;
                }

                if (!argsUsed.GetValueForArgument(addressArg, out string addressStr))
                {
                    System.Console.WriteLine($"{addressArg} value was not sufficient.");
                    return;
                }
                // The parsed Address is what the manager uses, and the raw text is kept only for
                // the parse error message.
                if (!Address.TryParse(addressStr, out Address address))
                {
                    System.Console.WriteLine($"Unable to resolve '{addressStr}' as address.");
                    return;
                }

                // Only the address is passed, so no label id is needed to remove an association; a
                // false result returns before the success line.
                if(!labelsManager.TryDeregisterLabelAssociation(labellingSystemId, address))
                {
                    System.Console.WriteLine($"Unable to remove address {address.ToString()} from labelling system: {labellingSystemId.ToString()}, likely doesn't exist.");
                    return;
                }
                System.Console.WriteLine($"Called RemoveLabelAssociationCommand to remove address {address.ToString()} from labelling system: {labellingSystemId.ToString()}");

            }
            catch (Exception e)
            {
                // Catches exceptions from the reads, parsing and the manager.
                System.Console.WriteLine($"Encountered an error showing all labels received: {e.Message}");
            }
        }
    }
}
