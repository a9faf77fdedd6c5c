/*
 * Builds a console command named Assign whose handler reads ten mandatory arguments, five
 * describing a function and five describing a control. It echoes both descriptions to the console,
 * then asks the shared assigner to attach that function to that control by name. The handler is
 * static and keeps no state, so each run depends only on its own arguments.
 */
using System;
using System.Windows.Forms;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.GUI;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;

namespace Assigner
{
    /// <summary>
    /// Provides the command that assigns a function to a control.
    /// </summary>
    internal sealed class ToolbarManager
    {
        /// <summary>
        /// Constructs an instance.
        /// </summary>
        public ToolbarManager()
        {
            // Arguments are positional in this order, with the function fields first. Each name
            // string is also the lookup key used in AttachCondition, so renaming one here needs
            // the matching change there.
            cmd = new Cmd
                (
                    name: "Assign",
                    description: "Assign a function to a control",
                    handler: AttachCondition,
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

        /// <summary>
        /// Exposes the single command built in the constructor; every read returns the same
        /// instance.
        /// </summary>
        public Cmd Cmd => cmd;

        private static void AttachCondition(UserArgumentValues args)
        {
            args.GetValueForArgument("function name", out string functionName);
            args.GetEnumValueForArgument("function regularity", out AssignerRegularity functionRegularity);
            args.GetInt32ValueForArgument("function regular", out int functionRegular);
            args.GetInt32ValueForArgument("function index", out int functionIndex);
            // Function and control locations are read into different enum types,
            // AssignerFunctionLocation here and AssignerControlLocation below.
            args.GetEnumValueForArgument("function location", out AssignerFunctionLocation functionLocation);

            args.GetValueForArgument("control name", out string controlName);
            args.GetEnumValueForArgument("control regularity", out AssignerRegularity controlRegularity);
            args.GetInt32ValueForArgument("control regular", out int controlRegular);
            args.GetInt32ValueForArgument("control index", out int controlIndex);
            args.GetEnumValueForArgument("control location", out AssignerControlLocation controlLocation);

            // The echo is printed before the assignment, so the requested pair is already on the
            // console if AssignByName throws.
            Console.WriteLine();
            Console.WriteLine($"Function to assign: [{functionName} {functionRegularity} {functionRegular} {functionIndex} {functionLocation}]");
            Console.WriteLine($"Control to assign to: [{controlName} {controlRegularity} {controlRegular} {controlIndex} {controlLocation}]");
            Console.WriteLine();

            // AssignByName takes the control's five values first and the function's five second,
            // which is the reverse of the command-line order.
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(controlName, controlRegularity, controlRegular, controlIndex, controlLocation, functionName, functionRegularity, functionRegular, functionIndex, functionLocation);
        }

        private readonly Cmd cmd;
    }
}
