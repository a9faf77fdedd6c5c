/*
 * Defines the RemoveLabelAssociation console command, which takes a labelling system and an
 * address and asks the shared LabellingManager to drop the association for that address. The
 * handler validates the system id, then reads and parses the address, then calls
 * TryDeregisterLabelAssociation. It prints a message and stops at the first step that fails.
 * Exceptions are caught and written to the console.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class AspectManager
    {
        #region Public Properties

        public CmdBase Cmd { get; private set; }

        #endregion

        #region Vivacious - Constructor

        internal AspectManager()
        {
            // Unlike the add and update commands, this one takes no label id, because the address
            // alone identifies the association to remove.
            Cmd = new Cmd("RemoveLabelAssociation", "Remove label association from specified labelling system.", RemoveLabelAssociation, new Argument[]
            {
                new MandatoryArgument(LabellingSystemID, "The labelling system to remove label association from."),

                new MandatoryArgument(AddressID, "The address of the label association to remove."),
            });
        }
        
        #endregion

        #region Private methods

        void RemoveLabelAssociation(UserArgumentValues args)
        {
            try
            {
                if (!args.GetEnumValueForArgument(LabellingSystemID, out LabellingSystemId systemId))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                // Unknown parses as a valid enum member, so it needs its own check.
                if (systemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine("LabellingSystemId is Unknown.");
                    return;
                }

                if (!args.GetValueForArgument(AddressID, out string result))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }

                if (!Address.TryParse(result, out Address address))
                {
                    Console.WriteLine("Unable to resolve '" + result + "' as address.");
                    return;
                }

                // A false result ends the command with a message, and nothing else needs undoing
                // because nothing else has changed yet.
                if (!m_Labelling.TryDeregisterLabelAssociation(systemId, address))
                {
                    Console.WriteLine("Unable to remove address " + address.ToString() + " from labelling system: " + systemId.ToString() + ", likely doesn't exist.");
                    return;
                }

                Console.WriteLine("Called RemoveLabelAssociationCommand to remove address " + address.ToString() + " from labelling system: " + systemId.ToString());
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

        #endregion
    }
}
