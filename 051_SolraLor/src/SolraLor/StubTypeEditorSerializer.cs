/*
 * Provides an AddLabelAssociation console command that links a parsed Address to a label id within
 * a labelling system through the shared LabellingManager. The checks run in a fixed order: system,
 * then address text, then address parse, then ushort label id. The first failure prints a message
 * and returns. Unlike AddLabel, this command checks the manager's return value and reports a
 * refused registration instead of confirming it. The command is built once in the constructor.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.CmdInterp;
using System;

namespace SolraLor
{
    internal sealed class StubTypeEditorSerializer
    {
        private const string LabellingSystemArgument = "LabellingSystem";
        private const string LabelIdArgument = "LabelId";
        private const string AddressArgument = "Address";

        /// <summary>
        /// Taken from LabellingManager.Instance, so this association is registered with the same
        /// manager that AddLabel updates.
        /// </summary>
        private readonly LabellingManager labellingManager
            = LabellingManager.Instance;

        private CmdBase cmd;

        internal StubTypeEditorSerializer()
        {
            Cmd = new Cmd
            (
                Verb: "AddLabelAssociation",
                Description: "Add label association to specified labelling system.",
                CmdAction: this.AddLabelAssociation,
                Arguments: new Argument[] 
                    {
                        new MandatoryArgument(LabellingSystemArgument, "The labelling system to add label to" ),
                        new MandatoryArgument(AddressArgument, "The associated SolraLor Address" ),
                        new MandatoryArgument(LabelIdArgument, "The label id"  )
                    }
            );
        }

        public CmdBase Cmd
        {
            get => cmd;
            private set => cmd = value;
        }

        private void AddLabelAssociation(UserArgumentValues arguments)
        {
            try
            {
                if (!arguments.GetEnumValueForArgument(StubTypeEditorSerializer.LabellingSystemArgument, out LabellingSystemId labellingSystem))
                {
                    Console.WriteLine($"{StubTypeEditorSerializer.LabellingSystemArgument} value was not sufficient.");
                    return;
                }

                // None is rejected even though it parses, so every registration names a real
                // system.
                if (labellingSystem == LabellingSystemId.None)
                {
                    Console.WriteLine($"{labellingSystem} is not a valid {nameof(LabelsDatabaseSystem)}.");
                    return;
                }

                if (!arguments.GetValueForArgument(StubTypeEditorSerializer.AddressArgument, out var addressText))
                {
                    Console.WriteLine($"{StubTypeEditorSerializer.AddressArgument} value was not sufficient.");
                    return;
                }

                // The text is read first and parsed as a separate step, so a missing argument and
                // a badly formed address give different messages.
                if (!Address.TryParse(addressText, out var address))
                {
                    Console.WriteLine($"Unable to resolve '{addressText}' as address.");
                    return;
                }

                // Read after the address, so a bad address is reported before a bad id even when
                // both are wrong.
                if (!arguments.GetUshortValueForArgument(StubTypeEditorSerializer.LabelIdArgument, out var labelId))
                {
                    Console.WriteLine($"{StubTypeEditorSerializer.LabelIdArgument} value was not able to convert to ushort.");
                    return;
                }

                // A false result prints a failure that names the address text and ends the
                // command, so the confirmation line only follows a successful registration.
                if (!this.labellingManager.TryRegisterLabelAssociation(
                    labellingSystem,
                    new LabelAssociation(address, labelId)))
                {
                    Console.WriteLine($"Failed to Register Label Association with '{addressText}' as address.");
                    return;
                }

                Console.WriteLine($"Called AddLabelAssociationCommand with {labellingSystem.ToString()}, {labelId.ToString()}, {addressText}");
            }
            catch (Exception exception)
            {
                Console.WriteLine($"Encountered an error showing all labels received: {exception.Message}");
            }
        }
    }
}
