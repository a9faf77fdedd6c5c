/*
 * Implements the UpdateLabelAssociation console command, which points an address's label
 * association at a new label id in one labelling system. The constructor builds the Cmd with three
 * mandatory arguments and binds UnregisterDialog as its handler. The handler reads and validates
 * each argument in turn and stops with a console message at the first failure. It then asks the
 * labelling manager to update the association. Every outcome, including exceptions, is reported on
 * the console rather than returned.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class AddinAttribute
    {
        #region Members

        private const string ArgLabellingSystem = "LabellingSystem";
        private const string ArgAddress         = "Address";
        private const string ArgNewLabelId         = "NewLabelId";
        /// <summary>
        /// Read from LabellingManager.Instance once when the object is constructed, so every run of
        /// the command works against that same manager object.
        /// </summary>
        private readonly LabellingManager _labellingManager = LabellingManager.Instance;
        private CmdBase _cmd;
        #endregion

        #region Cmd

        public CmdBase Cmd { get { return _cmd; } private set { _cmd = value; } }

        #endregion Cmd
        #region Constructors

        // Constructor
        internal AddinAttribute()
        {
            Cmd = new Cmd(
                "UpdateLabelAssociation",
                "Update label association to specified labelling system.",
                UnregisterDialog,
                new MandatoryArgument(ArgLabellingSystem, "The labelling system to change label in"),
                new MandatoryArgument(ArgAddress, "The associated SolraLor Address"),
                new MandatoryArgument(ArgNewLabelId, "The new label id")
            );
        }

        #endregion

        #region Implementation
        private void UnregisterDialog(UserArgumentValues args)
        {
            try
            {
                // Text that does not convert to the enum fails here. A value that converts to
                // Unknown is refused by the next check, so only a concrete labelling system
                // reaches the manager.
                if (!args.GetEnumValueForArgument(ArgLabellingSystem, out LabellingSystemId labellingSystem))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }
                if (labellingSystem == LabellingSystemId.Unknown)
                {
                    Console.WriteLine(labellingSystem + " is not a valid LabelsDatabaseSystem.");
                    return;
                }
                // The label id is read before the address, so a bad id is reported even when the
                // address is also bad.
                if (!args.GetUshortValueForArgument(ArgNewLabelId, out ushort labelId))
                {
                    Console.WriteLine("NewLabelId value was not able to convert to ushort.");
                    return;
                }
                if (!args.GetValueForArgument(ArgAddress, out string addressString))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }
                if (!Address.TryParse(addressString, out Address address))
                {
                    Console.WriteLine("Unable to resolve '" + addressString + "' as address.");
                    return;
                }

                if (!_labellingManager.TryUpdateLabelAssociation(labellingSystem, new LabelAssociation(address, labelId)))
                {
                    Console.WriteLine("Failed to Update Label Association with '" + addressString + "' as address.");
                    return;
                }
                Console.WriteLine("Called AddLabelAssociationCommand with " + labellingSystem + ", "
                                  + addressString + ", " + labelId);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + ex.Message);
            }
        }

        #endregion 
    }
}
