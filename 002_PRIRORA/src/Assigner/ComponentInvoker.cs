/*
 * Defines an "Assign" command whose ten mandatory arguments describe a function and then a
 * control, each by name, regularity, regular, index and location. When the command runs, Assign
 * reads the ten values back by their argument names and prints both descriptions. It then hands
 * them to the shared assigner instance to bind the function to the control.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;

namespace Assigner {
    internal sealed class ComponentInvoker {
        private readonly Cmd cmd;
        public ComponentInvoker() {
            // The quoted argument names here must match the strings Assign uses to read the values
            // back, because each value is looked up by name.
            cmd = new Cmd("Assign", "Assign a function to a control",
                Assign,
                new MandatoryArgument("function name", "Function name"),
                new MandatoryArgument("function regularity", "Function regularity"),
                new MandatoryArgument("function regular", "Function regular"),
                new MandatoryArgument("function index", "Function index"),
                new MandatoryArgument("function location", "Function location"),
                new MandatoryArgument("control name", "Control name"),
                new MandatoryArgument("control regularity", "Control regularity"),
                new MandatoryArgument("control regular", "Control regular"),
                new MandatoryArgument("control index", "Control index"),
                new MandatoryArgument("control location", "Control location")
            );
        }

        public Cmd Cmd {
            get { return cmd; }
        }

        /// <summary>
        /// Runs when the command is invoked, with the values the user supplied for the arguments
        /// declared in the constructor.
        /// </summary>
        private static void Assign(UserArgumentValues args) {
            args.GetValueForArgument("function name", out string functionName);
            args.GetEnumValueForArgument("function regularity", out AssignerRegularity functionRegularity);
            args.GetInt32ValueForArgument("function regular", out int functionRegular);
            args.GetInt32ValueForArgument("function index", out int functionIndex);
            args.GetEnumValueForArgument("function location", out AssignerFunctionLocation functionLocation);

            args.GetValueForArgument("control name", out string controlName);
            args.GetEnumValueForArgument("control regularity", out AssignerRegularity controlRegularity);
            args.GetInt32ValueForArgument("control regular", out int controlRegular);
            args.GetInt32ValueForArgument("control index", out int controlIndex);
            args.GetEnumValueForArgument("control location", out AssignerControlLocation controlLocation);

            Console.WriteLine();
            Console.WriteLine($"Function to assign: [{functionName} {functionRegularity} {functionRegular} {functionIndex} {functionLocation}]");
            Console.WriteLine($"Control to assign to: [{controlName} {controlRegularity} {controlRegular} {controlIndex} {controlLocation}]");
            Console.WriteLine();

            // AssignByName takes the control fields first and the function fields second, which is
            // the reverse of the order in which the command declares them.
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(controlName, controlRegularity, controlRegular, controlIndex, controlLocation, functionName, functionRegularity,
                functionRegular, functionIndex, functionLocation);
        }
    }
}
