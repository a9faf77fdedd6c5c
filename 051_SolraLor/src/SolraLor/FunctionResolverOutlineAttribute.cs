/*
 * Defines the AddLabelAssociation console command, which links an address to a label id inside one
 * labelling system through the shared LabellingManager instance. The constructor creates the Cmd
 * with three mandatory arguments, and the handler fetches them by the constant names at the bottom
 * of the class. The handler checks the system first, then the address text and its parse, then the
 * label id. It stops with a message at the first failure and registers the association only when
 * every check passes.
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
    internal sealed class FunctionResolverOutlineAttribute
    {
        /// <summary>
        /// The LabellingManager instance.
        /// </summary>
        private readonly LabellingManager _labellingManager = LabellingManager.Instance;

        #region Constructors
        /// <summary>
        /// Create a new instance of this command register class.
        /// </summary>
        internal FunctionResolverOutlineAttribute()
        {
            Cmd = new Cmd("AddLabelAssociation",
              "Add label association to specified labelling system.",
              RegisterTreeNode,
              new MandatoryArgument(TheSystem, "The labelling system to add label to"),
              new MandatoryArgument(Address, "The associated SolraLor Address"),
              new MandatoryArgument(LabelId, "The label id")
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
            try
            {
                if (false == userParameters.GetEnumValueForArgument(TheSystem, out LabellingSystemId labellingSystemId))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                // A successfully read Unknown value is still rejected before anything reaches the
                // manager.
                if (labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine(labellingSystemId.ToString() + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                // The raw text is read first and parsed in a separate step, so a missing value and
                // an unparsable value each get their own message.
                if (false == userParameters.GetValueForArgument(Address, out string addressString))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }

                // The call is qualified with the namespace because the bare name Address means the
                // string constant in this class.
                if (false == PRIRORA.SolraLor.Address.TryParse(addressString, out Address address))
                {
                    Console.WriteLine("Unable to resolve '" + addressString + "' as address.");
                    return;
                }

                // The value is read into a ushort, so only label ids that fit in 0 to 65535 can be
                // used.
                if (false == userParameters.GetUshortValueForArgument(LabelId, out ushort label_id))
                {
                    Console.WriteLine("LabelId value was not able to convert to ushort.");
                    return;
                }

                // When the manager returns false, the handler ends with a failure message and
                // never reaches the success line.
                if (false == _labellingManager.TryRegisterLabelAssociation(labellingSystemId, new LabelAssociation(address, label_id)))
                {
                    Console.WriteLine("Failed to Register Label Association with '" + addressString + "' as address.");
                    return;
                }

                Console.WriteLine("Called AddLabelAssociationCommand with " + labellingSystemId.ToString() + ", " + label_id.ToString() + ", " + addressString);

            }
            catch (Exception e)
            {
                // An exception from any step is reduced to its message, so the handler reports
                // errors instead of passing them to its caller.
                Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
            }

        }

        #endregion

        #region OutlineSpec

        #region Arguments

        private const string TheSystem = "LabellingSystem";
        private const string LabelId = "LabelId";
        private const string Address = "Address";

        #endregion

        #endregion
    }
}
