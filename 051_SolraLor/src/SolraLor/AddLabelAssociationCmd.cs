/*
 * Provides the "AddLabelAssociation" console command, which links an address to a label id inside
 * one labelling system kept by LabellingManager.Instance. The constructor builds the Cmd with
 * three mandatory arguments and passes CmdCallback as the handler. The callback reads the
 * labelling system, the address text and the label id in that order, and stops at the first one
 * that cannot be read or parsed, printing a message. Only when all three succeed does it build a
 * LabelAssociation and ask the manager to register it. Any exception is caught and printed.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    sealed class AddLabelAssociationCmd
    {
        const string laselIngSystemArg = "LabellingSystem";
        const string labelIdArg = "LabelId";
        const string addressArg = "Address";

        /// <summary>
        /// Reads the same LabellingManager.Instance property as the other label commands, so
        /// associations added here are the ones RemoveLabelAssociationCmd later removes.
        /// </summary>
        readonly LabellingManager labelsManager = LabellingManager.Instance;

        /// <summary>
        /// Assigned once in the constructor; the private setter stops code outside this class from
        /// replacing it.
        /// </summary>
        public CmdBase Cmd { get; private set; }

        internal  AddLabelAssociationCmd()
        {
            Cmd = new Cmd(
                // Command string
                "AddLabelAssociation",
                // The description
                "Add label association to specified labelling system.",
                // The Callback
                CmdCallback,
                // The labelling system identifier
                new MandatoryArgument(
                    laselIngSystemArg,
                    "The labelling system to add label to"),
                new MandatoryArgument(
                    addressArg,
                    "The associated SolraLor Address"),
                // The label id
                new MandatoryArgument(
                    labelIdArg,
                    "The label id"));
        }
        /// <summary>
        /// Each failed read prints its own message and returns, so the manager is called only when
        /// all three argument values are valid.
        /// </summary>
        void CmdCallback(UserArgumentValues argsUsed)
        {
            try
            {
                if (!argsUsed.GetEnumValueForArgument(laselIngSystemArg, out LabellingSystemId labellingSystemId))
                {
                    System.Console.WriteLine($"{laselIngSystemArg} value was not sufficient.");
                    return;
                }
                // Unknown is a real enum member, so it reads successfully, but it is rejected as a
                // target system.
                if (labellingSystemId == LabellingSystemId.Unknown)
                {
                    System.Console.WriteLine($"{labellingSystemId.ToString()} is not a valid LabelsDatabaseSystem.");
                    return;
                }

                if(!argsUsed.GetValueForArgument(addressArg, out string addressStr))
                {
                    System.Console.WriteLine($"{addressArg} value was not sufficient.");
                    return;
                }
                // The raw text is kept in addressStr so the messages below can echo what the user
                // typed.
                if(!Address.TryParse(addressStr, out Address address))
                {
                    System.Console.WriteLine($"Unable to resolve '{addressStr}' as address.");
                    return;
                }

                if (!argsUsed.GetUshortValueForArgument(labelIdArg, out ushort labelId))
                {
                    System.Console.WriteLine($"{labelIdArg} value was not able to convert to ushort.");
                    return;
                }
                
                LabelAssociation label = new LabelAssociation(address, labelId);
                // A refused registration returns early, so the final "Called" line appears only
                // after a successful registration.
                if (! labelsManager.TryRegisterLabelAssociation(labellingSystemId, label))
                {
                    System.Console.WriteLine($"Failed to Register Label Association with '{addressStr}' as address.");
                    return;
                };

                System.Console.WriteLine($"Called AddLabelAssociationCommand with {labellingSystemId.ToString()}, {labelId.ToString()}, {addressStr}");

            }
            catch (Exception e)
            {
                // Catches exceptions from argument reads, address parsing and the manager call
                // alike.
                System.Console.WriteLine($"Encountered an error showing all labels received: {e.Message}");
            }
        }
    }
}
