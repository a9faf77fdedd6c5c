/*
 * Defines the AddLabelAssociation console command, which reads a labelling system, an address and
 * a label id from the parsed arguments and registers that pairing with the shared
 * LabellingManager. The constructor builds the command once and exposes it through Cmd. The
 * handler checks each argument in turn and prints a message and returns at the first one that
 * fails, so nothing is registered unless all three resolve. Any exception from parsing or
 * registration is caught and written to the console rather than propagated.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class ActivatorStack
    {
        #region Public Properties

        public CmdBase Cmd { get; private set; }

        #endregion

        #region Vivacious - Constructor

        internal ActivatorStack()
        {
            // All three arguments are mandatory, and their names are the constants below, which
            // the handler must use to read the values back.
            Cmd = new Cmd("AddLabelAssociation", "Add label association to specified labelling system.", AddLabelAssociation, new Argument[]
            {
                new MandatoryArgument(LabellingSystemID, "The labelling system to add label to"),

                new MandatoryArgument(AddressID, "The associated SolraLor Address"),

                new MandatoryArgument(LabelIdID, "The label id"),
            });
        }
        
        #endregion

        #region Private methods

        void AddLabelAssociation(UserArgumentValues args)
        {
            try
            {
                if (!args.GetEnumValueForArgument(LabellingSystemID, out LabellingSystemId systemId))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                // Unknown is a member of the enum, so it parses successfully and has to be
                // rejected by a separate check.
                if (systemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine(systemId.ToString() + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                if (!args.GetValueForArgument(AddressID, out string parameters))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }

                if (!Address.TryParse(parameters, out Address address))
                {
                    Console.WriteLine("Unable to resolve '" + parameters + "' as address.");
                    return;
                }

                if (!args.GetUshortValueForArgument(LabelIdID, out ushort labelId))
                {
                    Console.WriteLine("LabelId value was not able to convert to ushort.");
                    return;
                }

                // The address is parsed and the label id converted before the association is
                // built. A false return from the manager is reported and the command ends without
                // retrying.
                if (!m_Labelling.TryRegisterLabelAssociation(systemId, new LabelAssociation(address, labelId)))
                {
                    Console.WriteLine("Failed to Register Label Association with '" + parameters + "' as address.");
                    return;
                }

                Console.WriteLine("Called AddLabelAssociationCommand with " + systemId.ToString() + ", " + labelId.ToString() + ", " + parameters);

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
        const string LabelIdID = "LabelId";
        const string AddressID = "Address";

        #endregion
    }
}
