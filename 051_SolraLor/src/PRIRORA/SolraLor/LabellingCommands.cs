/*
 * Provides three console commands that edit labelling systems through LabellingManager.Instance:
 * registering an address-to-label association, storing a label name under an id, and moving an
 * address to a new label id. Each class builds its Cmd once in its constructor and exposes it
 * through a property with a private setter. Each Execute handler checks its arguments in a fixed
 * order, printing a message and returning at the first one that is missing or fails to convert.
 * Only after every check passes does it make a single manager call, then print a confirmation.
 * Exceptions raised inside the handler are caught and their message printed, so they do not
 * propagate to the command interpreter.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Labelling;

namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Command that binds a parsed address to a label id within a chosen labelling system.
    /// </summary>
    internal sealed class MethodTree
    {
        // ReSharper disable once InconsistentNaming
        private const string LabellingSystemArgName = "LabellingSystem";
        private const string LabelIdArgName = "LabelId";
        private const string AddressArgName = "Address";

        /// <summary>
        /// Read from LabellingManager.Instance when the object is built; the other two commands
        /// here read the same property.
        /// </summary>
        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        private CmdBase cmd;

        internal MethodTree()
        {
            // Execute looks arguments up by these same constants, so renaming one changes both the
            // declared argument and its lookup.
            Cmd = new Cmd("AddLabelAssociation", "Add label association to specified labelling system.", Execute,
                new MandatoryArgument(LabellingSystemArgName, "The labelling system to add label to"),
                new MandatoryArgument(AddressArgName, "The associated SolraLor Address"),
                new MandatoryArgument(LabelIdArgName, "The label id"));
        }

        [SuppressMessage("ReSharper", "ConvertIfStatementToReturnStatement")]

        public CmdBase Cmd
        {
            get
            {
                return cmd;
            }

            private set
            {
                cmd = value;
            }
        }

        [SuppressMessage("ReSharper", "OutParameterValueIsAlwaysDiscarded.Local")]
        [SuppressMessage("ReSharper", "ConvertIfStatementToSwitchStatement")]

        private void Execute(UserArgumentValues args)
        {
            try
            {
                // The system must parse before anything else is read; a failure ends the command
                // with no manager call.
                if (!args.GetEnumValueForArgument<LabellingSystemId>(LabellingSystemArgName, out var labellingSystemId))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                // Unknown parses as a valid enum value, so it is rejected here explicitly.
                if (labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine(labellingSystemId + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                if (!args.GetValueForArgument(AddressArgName, out var addressAsString))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }

                // The raw string is kept for the messages below, while the parsed Address goes
                // into the association.
                if (!Address.TryParse(addressAsString, out var address))
                {
                    Console.WriteLine("Unable to resolve '" + addressAsString + "' as address.");
                    return;
                }

                // A value that cannot be read as a ushort ends the command before any association
                // is built.
                if (!args.GetUshortValueForArgument(LabelIdArgName, out var labelId))
                {
                    Console.WriteLine("LabelId value was not able to convert to ushort.");
                    return;
                }

                var labelAssociation = new LabelAssociation(address, labelId);
                // A false result prints a failure naming the address as typed and skips the
                // confirmation line.
                if (!labellingManager.TryRegisterLabelAssociation(labellingSystemId, labelAssociation))
                {
                    Console.WriteLine("Failed to Register Label Association with '" + addressAsString + "' as address.");
                    return;
                }

                // Reached only after every check and the registration succeeded.
                Console.WriteLine("Called AddLabelAssociationCommand with " + labellingSystemId.ToString() + ", " + labelId.ToString()
                                 + ", " + addressAsString);
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
            }
        }
    }

    /// <summary>
    /// Command that stores a label id and name pair in a chosen labelling system.
    /// </summary>
    internal sealed class DomainEditor
    {
        // ReSharper disable once InconsistentNaming
        private const string LabellingSystemArgName = "LabellingSystem";
        private const string LabelIdArgName = "LabelId";
        private const string LabelNameArgName = "Name";

        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        private CmdBase cmd;

        internal DomainEditor()
        {
            Cmd = new Cmd("AddLabel", "Add label to specified labelling system.", Execute,
                new MandatoryArgument(LabellingSystemArgName, "The labelling system to add label to"),
                new MandatoryArgument(LabelIdArgName, "The label id"),
                new MandatoryArgument(LabelNameArgName, "The label name"));
        }

        [SuppressMessage("ReSharper", "ConvertIfStatementToReturnStatement")]

        public CmdBase Cmd
        {
            get
            {
                return cmd;
            }

            private set
            {
                cmd = value;
            }
        }

        [SuppressMessage("ReSharper", "OutParameterValueIsAlwaysDiscarded.Local")]
        [SuppressMessage("ReSharper", "ConvertIfStatementToSwitchStatement")]

        private void Execute(UserArgumentValues args)
        {
            try
            {
                if (!args.GetEnumValueForArgument<LabellingSystemId>(LabellingSystemArgName, out var labellingSystemId))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                // Unknown is refused here just as in the other two commands, before any further
                // argument is read.
                if (labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine(labellingSystemId + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                // No address is involved here; after the system, the id and the free-text name are
                // the only inputs.
                if (!args.GetUshortValueForArgument(LabelIdArgName, out var labelId))
                {
                    Console.WriteLine("LabelId value was not sufficient.");
                    return;
                }

                if (!args.GetValueForArgument(LabelNameArgName, out var labelName))
                {
                    Console.WriteLine(LabelNameArgName + " value was not sufficient.");
                    return;
                }

                // UpdateLabel gives no result to test, so there is no failure branch; an error can
                // only show up as an exception caught below.
                labellingManager.UpdateLabel(labellingSystemId, new Label(labelId, labelName));

                Console.WriteLine("Called AddLabelCommand with " + labellingSystemId.ToString() + ", " + labelId.ToString() + ", "
                                 + labelName);
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
            }
        }
    }

    /// <summary>
    /// Command that points an address at a new label id in a chosen labelling system.
    /// </summary>
    internal sealed class ViewLayout
    {
        // ReSharper disable once InconsistentNaming
        private const string LabellingSystemArgName = "LabellingSystem";
        private const string AddressArgName = "Address";
        private const string NewLabelIdArgName = "NewLabelId";

        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        private CmdBase cmd;

        internal ViewLayout()
        {
            Cmd = new Cmd("UpdateLabelAssociation", "Update label association to specified labelling system.", Execute,
                new MandatoryArgument(LabellingSystemArgName, "The labelling system to change label in"),
                new MandatoryArgument(AddressArgName, "The associated SolraLor Address"),
                new MandatoryArgument(NewLabelIdArgName, "The new label id"));
        }

        [SuppressMessage("ReSharper", "ConvertIfStatementToReturnStatement")]

        public CmdBase Cmd
        {
            get
            {
                return cmd;
            }

            private set
            {
                cmd = value;
            }
        }

        [SuppressMessage("ReSharper", "OutParameterValueIsAlwaysDiscarded.Local")]
        [SuppressMessage("ReSharper", "ConvertIfStatementToSwitchStatement")]

        private void Execute(UserArgumentValues args)
        {
            try
            {
                if (!args.GetEnumValueForArgument<LabellingSystemId>(LabellingSystemArgName, out var labellingSystemId))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                if (labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine(labellingSystemId + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                // The new id is checked before the address, the reverse of the register command's
                // order, so the first message shown differs when both values are bad.
                if (!args.GetUshortValueForArgument(NewLabelIdArgName, out var newlabelId))
                {
                    Console.WriteLine("NewLabelId value was not able to convert to ushort.");
                    return;
                }

                if (!args.GetValueForArgument(AddressArgName, out var addressAsString))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }

                if (!Address.TryParse(addressAsString, out var address))
                {
                    Console.WriteLine("Unable to resolve '" + addressAsString + "' as address.");
                    return;
                }

                // The manager receives a fresh association holding the parsed address and the new
                // id; a false result prints a failure and skips the confirmation.
                if (!labellingManager.TryUpdateLabelAssociation(labellingSystemId, new LabelAssociation(address, newlabelId)))
                {
                    Console.WriteLine("Failed to Update Label Association with '" + addressAsString + "' as address.");
                    return;
                }

                Console.WriteLine("Called AddLabelAssociationCommand with " + labellingSystemId.ToString() + ", " + addressAsString + ", "
                                 + newlabelId.ToString());
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
            }
        }
    }
}
