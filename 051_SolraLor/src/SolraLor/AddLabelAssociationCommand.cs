/*
 * Defines the console command that links a SolraLor address to a label id inside one labelling
 * system. The constructor wraps Run in a Cmd with three mandatory arguments, and the interpreter
 * later calls Run with the values the user gave. Run checks the arguments in order: labelling
 * system, then address, then label id. At the first one that fails it prints a message and
 * returns; only when all pass does it hand a new LabelAssociation to the labelling manager.
 */
namespace SolraLor
{
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Labelling;
    using System;

    internal sealed class AddLabelAssociationCommand
    {
        //Cmd Arg names
        private const string LabellingSystemArgName = "LabellingSystem";
        private const string LabelIdArgName = "LabelId";
        private const string AddressArgName = "Address";
        private CmdBase command;
        /// <summary>
        /// Taken from LabellingManager.Instance when the command object is built; every call of Run
        /// registers through this reference.
        /// </summary>
        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        internal AddLabelAssociationCommand()
        {
            // Run reads the arguments back through the same name constants, so renaming a constant
            // also changes the argument name registered here.
            Cmd = new Cmd(
                "AddLabelAssociation",
                "Add label association to specified labelling system.",
                this.Run,
                new MandatoryArgument(LabellingSystemArgName, "The labelling system to add label to"),
                new MandatoryArgument(AddressArgName, "The associated SolraLor Address"),
                new MandatoryArgument(LabelIdArgName, "The label id"));
        }

        /// <summary>
        /// Gets a command for adding a label association.
        /// </summary>
        public CmdBase Cmd { get => this.command; private set => this.command = value; }

        /// <summary>
        /// Runs the command.
        /// </summary>
        private void Run(UserArgumentValues args)
        {
            try
            {
                if (!args.GetEnumValueForArgument(
                    LabellingSystemArgName,
                    out LabellingSystemId labellingSystemId))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                // A successful parse can still yield Unknown, which names no real target system,
                // so it is rejected before any other argument is read.
                if (labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine(labellingSystemId.ToString() + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                if (!args.GetValueForArgument(
                    AddressArgName,
                    out string sAddress))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }

                // The address arrives as text; the text form stays in sAddress for the messages
                // below, while the parsed Address goes into the association.
                if (!Address.TryParse(sAddress, out Address address))
                {
                    Console.WriteLine($"Unable to resolve '{sAddress}' as address.");
                    return;
                }

                // The id is read as a ushort, so only values from 0 to 65535 can reach the
                // association.
                if (!args.GetUshortValueForArgument(
                    LabelIdArgName,
                    out ushort labelId))
                {
                    Console.WriteLine("LabelId value was not able to convert to ushort.");
                    return;
                }

                // A false result from the manager, not an exception, signals that the association
                // was refused; no reason is reported here.
                if (!this.labellingManager.TryRegisterLabelAssociation(
                    labellingSystemId,
                    new LabelAssociation(address, labelId)))
                {
                    Console.WriteLine($"Failed to Register Label Association with '{sAddress}' as address.");
                    return;
                }

                Console.WriteLine($"Called AddLabelAssociationCommand with {labellingSystemId.ToString()}, {labelId.ToString()}, {sAddress}");
            }
            catch (Exception e)
            {
                // Any exception from argument reading, parsing or registration is reported here by
                // its message instead of propagating out of Run.
                Console.WriteLine($"Encountered an error showing all labels received: {e.Message}");
            }
        }
    }
}
