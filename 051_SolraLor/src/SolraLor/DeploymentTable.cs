/*
 * Provides a "RemoveLabelAssociation" command that validates a labelling system name and an
 * address, then asks the shared LabellingManager to deregister the association at that address.
 * Each failed check prints one message and returns. Exceptions are caught and reported on the
 * console.
 */
using System;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    /// <summary>
    /// Removes label associations from configured 'input and output types'
    /// </summary>
    internal sealed class DeploymentTable
    {
        private const string LabellingSystemArgument = "LabellingSystem";
        private const string AddressArgument = "Address";

        /// <summary>
        /// Backing field for Cmd, assigned once in the constructor.
        /// </summary>
        private CmdBase cmd;

        /// <summary>
        /// Holds the LabellingManager singleton, so every instance works on the same label data.
        /// </summary>
        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        internal DeploymentTable()
        {
            // Both arguments are mandatory: the labelling system first, then the address.
            this.Cmd = new Cmd("RemoveLabelAssociation", "Remove label association from specified labelling system.", this.RemoveLabelAssociation,
                new MandatoryArgument(LabellingSystemArgument, "The labelling system to remove label association from.", Array.Empty<object>()),
                new MandatoryArgument(AddressArgument, "The address of the label association to remove.", Array.Empty<object>()));
        }

        public CmdBase Cmd { get => this.cmd; private set => this.cmd = value; }

        private void RemoveLabelAssociation(UserArgumentValues args)
        {
            try
            {

                // Parsing fails for names outside LabellingSystemId. Unknown parses successfully
                // but is rejected separately before any address work.
                if (!args.GetEnumValueForArgument(LabellingSystemArgument, out LabellingSystemId labellingSystem))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }
                else if (labellingSystem == LabellingSystemId.Unknown)
                {
                    Console.WriteLine("LabellingSystemId is Unknown.");
                    return;
                }

                if (!args.GetValueForArgument(AddressArgument, out string addressString))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }

                // The text must parse as an Address; no IO style is supplied here.
                if (!Address.TryParse(addressString, out Address address))
                {
                    Console.WriteLine("Unable to resolve '" + addressString + "' as address.");
                    return;
                }

                // A false result is reported as the association probably not existing, and the
                // method returns before the success line.
                if (!this.labellingManager.TryDeregisterLabelAssociation(labellingSystem, address))
                {
                    Console.WriteLine("Unable to remove address " + address + " from labelling system: " + labellingSystem + ", likely doesn't exist.");
                    return;
                }

                Console.WriteLine("Called RemoveLabelAssociationCommand to remove address " + address + " from labelling system: " + labellingSystem);
            }
            catch (Exception exc)
            {
                // The message text mentions showing labels, although this handler removes an
                // association.
                Console.WriteLine("Encountered an error showing all labels received: " + exc.Message);
            }


        }
    }
}
