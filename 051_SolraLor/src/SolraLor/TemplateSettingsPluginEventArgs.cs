/*
 * Builds the AddLabel command, which puts a label made of an id and a name into one labelling
 * system of the shared labelling manager through its UpdateLabel call. The constructor binds
 * Execute and three mandatory arguments into the Cmd property. Execute validates the system, the
 * id and the name in turn before making the call.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class TemplateSettingsPluginEventArgs
    {
        private const string LabellingSystemArgument = "LabellingSystem";
        private const string LabelIdArgument = "LabelId";
        private const string NameArgument = "Name";

        /// <summary>
        /// Singleton manager shared with the other label commands; labels set here are listed by
        /// ShowAllLabels.
        /// </summary>
        private readonly LabellingManager labellingManager = LabellingManager.Instance;
        private CmdBase cmd;

        internal TemplateSettingsPluginEventArgs()
        {
            Cmd = new Cmd
            (
                "AddLabel", "Add label to specified labelling system.",
                Execute,
                new MandatoryArgument(LabellingSystemArgument,"The labelling system to add label to"),
                new MandatoryArgument(LabelIdArgument, "The label id"),
                new MandatoryArgument(NameArgument, "The label name")
            );
        }
        
        public CmdBase Cmd {
            get => cmd;
            private set => cmd = value;
        }

        private void Execute(UserArgumentValues arguments)
        {
            try
            {
                if (!arguments.GetEnumValueForArgument(
                    LabellingSystemArgument, out LabellingSystemId labellingSystemId))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                // Unknown is treated as invalid and stops the run.
                if (labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine($"{labellingSystemId.ToString()} is not a valid LabelsDatabaseSystem.");
                    return;
                }

                // The id must convert to a ushort, from 0 to 65535.
                if (!arguments.GetUshortValueForArgument(LabelIdArgument, out var labelId))
                {
                    Console.WriteLine("LabelId value was not sufficient.");
                    return;
                }

                // The name is taken as raw text with no further checks beyond being present.
                if (!arguments.GetValueForArgument(NameArgument, out var name))
                {
                    Console.WriteLine(NameArgument + " value was not sufficient.");
                    return;
                }

                // UpdateLabel returns nothing here, so success is assumed and the confirmation
                // prints unless an exception is thrown.
                labellingManager.UpdateLabel(labellingSystemId, new Label(labelId, name));

                Console.WriteLine("Called AddLabelCommand with " + labellingSystemId.ToString() + ", " + labelId.ToString() + ", " + name);
            }
            catch (Exception e)
            {
                // Any exception from the update is printed with its message.
                Console.WriteLine(
                    "Encountered an error showing all labels received: " + e.Message);
            }
        }
    }
}
