/*
 * Defines an "AddLabel" console command that stores a label, made of an id and a name, in a
 * labelling system through the shared manager's UpdateLabel. The command is built once in the
 * constructor and exposed through Cmd. The handler checks the system, the id and the name in that
 * order, and on the first failure it prints a reason and returns.
 */
namespace SolraLor
{
    using System;
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Labelling;

    /// <remarks>Intended to be thread-confined.</remarks>
    internal sealed class TemplateLoaderDirectoryManager
    {
        private const string LabellingSystemArgument = "LabellingSystem";
        private const string LabelIdArgument = "LabelId";
        private const string NameArgument = "Name";
        
        /// <summary>
        /// The shared singleton, so labels stored here are visible to the association and test-data
        /// commands.
        /// </summary>
        private readonly LabellingManager labellingManager = LabellingManager.Instance;
        private CmdBase cmd;

        internal TemplateLoaderDirectoryManager()
        {
            Cmd = new Cmd
            (
                "AddLabel",
                "Add label to specified labelling system.",
                this.AddLabel,
                new MandatoryArgument(LabellingSystemArgument, "The labelling system to add label to", Array.Empty<object>()),
                new MandatoryArgument(LabelIdArgument, "The label id", Array.Empty<object>()),
                new MandatoryArgument(NameArgument, "The label name", Array.Empty<object>())
            );
        }

        public CmdBase Cmd
        {
            get
            {
                return cmd;
            }

            private set
            {
                cmd = value;
            }
        }

        private void AddLabel(UserArgumentValues arguments)
        {
            try
            {
                LabellingSystemId labellingSystem;
                if (!arguments.GetEnumValueForArgument(TemplateLoaderDirectoryManager.LabellingSystemArgument, out labellingSystem))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                // None parses as an enum value but is not a usable system, so it is rejected here.
                if (labellingSystem == LabellingSystemId.None)
                {
                    Console.WriteLine(labellingSystem + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                ushort labelId;
                // Any ushort is accepted, including 0; the value is not range-checked beyond what
                // the type allows.
                if (!arguments.GetUshortValueForArgument(TemplateLoaderDirectoryManager.LabelIdArgument, out labelId))
                {
                    Console.WriteLine("LabelId value was not sufficient.");
                    return;
                }

                string labelName;
                if (!arguments.GetValueForArgument(TemplateLoaderDirectoryManager.NameArgument, out labelName))
                {
                    Console.WriteLine(labelName + " value was not sufficient.");
                    return;
                }

                // Stored through UpdateLabel; the handler then echoes the system, id and name it
                // used.
                labellingManager.UpdateLabel(labellingSystem, new Label(labelId, labelName));
                
                Console.WriteLine("Called AddLabelCommand with " + labellingSystem + ", " + labelId + ", " + labelName);
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
            }
        }
    }
}
