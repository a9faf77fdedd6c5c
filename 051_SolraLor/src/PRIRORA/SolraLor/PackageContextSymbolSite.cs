/*
 * Registers the RemoveLabel command, which asks the shared LabellingManager to deregister one
 * label id from one labelling system. Before the manager is called, the system must parse and must
 * not be Unknown, and the id must read as a ushort.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace PRIRORA.SolraLor
{
    internal sealed class PackageContextSymbolSite
    {
        const string LabellingSystem = "LabellingSystem";
        /// <summary>
        /// These argument names are shared between the argument declarations and the lookups in the
        /// handler.
        /// </summary>
        const string LabelId = "LabelId";

        CmdBase _cmd;
        public CmdBase Cmd { get => _cmd; private set => _cmd = value; }
        readonly LabellingManager _manager = LabellingManager.Instance;

        internal PackageContextSymbolSite()
        {
            Cmd = new Cmd("RemoveLabel", "Remove label from specified labelling system.", RemoveLabelCommand,
                new MandatoryArgument(LabellingSystem, "The labelling system to remove label from"),
                new MandatoryArgument(LabelId, "The label id")
            );
        }
        /// <summary>
        /// Every step sits inside the try block, so an exception from reading arguments or from the
        /// manager is printed as a message rather than thrown to the caller.
        /// </summary>
        private void RemoveLabelCommand(UserArgumentValues arguments)
        {
            try
            {
                if(!arguments.GetEnumValueForArgument(LabellingSystem, out LabellingSystemId labellingSystemId))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }
                if(labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine($"{labellingSystemId} is not a valid LabelsDatabaseSystem.");
                    return;
                }
                if(!arguments.GetUshortValueForArgument(LabelId, out ushort labelId))
                {
                    Console.WriteLine($"{LabelId} value was not able to convert to ushort.");
                    return;
                }

                // Unlike the checks above, a failed removal does not return. The failure message
                // is printed, and then the 'Called' confirmation line is printed as well.
                if(!_manager.TryDeregisterLabel(labellingSystemId, labelId))
                {
                    Console.WriteLine($"Unable to remove label {labelId}, probably does not exist.");
                }
                Console.WriteLine($"Called {nameof(RemoveLabelCommand)} with {labellingSystemId.ToString()}, {labelId.ToString()}");
            }
            catch(Exception ex)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + ex.Message);
            }


        }

    }
}
