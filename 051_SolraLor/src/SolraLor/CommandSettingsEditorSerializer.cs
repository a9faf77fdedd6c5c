/*
 * Provides the UpdateLabelAssociation console command, which rebinds an Address to a new label id
 * within one labelling system held by the LabellingManager singleton. The constructor builds the
 * Cmd once and exposes it through the Cmd property. The callback validates in a fixed order:
 * labelling system, label id, address text, then the parsed Address. It returns with a console
 * message at the first failure. Only when every check passes does it call
 * TryUpdateLabelAssociation, and a false result is reported rather than thrown.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    sealed class CommandSettingsEditorSerializer
    {
        const string labellingSystemArg = "LabellingSystem";
        const string addressArg = "Address";
        const string newLabelIdArg = "NewLabelId";

        internal CommandSettingsEditorSerializer()
        {
            Cmd = new Cmd(
                "UpdateLabelAssociation",
                "Update label association to specified labelling system.",
                OnUpdateLabelAssociation,
                new MandatoryArgument(labellingSystemArg, "The labelling system to change label in"),
                new MandatoryArgument(addressArg, "The associated SolraLor Address"),
                new MandatoryArgument(newLabelIdArg, "The new label id"));
        }

        /// <summary>
        /// This field initializer captures the singleton when the object is created, before the
        /// constructor body runs.
        /// </summary>
        LabellingManager labellingManager = LabellingManager.Instance;

        public CmdBase Cmd { get => cmd; private set => cmd = value; }

        private CmdBase cmd;

        private void OnUpdateLabelAssociation(UserArgumentValues args)
        {
            try
            {
                if (!args.GetEnumValueForArgument(labellingSystemArg, out LabellingSystemId labellingSystem))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                // Parsing can succeed and still yield Unknown, so that value is rejected
                // separately.
                if (labellingSystem == LabellingSystemId.Unknown)
                {
                    Console.WriteLine(labellingSystem.ToString() + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                // A false result here is reported as a failed ushort conversion, and the command
                // stops before the address is read.
                if (!args.GetUshortValueForArgument(newLabelIdArg, out var labelId))
                {
                    Console.WriteLine("NewLabelId value was not able to convert to ushort.");
                    return;
                }

                if (!args.GetValueForArgument(addressArg, out var addressText))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }

                // The text must parse directly as an Address. No domain-name lookup is attempted
                // here.
                if (!Address.TryParse(addressText, out var networkAddress))
                {
                    Console.WriteLine("Unable to resolve '" + addressText + "' as address.");
                    return;
                }

                // The new association pairs the parsed address with the new id. A false result
                // leaves the console message as the only signal.
                if (!labellingManager.TryUpdateLabelAssociation(labellingSystem, new LabelAssociation(networkAddress, labelId)))
                {
                    Console.WriteLine("Failed to Update Label Association with '" + addressText + "' as address.");
                    return;
                }

                Console.WriteLine("Called AddLabelAssociationCommand with " + labellingSystem.ToString() + ", " + addressText + ", " + labelId.ToString());
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + ex.Message);
            }
        }
    }
}
