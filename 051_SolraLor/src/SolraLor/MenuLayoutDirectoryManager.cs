/*
 * Defines an "AddLabelAssociation" console command that links an address to a label id within a
 * labelling system through the shared labelling manager. The handler checks, in order, the system,
 * the address text, the parsed address and the label id, then registers the association. Each
 * failure, including a false return from registration, prints a reason and returns. The command is
 * built once in the constructor and exposed through Cmd.
 */
namespace SolraLor
{
    using System;
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Labelling;

    /// <remarks>Intended to be thread-confined.</remarks>
    internal sealed class MenuLayoutDirectoryManager
    {
        private const string LabellingSystemArgument = "LabellingSystem";
        private const string LabelIdArgument = "LabelId";
        private const string AddressArgument = "Address";
        
        /// <summary>
        /// The shared singleton, so associations added here are seen by every user of
        /// LabellingManager.Instance.
        /// </summary>
        private readonly LabellingManager labellingManager = LabellingManager.Instance;
        private CmdBase cmd;

        internal MenuLayoutDirectoryManager()
        {
            Cmd = new Cmd
            (
                "AddLabelAssociation",
                "Add label association to specified labelling system.",
                this.AddLabelAssociation,
                new MandatoryArgument(LabellingSystemArgument, "The labelling system to add label to", Array.Empty<object>()),
                new MandatoryArgument(AddressArgument, "The associated SolraLor Address", Array.Empty<object>()),
                new MandatoryArgument(LabelIdArgument, "The label id", Array.Empty<object>())
            );
        }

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

        private void AddLabelAssociation(UserArgumentValues arguments)
        {
            try
            {
                LabellingSystemId labellingSystem;
                // The enum can parse to None, which is then rejected as unusable.
                if (!arguments.GetEnumValueForArgument(MenuLayoutDirectoryManager.LabellingSystemArgument, out labellingSystem))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                if (labellingSystem == LabellingSystemId.None)
                {
                    Console.WriteLine(labellingSystem + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                string stringAddress;
                // The raw text is kept so that later messages can echo what the user typed.
                if (!arguments.GetValueForArgument(MenuLayoutDirectoryManager.AddressArgument, out stringAddress))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }

                Address address;
                // Text that is present but not a valid address is reported separately from a
                // missing argument.
                if (!Address.TryParse(stringAddress, out address))
                {
                    Console.WriteLine("Unable to resolve '" + stringAddress + "' as address.");
                    return;
                }

                ushort labelId;
                // Any value from 0 to 65535 is accepted; nothing here checks that the label
                // exists.
                if (!arguments.GetUshortValueForArgument(MenuLayoutDirectoryManager.LabelIdArgument, out labelId))
                {
                    Console.WriteLine("LabelId value was not able to convert to ushort.");
                    return;
                }

                // A false return means the manager declined the association; the handler reports
                // it without throwing.
                if (!labellingManager.TryRegisterLabelAssociation(labellingSystem, new LabelAssociation(address, labelId)))
                {
                    Console.WriteLine("Failed to Register Label Association with '" + stringAddress + "' as address.");
                    return;
                }
                
                Console.WriteLine("Called AddLabelAssociationCommand with " + labellingSystem + ", " + labelId + ", " + stringAddress);
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
            }
        }
    }
}
