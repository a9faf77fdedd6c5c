/*
 * Defines the RemoveLabel console command, which deletes a label id from one labelling system of
 * the LabellingManager singleton. The constructor builds the command once for the Cmd property.
 * Run parses the system and the label id and stops with a console message if either is unusable;
 * otherwise it asks the manager to deregister the label. Exceptions are caught, and only their
 * message is printed.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace PRIRORA.SolraLor
    {
    /// <summary>
    /// Remove SolraLor label command class.
    /// </summary>
    internal sealed class RemoveLabelCommand
        {
        /// <summary />
        private const string LabellingSystemArgName = "LabellingSystem";

        /// <summary />
        private const string LabelIdArgName = "LabelId";

        /// <summary />
        private PRIRORA.CmdInterp.CmdBase command;

        /// <summary />
        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        /// <summary>
        /// To create RemoveLabelCommand instance.
        /// </summary>
        internal RemoveLabelCommand()
            {
            // Two mandatory arguments, which Run reads back by the same constant names.
            Cmd = new Cmd("RemoveLabel", "Remove label from specified labelling system.",
                          new CmdArgsDelegate(Run), new MandatoryArgument(LabellingSystemArgName, "The labelling system to remove label from"),
                          new MandatoryArgument(LabelIdArgName, "The label id"));
            }

        /// <summary>
        /// RemoveLabelCommand Cmd.
        /// </summary>
        public CmdBase Cmd
            {
            get
                {
                return command;
                }
            private set
                {
                command = value;
                }
            }

        /// <summary>
        /// CmdArgsDelegate for CLI argument handler.
        /// </summary>
        /// <param name="values"  />
        private void Run(UserArgumentValues values)
            {
            // parse args
            try
                {
                LabellingSystemId labellingSystemId;
                if (!values.GetEnumValueForArgument(LabellingSystemArgName, out labellingSystemId))
                    {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                    }

                // Only Unknown is refused at this point; any other parsed value, None included,
                // goes on to the manager.
                if (labellingSystemId == LabellingSystemId.Unknown)
                    {
                    Console.WriteLine(labellingSystemId + " is not a valid LabelsDatabaseSystem.");
                    return;
                    }

                ushort labelId;
                // Values outside 0 to 65535 fail conversion and stop the command.
                if (!values.GetUshortValueForArgument(LabelIdArgName, out labelId))
                    {
                    Console.WriteLine("LabelId value was not able to convert to ushort.");
                    return;
                    }

                // A false result only adds a warning and execution continues, so for a missing
                // label both this message and the confirmation line print.
                if (!labellingManager.TryDeregisterLabel(labellingSystemId, labelId))
                    Console.WriteLine($"Unable to remove label {labelId}, probably does not exist.");

                Console.WriteLine("Called RemoveLabelCommand with " + labellingSystemId + ", " + labelId);
                }
            catch (Exception e)
                {
                // Any exception from parsing or deregistration ends here with only its message
                // printed.
                Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
                }
            }
        }
    }
