/*
 * Builds the AddTestData console command, which reads a labelling system and a label count from
 * the user's arguments and checks both. It then passes them to the shared LabellingManager
 * instance, which generates the test data. The constructor wires the handler into the command, so
 * the handler runs only when the command interpreter invokes it with parsed arguments.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace PRIRORA.SolraLor
{
    internal sealed class AddTestDataCommand
    {
        /// <summary>
        /// These argument names are used both when declaring the arguments and when reading their
        /// values back, so the two uses must stay in sync.
        /// </summary>
        const string LabellingSystem = "LabellingSystem";
        const string LabelCount = "LabelCount";

        CmdBase _cmd;
        public CmdBase Cmd { get => _cmd; private set => _cmd = value; }
        readonly LabellingManager _manager = LabellingManager.Instance;

        internal AddTestDataCommand()
        {
            Cmd = new Cmd("AddTestData", "Add labelling test data to specified labelling system.", AddTestData,
                new MandatoryArgument(LabellingSystem, "The labelling system to add label to"),
                new MandatoryArgument(LabelCount, "The amount of labels an associations to create")
            );
        }
        private void AddTestData(UserArgumentValues arguments)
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
                // A count of zero fails the count >= 1 test, and any value the ushort read rejects
                // also lands here.
                if(!(arguments.GetUshortValueForArgument(LabelCount, out ushort count) && count >= 1))
                {
                    Console.WriteLine("LabelCount value was not sufficient.");
                    return;
                }

                _manager.AddTestData(labellingSystemId, count);
                Console.WriteLine($"Called {nameof(AddTestData)} with {labellingSystemId.ToString()}, {count.ToString()}.");
            }
            catch(Exception ex)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + ex.Message);
            }


        }

    }
}
