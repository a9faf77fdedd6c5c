/*
 * Provides the RemoveLabelAssociation console command, which removes the association for one
 * Address from a labelling system in the LabellingManager singleton. The constructor builds the
 * Cmd held by the Cmd property. The callback checks, in order, the labelling system (rejecting
 * Unknown), the address text and its parse into an Address, returning with a message at the first
 * failure. It then calls TryDeregisterLabelAssociation and reports either that nothing was removed
 * or that the removal happened. Exceptions are caught and printed.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    sealed class ViewDesignerEditorSerializer
    {
        const string labellingSystemArg = "LabellingSystem";
        const string addressArg = "Address";

        internal ViewDesignerEditorSerializer()
        {
            Cmd = new Cmd(
                "RemoveLabelAssociation",
                "Remove label association from specified labelling system.",
                OnRemoveLabelAssociation,
                new MandatoryArgument(labellingSystemArg, "The labelling system to remove label association from."),
                new MandatoryArgument(addressArg, "The address of the label association to remove."));
        }

        /// <summary>
        /// The singleton is captured once when the instance is created, and every call of the
        /// command on this instance uses it.
        /// </summary>
        LabellingManager labellingManager = LabellingManager.Instance;

        public CmdBase Cmd { get => cmd; private set => cmd = value; }

        private CmdBase cmd;

        private void OnRemoveLabelAssociation(UserArgumentValues args)
        {
            try
            {
                if (!args.GetEnumValueForArgument(labellingSystemArg, out LabellingSystemId labellingSystem))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                // An enum value that parses successfully as Unknown is still refused here.
                if (labellingSystem == LabellingSystemId.Unknown)
                {
                    Console.WriteLine("LabellingSystemId is Unknown.");
                    return;
                }

                if (!args.GetValueForArgument(addressArg, out var addressText))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }

                // The text must parse directly as an Address. No domain-name lookup is done here.
                if (!Address.TryParse(addressText, out var networkAddress))
                {
                    Console.WriteLine("Unable to resolve '" + addressText + "' as address.");
                    return;
                }

                // Removal is keyed by address alone within the chosen system, so no label id is
                // needed. A false result is reported as the association probably not existing.
                if (!labellingManager.TryDeregisterLabelAssociation(labellingSystem, networkAddress))
                {
                    Console.WriteLine("Unable to remove address " + networkAddress.ToString() + " from labelling system: " + labellingSystem.ToString() + ", likely doesn't exist.");
                    return;
                }

                Console.WriteLine("Called RemoveLabelAssociationCommand to remove address " + networkAddress.ToString() + " from labelling system: " + labellingSystem.ToString());
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + ex.Message);
            }
        }
    }
}
