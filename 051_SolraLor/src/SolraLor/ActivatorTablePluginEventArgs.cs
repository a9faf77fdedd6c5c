/*
 * Builds the UpdateLabelAssociation console command and runs it against the shared labelling
 * manager. The constructor wraps Execute and three mandatory arguments into a Cmd exposed through
 * the Cmd property, and the interpreter that receives that command calls Execute with the user's
 * parsed values. Execute checks the labelling system, the new label id and the address in that
 * order. It stops with a console message at the first failure, and only after all three pass does
 * it hand a new address and label pairing to the manager's update call.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class ActivatorTablePluginEventArgs
    {
        private const string LabellingSystemArgument = "LabellingSystem";
        private const string AddressArgument = "Address";
        private const string NewLabelIdArgument = "NewLabelId";

        /// <summary>
        /// Taken from LabellingManager.Instance, so this command works on the same manager object
        /// as every other label command here that reads that property.
        /// </summary>
        private readonly LabellingManager labellingManager = LabellingManager.Instance;
        private CmdBase cmd;

        internal ActivatorTablePluginEventArgs()
        {
            // Built once per instance; the three argument names must match the constants that
            // Execute later reads back.
            Cmd = new Cmd
            (
                "UpdateLabelAssociation", "Update label association to specified labelling system.",
                Execute,
                new MandatoryArgument(LabellingSystemArgument, "The labelling system to change label in"),
                new MandatoryArgument(AddressArgument, "The associated SolraLor Address"),
                new MandatoryArgument(NewLabelIdArgument, "The new label id")
            );
        }

        public CmdBase Cmd
        {
            get => cmd;
            private set => cmd = value;
        }
        
        private void Execute(UserArgumentValues arguments)
        {
            try
            {
                // Each check below returns after printing, so at most one error message is written
                // per run.
                if (!arguments.GetEnumValueForArgument(
                    LabellingSystemArgument, out LabellingSystemId labellingSystemId))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                // Unknown can still come out of a successful enum parse, so it is rejected as its
                // own case.
                if (labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine($"{labellingSystemId.ToString()} is not a valid LabelsDatabaseSystem.");
                    return;
                }

                // Label ids are ushort, so only text that converts to a value from 0 to 65535 gets
                // past this point.
                if (!arguments.GetUshortValueForArgument(NewLabelIdArgument, out var newLabelId))
                {
                    Console.WriteLine("NewLabelId value was not able to convert to ushort.");
                    return;
                }

                if (!arguments.GetValueForArgument(AddressArgument, out var addressText))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }

                // The raw text is kept in addressText so the messages below can echo exactly what
                // the user typed.
                if (!Address.TryParse(addressText, out var address))
                {
                    Console.WriteLine("Unable to resolve '" + addressText + "' as address.");
                    return;
                }

                // The association is only built once every argument is valid; a false result from
                // the manager ends the run with a failure message.
                if (!labellingManager.TryUpdateLabelAssociation(labellingSystemId,
                    new LabelAssociation(address, newLabelId)))
                {
                    Console.WriteLine("Failed to Update Label Association with '" + addressText + "' as address.");
                    return;
                }

                Console.WriteLine("Called AddLabelAssociationCommand with " + labellingSystemId.ToString() + ", " + addressText + ", " + newLabelId.ToString());
            }
            catch (Exception e)
            {
                // Any exception from argument reading, parsing or the manager is caught here and
                // printed with its message, so none leaves Execute.
                Console.WriteLine(
                    "Encountered an error showing all labels received: " + e.Message);
            }
        }
    }
}
