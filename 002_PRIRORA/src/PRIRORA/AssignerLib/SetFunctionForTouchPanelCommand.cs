/*
 * Defines the Assign console command, which takes ten mandatory arguments describing a function
 * and a control, parses them, echoes both back, and asks the shared assigner to bind that function
 * to that control by name. The constructor declares the arguments once, and Assign is the static
 * handler the command calls with the user's values.
 */
using System;

using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    sealed class SetFunctionForTouchPanelCommand
    {
        readonly Cmd cmd;

        public SetFunctionForTouchPanelCommand()
        {
            // The command takes ten arguments: the function's five first, then the control's five.
            // These names are the keys that Assign reads back, so renaming one here means changing
            // the matching string there as well.
            cmd = new Cmd(
                "Assign", "Assign a function to a control", Assign,
                new MandatoryArgument("function name",
                                      "Function name"),
                new MandatoryArgument("function regularity",
                                      "Function regularity"),
                new MandatoryArgument("function regular",
                                      "Function regular"),
                new MandatoryArgument("function index",
                                      "Function index"),
                new MandatoryArgument("function location",
                                      "Function location"),
                new MandatoryArgument("control name",
                                      "Control name"),
                new MandatoryArgument("control regularity",
                                      "Control regularity"),
                new MandatoryArgument("control regular",
                                      "Control regular"),
                new MandatoryArgument("control index",
                                      "Control index"),
                new MandatoryArgument("control location",
                                      "Control location"));
        }

        public Cmd Cmd
        {
            get { return cmd; }
        }

        static void Assign(PRIRORA.CmdInterp.UserArgumentValues args)
        {
            // Each parse result is combined with &=, which does not short-circuit, so every
            // argument is still read after an earlier one fails, and parsed stays true only if all
            // ten succeed.
            bool parsed = args.GetValueForArgument("function name",
                                                out string functionValue);

            parsed &= args.GetEnumValueForArgument("function regularity",
                                                    out AssignerRegularity functionRegularity);

            parsed &= args.GetInt32ValueForArgument("function regular",
                                                     out int functionRegular);

            parsed &= args.GetInt32ValueForArgument("function index",
                                                     out int functionIndex);

            parsed &= args.GetEnumValueForArgument("function location",
                                                    out AssignerFunctionLocation functionLocation);

            parsed &= args.GetValueForArgument("control name",
                                                out string controlName);

            parsed &= args.GetEnumValueForArgument("control regularity",
                                                    out AssignerRegularity controlRegularity);

            parsed &= args.GetInt32ValueForArgument("control regular",
                                                     out int controlRegular);

            parsed &= args.GetInt32ValueForArgument("control index",
                                                     out int controlIndex);

            parsed &= args.GetEnumValueForArgument("control location",
                                                    out AssignerControlLocation controlLocation);

            // Any failed parse stops the command before anything is printed or assigned, and the
            // message does not say which argument failed.
            if (!parsed)
            {
                Console.WriteLine("One or more argument values could not be parsed.");
                return;
            }

            Console.WriteLine();

            // Both lines echo the parsed values in argument order, so the user can check them
            // before the assignment runs.
            Console.WriteLine("Function to assign: [{0} {1} {2} {3} {4}]", functionValue, functionRegularity, functionRegular, functionIndex, functionLocation);

            Console.WriteLine("Control to assign to: [{0} {1} {2} {3} {4}]", controlName, controlRegularity, controlRegular, controlIndex, controlLocation);

            Console.WriteLine();

            // The shared assigner gets the control's five values first and then the function's
            // five, the reverse of the order in which the command takes its arguments.
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(controlName, controlRegularity, controlRegular, controlIndex, controlLocation, functionValue, functionRegularity, functionRegular, functionIndex, functionLocation);
        }
    }
}
