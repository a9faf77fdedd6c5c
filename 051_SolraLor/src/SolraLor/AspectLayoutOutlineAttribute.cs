/*
 * Defines the UpdateLabelAssociation console command, which changes the label id associated with
 * an address inside one labelling system. The constructor builds the Cmd once and binds it to the
 * handler. The handler reads the three mandatory arguments by the names held in the constants at
 * the bottom of the class. It checks each argument in turn, printing a message and returning at
 * the first failure, and only then asks the shared LabellingManager instance to update the
 * association.
 */
using System;
using System.Runtime.Serialization.Json;
using PRIRORA.SolraLor;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.Utils;

namespace SolraLor
{
    /// <summary>
    /// A class to register SolraLor commands.
    /// </summary>
    internal sealed class AspectLayoutOutlineAttribute
    {
        /// <summary>
        /// The LabellingManager instance.
        /// </summary>
        private readonly LabellingManager _labellingManager = LabellingManager.Instance;

        #region Constructors
        /// <summary>
        /// Create a new instance of this command register class.
        /// </summary>
        internal AspectLayoutOutlineAttribute()
        {
            // The argument names given here are the same keys the handler later uses to look
            // values up, so renaming a constant changes both the command line and the lookup.
            Cmd = new Cmd("UpdateLabelAssociation",
              "Update label association to specified labelling system.",
              RegisterTreeNode,
              new MandatoryArgument(TheSystem, "The labelling system to change label in"),
              new MandatoryArgument(Address, "The associated SolraLor Address"),
              new MandatoryArgument(NewLabelId, "The new label id")
            );
        }

        #endregion

        #region MethodSignature

        /// <summary>
        /// The Cmd specifying the command's name and default
        /// arguments which can be overridden by passing values
        /// to this class's constructor.
        /// </summary>
        public CmdBase Cmd { get; private set; }
        #endregion

        #region MethodAction

        /// <summary>
        /// The method to determine how to respond to the command.
        /// </summary>
        /// <param name="userParameters">A sequence of user arguments, keyed by the corresponding argument's long name.</param>
        private void RegisterTreeNode(UserArgumentValues userParameters)
        {
            // Any exception from reading arguments or from the manager is caught here and reported
            // as a single line containing its message.
            try
            {
                if (false == userParameters.GetEnumValueForArgument(TheSystem, out LabellingSystemId labellingSystemId))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                // An enum value can be read successfully and still be Unknown, so that value is
                // rejected on its own before anything reaches the manager.
                if (labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine(labellingSystemId.ToString() + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                // The value is read into a ushort, so only label ids that fit in 0 to 65535 can be
                // used.
                if (false == userParameters.GetUshortValueForArgument(NewLabelId, out ushort label_id))
                {
                    Console.WriteLine("NewLabelId value was not able to convert to ushort.");
                    return;
                }

                if (false == userParameters.GetValueForArgument(Address, out string addressString))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }

                // The call is fully qualified because inside this class the bare name Address
                // refers to the argument-name constant, not the address type.
                if (false == PRIRORA.SolraLor.Address.TryParse(addressString, out Address address))
                {
                    Console.WriteLine("Unable to resolve '" + addressString + "' as address.");
                    return;
                }

                // When the manager returns false, the handler prints a failure message and stops
                // without printing the success line.
                if (false == _labellingManager.TryUpdateLabelAssociation(labellingSystemId, new LabelAssociation(address, label_id)))
                {
                    Console.WriteLine("Failed to Update Label Association with '" + addressString + "' as address.");
                    return;
                }

                Console.WriteLine("Called AddLabelAssociationCommand with " + labellingSystemId.ToString() + ", " + addressString + ", " + label_id.ToString());

            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
            }

        }

        #endregion

        #region OutlineSpec

        #region Arguments

        private const string TheSystem = "LabellingSystem";
        private const string Address = "Address";
        private const string NewLabelId = "NewLabelId";

        #endregion

        #endregion

    }
}
