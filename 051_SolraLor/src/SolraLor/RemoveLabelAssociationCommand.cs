/*
 * Defines the console command that removes the label association stored for one address in one
 * labelling system. The association is identified by address alone, so no label id is taken. Run
 * reads and checks the labelling system and the address, stopping with a printed message at the
 * first bad value. It then asks the labelling manager to deregister the association and reports
 * the outcome.
 */
namespace SolraLor
{
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Labelling;
    using System;

    internal sealed class RemoveLabelAssociationCommand
    {
        //Cmd Arg names
        private const string LabellingSystemArgName = "LabellingSystem";
        private const string AddressArgName = "Address";
        private CmdBase command;
        /// <summary>
        /// Fetched from LabellingManager.Instance when the command is built; Run deregisters
        /// through it.
        /// </summary>
        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        internal RemoveLabelAssociationCommand()
        {
            Cmd = new Cmd(
                "RemoveLabelAssociation",
                "Remove label association from specified labelling system.",
                this.Run,
                new MandatoryArgument(LabellingSystemArgName, "The labelling system to remove label association from."),
                new MandatoryArgument(AddressArgName, "The address of the label association to remove."));
        }

        /// <summary>
        /// Gets a command for removing a label association.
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

                // Unknown is refused before the address is read, so a bad system is reported even
                // when the address is also bad.
                if (labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine("LabellingSystemId is Unknown.");
                    return;
                }

                if (!args.GetValueForArgument(
                    AddressArgName,
                    out string sAddress))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }

                // The parsed address is the only value passed to the manager to identify the
                // association.
                if (!Address.TryParse(sAddress, out Address address))
                {
                    Console.WriteLine($"Unable to resolve '{sAddress}' as address.");
                    return;
                }

                // A false result is reported as a likely missing association; the manager's result
                // does not say why the removal failed.
                if (!this.labellingManager.TryDeregisterLabelAssociation(labellingSystemId, address))
                {
                    Console.WriteLine($"Unable to remove address {address.ToString()} from labelling system: {labellingSystemId.ToString()}, likely doesn't exist.");
                    return;
                }

                Console.WriteLine($"Called RemoveLabelAssociationCommand to remove address {address.ToString()} from labelling system: {labellingSystemId.ToString()}");
            }
            catch (Exception e)
            {
                // Exceptions from any step are printed by message and kept from propagating out of
                // Run.
                Console.WriteLine($"Encountered an error showing all labels received: {e.Message}");
            }
        }
    }
}
