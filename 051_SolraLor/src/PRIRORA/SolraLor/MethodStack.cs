/*
 * Defines the AddLabel console command, which gives a label id a name within one labelling system
 * of the LabellingManager singleton. The constructor builds the command once and stores it for the
 * Cmd property. JoinComponent checks the system, the label id and the name in that order, stopping
 * with a console message at the first that fails. It then passes a new Label to UpdateLabel.
 * Exceptions are caught and only their message is printed.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace PRIRORA.SolraLor
    {
    /// <summary>
    /// Add SolraLor label command class.
    /// </summary>
    internal sealed class MethodStack
        {
        /// <summary />
        private const string rootVersion = "LabellingSystem";

        /// <summary />
        private const string rootKeywords = "LabelId";

        /// <summary />
        private const string generatorCache = "Name";

        /// <summary />
        private PRIRORA.CmdInterp.CmdBase valuesID;

        /// <summary />
        private readonly LabellingManager optionsMap = LabellingManager.Instance;

        /// <summary>
        /// To create AddLabelCommand instance.
        /// </summary>
        internal MethodStack()
            {
            // The handler reads the arguments by name, so the three constant names must match
            // those registered here.
            Cmd = new Cmd("AddLabel", "Add label to specified labelling system.",
                          new CmdArgsDelegate(JoinComponent), new MandatoryArgument(rootVersion, "The labelling system to add label to"),
                          new MandatoryArgument(rootKeywords, "The label id"),
                          new MandatoryArgument(generatorCache, "The label name"));
            }

        /// <summary>
        /// AddLabelCommand Cmd.
        /// </summary>
        public CmdBase Cmd
            {
            get
                {
                return valuesID;
                }
            private set
                {
                valuesID = value;
                }
            }

        /// <summary>
        /// CmdArgsDelegate for CLI argument handler.
        /// </summary>
        /// <param name="values"  />
        private void JoinComponent(UserArgumentValues values)
            {
            // parse args
            try
                {
                LabellingSystemId labellingSystemId;
                // The system text must parse as a LabellingSystemId value.
                if (!values.GetEnumValueForArgument(rootVersion, out labellingSystemId))
                    {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                    }

                // None is rejected even though it parses.
                if (labellingSystemId == LabellingSystemId.None)
                    {
                    Console.WriteLine(labellingSystemId + " is not a valid LabelsDatabaseSystem.");
                    return;
                    }

                ushort labelId;
                // The id must fit a ushort, 0 to 65535, or the command stops.
                if (!values.GetUshortValueForArgument(rootKeywords, out labelId))
                    {
                    Console.WriteLine("LabelId value was not sufficient.");
                    return;
                    }

                string labelName;
                if (!values.GetValueForArgument(generatorCache, out labelName))
                    {
                    Console.WriteLine(generatorCache + " value was not sufficient.");
                    return;
                    }

                // No result is checked from UpdateLabel, so the confirmation below prints whenever
                // the call does not throw.
                optionsMap.UpdateLabel(labellingSystemId, new Label(labelId, labelName));

                Console.WriteLine("Called AddLabelCommand with " + labellingSystemId + ", " + labelId + ", " +
                                  labelName);
                }
            catch (Exception e)
                {
                // Any exception from parsing or the update is reduced to its message on the
                // console.
                Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
                }
            }
        }
    }
