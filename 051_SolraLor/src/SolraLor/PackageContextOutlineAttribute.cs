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
    internal sealed class PackageContextOutlineAttribute
    {
        /// <summary>
        /// The LabellingManager instance.
        /// </summary>
        private readonly LabellingManager _labellingManager = LabellingManager.Instance;

        #region Constructors
        /// <summary>
        /// Create a new instance of this command register class.
        /// </summary>
        internal PackageContextOutlineAttribute()
        {
            // Only the system and the address are needed, because an association is identified by
            // its address here.
            Cmd = new Cmd("RemoveLabelAssociation",
              "Remove label association from specified labelling system.",
              CopyBuilder,
              new MandatoryArgument(TheSystem, "The labelling system to remove label association from."),
              new MandatoryArgument(Address, "The address of the label association to remove.")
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
        private void CopyBuilder(UserArgumentValues userParameters)
        {
            try
            {
                if (false == userParameters.GetEnumValueForArgument(TheSystem, out LabellingSystemId labellingSystemId))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                // Unknown is rejected before the address is parsed.
                if (labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine("LabellingSystemId is Unknown.");
                    return;
                }

                if (false == userParameters.GetValueForArgument(Address, out string addressString))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }

                if (false == PRIRORA.SolraLor.Address.TryParse(addressString, out Address address))
                {
                    Console.WriteLine("Unable to resolve '" + addressString + "' as address.");
                    return;
                }

                // A false return is taken to mean that no association existed for that address in
                // the chosen system.
                if (false == _labellingManager.TryDeregisterLabelAssociation(labellingSystemId, address))
                {
                    Console.WriteLine("Unable to remove address " + address.ToString() + " from labelling system: " + labellingSystemId.ToString() + ", likely doesn't exist.");
                    return;
                }

                Console.WriteLine("Called RemoveLabelAssociationCommand to remove address " + address.ToString() + " from labelling system: " + labellingSystemId.ToString());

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

        #endregion

        #endregion

    }
}
