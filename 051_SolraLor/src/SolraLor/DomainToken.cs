/*
 * Implements the RemoveLabelAssociation command, which deletes the association for one address
 * from a chosen labelling system. The constructor builds the Cmd with two mandatory arguments and
 * UnregisterDialog as its handler. The handler validates the labelling system, then reads and
 * parses the address, and only then asks the labelling manager to deregister. A false result is
 * reported as a likely missing association, and exceptions are caught and printed.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class DomainToken
    {
        #region Members

        private const string ArgLabellingSystem = "LabellingSystem";
        private const string ArgAddress = "Address";
        private readonly LabellingManager _labellingManager = LabellingManager.Instance;
        private CmdBase _cmd;
        #endregion

        #region Cmd

        public CmdBase Cmd { get { return _cmd; } private set { _cmd = value; } }

        #endregion Cmd
        #region Constructors

        // Constructor
        internal DomainToken()
        {
            Cmd = new Cmd(
                "RemoveLabelAssociation",
                "Remove label association from specified labelling system.",
                UnregisterDialog,
                new MandatoryArgument(ArgLabellingSystem, "The labelling system to remove label association from."),
                new MandatoryArgument(ArgAddress, "The address of the label association to remove.")
            );
        }

        #endregion

        #region Implementation
        private void UnregisterDialog(UserArgumentValues args)
        {
            try
            {
                // There are two separate checks. Text that is not an enum member fails this
                // conversion, and a successful conversion to Unknown is still refused below.
                if (!args.GetEnumValueForArgument(ArgLabellingSystem, out LabellingSystemId labellingSystem))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }
                if (labellingSystem == LabellingSystemId.Unknown)
                {
                    Console.WriteLine("LabellingSystemId is Unknown.");
                    return;
                }

                if (!args.GetValueForArgument(ArgAddress, out string addressString))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }
                // Parsing happens here so that a malformed address is reported as such, not as a
                // failed removal.
                if (!Address.TryParse(addressString, out Address address))
                {
                    Console.WriteLine("Unable to resolve '" + addressString + "' as address.");
                    return;
                }

                // Removal is keyed by the labelling system and the address alone, so the command
                // takes no label id argument.
                if (!_labellingManager.TryDeregisterLabelAssociation(labellingSystem, address))
                {
                    Console.WriteLine("Unable to remove address " + address + " from labelling system: " + 
                        labellingSystem + ", likely doesn't exist.");
                    return;
                }
                Console.WriteLine("Called RemoveLabelAssociationCommand to remove address " + address + 
                    " from labelling system: " + labellingSystem);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + ex.Message);
            }
        }

        #endregion 
    }
}
