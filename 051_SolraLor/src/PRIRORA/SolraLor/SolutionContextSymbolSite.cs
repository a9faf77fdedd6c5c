/*
 * Registers the AddLabel command, which stores a label id and name in one labelling system. The
 * handler checks the system and refuses Unknown, reads the id as a ushort and reads the name as
 * text. It then builds a Label and passes it to the shared LabellingManager's UpdateLabel. No
 * boolean result is checked, so unless UpdateLabel throws, the confirmation line is printed.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace PRIRORA.SolraLor
{
    internal sealed class SolutionContextSymbolSite
    {
        const string LabellingSystem = "LabellingSystem";
        const string LabelId = "LabelId";
        const string Name = "Name";

        CmdBase _cmd;
        public CmdBase Cmd { get => _cmd; private set => _cmd = value; }
        readonly LabellingManager _manager = LabellingManager.Instance;

        internal SolutionContextSymbolSite()
        {
            Cmd = new Cmd("AddLabel", "Add label to specified labelling system.", AddLabelCommand,
                new MandatoryArgument(LabellingSystem, "The labelling system to add label to"),
                new MandatoryArgument(LabelId, "The label id"),
                new MandatoryArgument(Name, "The label name")
            );
        }
        private void AddLabelCommand(UserArgumentValues arguments)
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
                    Console.WriteLine("LabelId value was not sufficient.");
                    return;
                }
                // The handler applies no further check to the name once it has been read.
                if(!arguments.GetValueForArgument(Name, out string name))
                {
                    Console.WriteLine($"{Name} value was not sufficient.");
                    return;
                }

                // The new Label is built from the id and name. An exception from UpdateLabel skips
                // the confirmation and is handled by the catch below.
                _manager.UpdateLabel(labellingSystemId, new Label(labelId, name));
                Console.WriteLine($"Called {nameof(AddLabelCommand)} with {labellingSystemId.ToString()}, {labelId.ToString()}, {name}");
            }
            catch(Exception ex)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + ex.Message);
            }


        }

    }
}
