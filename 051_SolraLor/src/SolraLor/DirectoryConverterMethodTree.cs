/*
 * Defines the AddLabelAssociation console command, which links a label id to an Address in one
 * labelling system. It checks three mandatory arguments in turn: the labelling system as an enum,
 * the address text parsed as an Address, and the label id as a ushort. It then registers a
 * LabelAssociation through the shared LabellingManager instance. Each failed check prints a
 * message and returns before anything is registered, and an exception thrown inside the handler is
 * caught and printed, so it does not propagate out of the handler.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    /// <summary>
    /// Builds the AddLabelAssociation command, which links a label id to an SolraLor address in one
    /// labelling system.
    /// </summary>
    internal sealed class DirectoryConverterMethodTree
    {
        internal DirectoryConverterMethodTree()
        {
            // The command object is built once here and handed out unchanged through the Cmd
            // property.
            Cmd = new Cmd(
            "AddLabelAssociation",
            "Add label association to specified labelling system.",
            AddLabelAssociation,
            new MandatoryArgument(LabellingSystemArgument, "The labelling system to add label to"),
            new MandatoryArgument(AddressArgument, "The associated SolraLor Address"),
            new MandatoryArgument(LabelIdArgument, "The label id"));
        }


        public CmdBase Cmd
        {
            get { return cmd; }
            private set { this.cmd = value; }
        }


        private void AddLabelAssociation(UserArgumentValues args)
        {
            try
            {
                LabellingSystemId labellingSystem;

                // Parsing the text into a LabellingSystemId is left to GetEnumValueForArgument; a
                // false result stops the command before any other argument is read.
                if (!args.GetEnumValueForArgument<LabellingSystemId>(LabellingSystemArgument, out labellingSystem))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                // None is a member of the enum, so it gets through the parse above, but it is
                // refused as a target system.
                if (labellingSystem == LabellingSystemId.None)
                {
                    Console.WriteLine(labellingSystem.ToString() + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                string addressString;
                if (!args.GetValueForArgument(AddressArgument, out addressString))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }
                Address address;

                // The address text is kept in addressString so that the messages below can echo
                // what the user typed.
                if (!Address.TryParse(addressString, out address))
                {
                    Console.WriteLine("Unable to resolve '" + addressString + "' as address.");
                    return;
                }

                ushort labelId;

                if (!args.GetUshortValueForArgument(LabelIdArgument, out labelId))
                {
                    Console.WriteLine("LabelId value was not able to convert to ushort.");
                    return;
                }

                // A false result from TryRegisterLabelAssociation is reported as a failure, and
                // the message names only the address.
                if (!labellingManager.TryRegisterLabelAssociation(labellingSystem, new LabelAssociation(address, labelId)))
                {
                    Console.WriteLine("Failed to Register Label Association with '" + addressString + "' as address.");
                    return;
                }

                Console.WriteLine("Called AddLabelAssociationCommand with " + labellingSystem.ToString() + ", " + labelId.ToString() + ", " + addressString);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + ex.Message);
            }
        }


        private const string LabellingSystemArgument = "LabellingSystem";
        private const string LabelIdArgument = "LabelId";
        private const string AddressArgument = "Address";
        /// <summary>
        /// The singleton is captured when the object is constructed, so every instance works
        /// through the same manager.
        /// </summary>
        private readonly LabellingManager labellingManager = LabellingManager.Instance;
        private CmdBase cmd;
    }
}
