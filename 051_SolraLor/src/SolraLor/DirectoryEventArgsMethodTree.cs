/*
 * Defines the AddLabel console command, which reads a labelling system, a ushort label id and a
 * name from mandatory arguments and stores a Label with that id and name in the shared
 * LabellingManager. The None system is refused even though it parses as an enum value. Each failed
 * argument check prints a message and returns early, and an exception thrown inside the handler is
 * caught and printed.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class DirectoryEventArgsMethodTree
    {
        internal DirectoryEventArgsMethodTree()
        {
            Cmd = new Cmd(
            "AddLabel",
            "Add label to specified labelling system.",
            AddLabel,
            new MandatoryArgument(LabellingSystemArgument, "The labelling system to add label to"),
            new MandatoryArgument(LabelIdArgument, "The label id"),
            new MandatoryArgument(NameArgument, "The label name"));
        }


        public CmdBase Cmd
        {
            get { return cmd; }
            private set { this.cmd = value; }
        }


        private void AddLabel(UserArgumentValues args)
        {
            try
            {
                LabellingSystemId labellingSystem;

                if (!args.GetEnumValueForArgument<LabellingSystemId>(LabellingSystemArgument, out labellingSystem))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                // None passes the enum parse above but is rejected as a target for new labels.
                if (labellingSystem == LabellingSystemId.None)
                {
                    Console.WriteLine(labellingSystem.ToString() + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                ushort labelId;

                if (!args.GetUshortValueForArgument(LabelIdArgument, out labelId))
                {
                    Console.WriteLine("LabelId value was not sufficient.");
                    return;
                }

                string name;
                if (!args.GetValueForArgument(NameArgument, out name))
                {
                    Console.WriteLine(name + " value was not sufficient.");
                    return;
                }

                // UpdateLabel gives no result here, so unlike AddLabelAssociation there is no
                // failure branch, and the success line prints whenever the call does not throw.
                labellingManager.UpdateLabel(labellingSystem, new Label(labelId, name));

                Console.WriteLine("Called AddLabelCommand with " + labellingSystem.ToString() + ", " + labelId.ToString() + ", " + name);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + ex.Message);
            }
        }


        private const string LabellingSystemArgument = "LabellingSystem";
        private const string LabelIdArgument = "LabelId";
        private const string NameArgument = "Name";
        /// <summary>
        /// Taken from the singleton at construction, so every instance shares one manager.
        /// </summary>
        private readonly LabellingManager labellingManager = LabellingManager.Instance;
        private CmdBase cmd;
    }
}
