/*
 * Provides the AddLabel command, which puts a label with a given id and name into a chosen
 * labelling system of the shared LabellingManager. Execute checks the system, rejecting Unknown,
 * then the label id as a ushort, then the name, and hands a new Label to UpdateLabel.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class ViewProviderPaneEditor 
    {
        internal ViewProviderPaneEditor()
        {
            Cmd = new Cmd("AddLabel", "Add label to specified labelling system.", Execute,
                new MandatoryArgument(LabellingSystemArgument, "The labelling system to add label to"),
                new MandatoryArgument(LabelIdArgument, "The label id"),
                new MandatoryArgument(NameArgument, "The label name"));
        }

        public CmdBase Cmd
        {
            get => cmd;
            private set => cmd = value;
        }

        private void Execute( UserArgumentValues args )
        {
            try
            {
                if (!args.GetEnumValueForArgument(LabellingSystemArgument, out LabellingSystemId labellingSystemId))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                if (labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine($"{labellingSystemId.ToString()} is not a valid LabelsDatabaseSystem.");
                    return;
                }

                // The id must fit 0 to 65535; a non-number or 65536 ends the command here.
                if (!args.GetUshortValueForArgument(LabelIdArgument, out var labelId))
                {
                    Console.WriteLine("LabelId value was not sufficient.");
                    return;
                }

                if (!args.GetValueForArgument(NameArgument, out string labelName))
                {
                    Console.WriteLine("Name value was not sufficient.");
                    return;
                }

                // No result from UpdateLabel is checked, so there is no failure branch after this
                // call; only an exception stops the success line below.
                labellingManager.UpdateLabel(labellingSystemId, new Label(labelId, labelName));


                // The confirmation echoes the system, id and name in the order they were
                // validated.
                Console.WriteLine("Called AddLabelCommand with " + labellingSystemId.ToString() + ", " +
                                  labelId.ToString() + ", " + labelName);
            }
            catch (Exception e)
            {
                // Any exception, including one thrown by UpdateLabel, is reduced to its message.
                Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
            }
        }


        private const string LabellingSystemArgument = "LabellingSystem";

        private const string LabelIdArgument = "LabelId";

        private const string NameArgument = "Name";

        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        private CmdBase cmd;
    }
}
