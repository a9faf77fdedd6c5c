/*
 * Defines the console command that changes which label id an existing address points to in one
 * labelling system. The constructor builds a Cmd with three mandatory arguments. Run reads the
 * system, the new label id and the address in that order, stopping with a printed message at the
 * first that fails. It then passes a new LabelAssociation to TryUpdateLabelAssociation.
 */
namespace SolraLor
{
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Labelling;
    using System;

    internal sealed class UpdateLabelAssociationCommand
    {
        //Cmd Arg names
        private const string LabellingSystemArgName = "LabellingSystem";
        private const string AddressArgName = "Address";
        private const string NewLabelIdArgName = "NewLabelId";
        private CmdBase command;
        /// <summary>
        /// Taken from LabellingManager.Instance when the command is built and used by Run.
        /// </summary>
        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        internal UpdateLabelAssociationCommand()
        {
            // The arguments are declared as system, address, new id, but Run reads the id before
            // the address, so the read order decides which message appears when both are bad.
            Cmd = new Cmd(
                "UpdateLabelAssociation",
                "Update label association to specified labelling system.",
                this.Run,
                new MandatoryArgument(LabellingSystemArgName, "The labelling system to change label in"),
                new MandatoryArgument(AddressArgName, "The associated SolraLor Address"),
                new MandatoryArgument(NewLabelIdArgName, "The new label id"));
        }

        /// <summary>
        /// Gets a command for updating a label association.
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

                // Unknown is a parseable value that names no real system, so it is rejected before
                // anything else is read.
                if (labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine(labellingSystemId.ToString() + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                // The new id must fit a ushort, 0 to 65535.
                if (!args.GetUshortValueForArgument(
                    NewLabelIdArgName,
                    out ushort labelId))
                {
                    Console.WriteLine("NewLabelId value was not able to convert to ushort.");
                    return;
                }

                if (!args.GetValueForArgument(
                    AddressArgName,
                    out string sAddress))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }

                // The text is parsed into an Address; sAddress is kept for the messages below.
                if (!Address.TryParse(sAddress, out Address address))
                {
                    Console.WriteLine($"Unable to resolve '{sAddress}' as address.");
                    return;
                }

                // A whole association carrying the new id is sent; a false result from the manager
                // ends the command with a failure message and no detail.
                if (!this.labellingManager.TryUpdateLabelAssociation(
                    labellingSystemId,
                    new LabelAssociation(address, labelId)))
                {
                    Console.WriteLine($"Failed to Update Label Association with '{sAddress}' as address.");
                    return;
                }

                Console.WriteLine($"Called AddLabelAssociationCommand with {labellingSystemId.ToString()}, {sAddress}, {labelId.ToString()}");
            }
            catch (Exception e)
            {
                // Exceptions from any step are printed by message and do not leave Run.
                Console.WriteLine($"Encountered an error showing all labels received: {e.Message}");
            }
        }
    }
}
