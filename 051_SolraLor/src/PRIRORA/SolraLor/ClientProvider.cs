/*
 * Registers an AddLabel console command that parses a labelling system, a label id and a name,
 * then stores the resulting Label through LabellingManager.UpdateLabel. Validation follows the
 * argument order and stops at the first failure with a console message. None is rejected even
 * though it parses. Any exception from parsing or updating is caught inside the handler and
 * printed.
 */
namespace PRIRORA.SolraLor
{
    using System;
    using CmdInterp;
    using Labelling;

    internal sealed class ClientProvider
    {
        private readonly LabellingManager _labellingManager = LabellingManager.Instance;
        private CmdBase _cmd;
        private const string ArgLabellingSystem = "LabellingSystem";
        private const string ArgLabelId = "LabelId";
        private const string ArgName = "Name";

        internal ClientProvider()
        {
            // The handler looks up each argument by name, using these same constants.
            Cmd = new Cmd(
                "AddLabel",
                "Add label to specified labelling system.",
                PerformAddLabelCommand,
                new MandatoryArgument(ArgLabellingSystem, "The labelling system to add label to"),
                new MandatoryArgument(ArgLabelId, "The label id"),
                new MandatoryArgument(ArgName, "The label name"));

        }

        public CmdBase Cmd
        {
            get { return _cmd; }
            private set
            {
                _cmd = value;
            }
        }
        private void PerformAddLabelCommand(UserArgumentValues prompts)
        {
            try
            {
                LabellingSystemId system;
                if (!prompts.GetEnumValueForArgument(ArgLabellingSystem, out system))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }
                if (system == LabellingSystemId.None)
                {
                    Console.WriteLine(system + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                ushort labelId;
                // Unlike the test-data count, this value has no lower bound, so label id 0 is
                // accepted.
                if (!prompts.GetUshortValueForArgument(ArgLabelId, out labelId))
                {
                    Console.WriteLine("LabelId value was not sufficient.");
                    return;
                }

                string name;
                // The name is taken as the raw string, with no check on length or content.
                if (!prompts.GetValueForArgument(ArgName, out name))
                {
                    Console.WriteLine(ArgName + " value was not sufficient.");
                    return;
                }

                // The id and name are wrapped in a new Label. Whether an existing label with the
                // same id gets replaced is decided by UpdateLabel.
                _labellingManager.UpdateLabel(system, new Label(labelId, name));

                Console.WriteLine("Called AddLabelCommand with " + system + ", " + labelId + ", " + name);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + ex.Message);
            }
        }

    }
}
