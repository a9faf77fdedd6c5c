/*
 * Implements AddLabelAssociation, which registers a new association between an address and a label
 * id in a chosen labelling system. The constructor declares three mandatory arguments and binds
 * UnregisterDialog. The handler checks the labelling system, then the address text and its parse,
 * then the label id, and returns with a message at the first failure. It finally asks the
 * labelling manager to register the association. A false result is reported as failure, and any
 * exception is caught and printed.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class ServerConverter
    {
        #region Members

        private const string ArgLabellingSystem = "LabellingSystem";
        private const string ArgLabelId         = "LabelId";
        private const string ArgAddress         = "Address";
        private readonly LabellingManager _labellingManager = LabellingManager.Instance;
        private CmdBase _cmd;
        #endregion

        #region Cmd

        public CmdBase Cmd { get { return _cmd; } private set { _cmd = value; } }

        #endregion Cmd
        #region Constructors

        // Constructor
        internal ServerConverter()
        {
            Cmd = new Cmd(
                "AddLabelAssociation",
                "Add label association to specified labelling system.",
                UnregisterDialog,
                new MandatoryArgument(ArgLabellingSystem, "The labelling system to add label to"),
                new MandatoryArgument(ArgAddress, "The associated SolraLor Address"),
                new MandatoryArgument(ArgLabelId, "The label id")
            );
        }

        #endregion

        #region Implementation
        private void UnregisterDialog(UserArgumentValues args)
        {
            try
            {
                // Both a conversion failure and the Unknown member are rejected, so the manager
                // only receives a concrete labelling system.
                if (!args.GetEnumValueForArgument(
                        ArgLabellingSystem, out LabellingSystemId labellingSystem))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }
                if (labellingSystem == LabellingSystemId.Unknown)
                {
                    Console.WriteLine(labellingSystem + " is not a valid LabelsDatabaseSystem.");
                    return;
                }
                if (!args.GetValueForArgument(ArgAddress, out string addressString))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }
                // The address is checked before the label id here, so when both are invalid only
                // the address error is shown.
                if (!Address.TryParse(addressString, out Address address))
                {
                    Console.WriteLine("Unable to resolve '" + addressString + "' as address.");
                    return;
                }

                if (!args.GetUshortValueForArgument(ArgLabelId, out ushort labelId))
                {
                    Console.WriteLine("LabelId value was not able to convert to ushort.");
                    return;
                }
                // A false result returns before the success line, so that line appears only after
                // a successful registration.
                if (!_labellingManager.TryRegisterLabelAssociation(
                        labellingSystem, new LabelAssociation(address, labelId)))
                {
                    Console.WriteLine("Failed to Register Label Association with '" + addressString + "' as address.");
                    return;
                }

                // The echo lists the label id before the address, the reverse of the argument
                // order.
                Console.WriteLine("Called AddLabelAssociationCommand with " + labellingSystem + ", "
                                  + labelId + ", " + addressString);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + ex.Message);
            }
        }

        #endregion 
    }
}
