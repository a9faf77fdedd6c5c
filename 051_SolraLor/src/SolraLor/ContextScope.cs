/*
 * Defines the UpdateLabelAssociation console command, which changes the label id attached to an
 * address within one labelling system. The handler reads the system id and rejects Unknown,
 * converts the new label id to a ushort, then reads and parses the address. Only after all of that
 * does it ask the shared LabellingManager to update the association. It prints a message and
 * returns at the first failure, and exceptions are caught and printed instead of propagated.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class ContextScope
    {
        #region Public Properties

        public CmdBase Cmd { get; private set; }

        #endregion

        #region Vivacious - Constructor

        internal ContextScope()
        {
            Cmd = new Cmd("UpdateLabelAssociation", "Update label association to specified labelling system.", UpdateLabelAssociation, new Argument[]
            {
                new MandatoryArgument(LabellingSystemID, "The labelling system to change label in"),

                new MandatoryArgument(AddressID, "The associated SolraLor Address"),

                new MandatoryArgument(NewLabelIdID, "The new label id"),
            });
        }
        
        #endregion

        #region Private methods

        void UpdateLabelAssociation(UserArgumentValues args)
        {
            try
            {
                if (!args.GetEnumValueForArgument(LabellingSystemID, out LabellingSystemId systemId))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                if (systemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine(systemId.ToString() + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                // The label id is converted before the address is read, so a bad id is reported
                // even when the address is also invalid.
                if (!args.GetUshortValueForArgument(NewLabelIdID, out ushort label))
                {
                    Console.WriteLine("NewLabelId value was not able to convert to ushort.");
                    return;
                }

                if (!args.GetValueForArgument(AddressID, out string parameters))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }

                // On failure the raw text is echoed back, so the user can see exactly which input
                // was rejected.
                if (!Address.TryParse(parameters, out Address address))
                {
                    Console.WriteLine("Unable to resolve '" + parameters + "' as address.");
                    return;
                }

                // A new LabelAssociation carries the replacement id. Whether an existing
                // association for the address is required is left to TryUpdateLabelAssociation.
                if (!m_Labelling.TryUpdateLabelAssociation(systemId, new LabelAssociation(address, label)))
                {
                    Console.WriteLine("Failed to Update Label Association with '" + parameters + "' as address.");
                    return;
                }

                Console.WriteLine("Called AddLabelAssociationCommand with " + systemId.ToString() + ", " + parameters + ", " + label.ToString());

            }
            catch (Exception exception)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + exception.Message);
            }
        }
        #endregion

        #region Private Fields

        /// <summary>
        /// Taken from the singleton when the command object is constructed.
        /// </summary>
        LabellingManager m_Labelling = LabellingManager.Instance;

        const string LabellingSystemID = "LabellingSystem";
        const string AddressID = "Address";
        const string NewLabelIdID = "NewLabelId";

        #endregion
    }
}
