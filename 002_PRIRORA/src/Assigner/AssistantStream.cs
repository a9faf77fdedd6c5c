/*
 * Defines an interactive "Assign" command that takes ten mandatory arguments, five describing a
 * function and five describing a control, and binds the function to the control. The constructor
 * registers SplitClient as the handler. When the command runs, SplitClient parses each value into
 * a string, enum or Int32, echoes both descriptions to the console, and passes them to the shared
 * assigner instance. Values are looked up by name, so the argument names declared in the
 * constructor must match the strings that SplitClient reads.
 */
namespace Assigner
{
    using System;

    using PRIRORA.CmdInterp;
    using PRIRORA.NetworkTypes;

    internal sealed class AssistantStream
    {
        private readonly Cmd cmd;

        public AssistantStream()
        {
            // The argument names are the keys SplitClient looks up, so renaming one without the
            // other makes that lookup fail. The order is function first, then control, each given
            // as name, regularity, regular, index and location.
            cmd = new Cmd("Assign", "Assign a function to a control", SplitClient,

                                          new MandatoryArgument("function name", "Function name"),

                                          new MandatoryArgument("function regularity", "Function regularity"),

                                          new MandatoryArgument("function regular", "Function regular"),

                                          new MandatoryArgument("function index", "Function index"),

                                          new MandatoryArgument("function location", "Function location"),

                                          new MandatoryArgument("control name", "Control name"),

                                          new MandatoryArgument("control regularity", "Control regularity"),

                                          new MandatoryArgument("control regular", "Control regular"),

                                          new MandatoryArgument("control index", "Control index"),

                                          new MandatoryArgument("control location", "Control location"));
        }

        /// <summary>
        /// Exposes the built command so that a caller can register it with the interpreter.
        /// </summary>
        public Cmd Cmd => cmd;

        /// <summary> Splits the client. </summary>
        /// <param name="values"> The values provided by the user for the individual switches. </param>
        private static void SplitClient(UserArgumentValues values)
        {
            // The returned success flags are combined and checked. The arguments are mandatory, so the
            // interpreter is expected to supply them all before this handler runs.
            bool parsed = values.GetValueForArgument("function name", out string functionName);

            // The &= operator does not short-circuit, so every lookup runs even after an earlier
            // one has failed.
            parsed &= values.GetEnumValueForArgument("function regularity", out AssignerRegularity functionRegularity);

            parsed &= values.GetInt32ValueForArgument("function regular", out int functionRegular);

            parsed &= values.GetInt32ValueForArgument("function index", out int functionIndex);

            parsed &= values.GetEnumValueForArgument("function location", out AssignerFunctionLocation functionLocation);

            parsed &= values.GetValueForArgument("control name", out string controlName);

            parsed &= values.GetEnumValueForArgument("control regularity", out AssignerRegularity controlRegularity);

            parsed &= values.GetInt32ValueForArgument("control regular", out int controlRegular);

            parsed &= values.GetInt32ValueForArgument("control index", out int controlIndex);

            parsed &= values.GetEnumValueForArgument("control location", out AssignerControlLocation controlLocation);

            // If any one value fails to parse, only the error line is printed and no assignment is
            // made.
            if (!parsed)
            {
                Console.WriteLine(@"One or more argument values could not be parsed.");
                return;
            }

            Console.WriteLine();

            Console.WriteLine(@"Function to assign: [{0} {1} {2} {3} {4}]", functionName, functionRegularity
                              , functionRegular, functionIndex, functionLocation);

            Console.WriteLine(@"Control to assign to: [{0} {1} {2} {3} {4}]", controlName, controlRegularity
                              , controlRegular, controlIndex, controlLocation);

            Console.WriteLine();

            // AssignByName takes the control's five values first and the function's five second,
            // which is the reverse of the command-line order. The groups are therefore swapped
            // here.
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(controlName, controlRegularity, controlRegular, controlIndex
                                              , controlLocation, functionName, functionRegularity, functionRegular
                                              , functionIndex, functionLocation);
        }
    }
}
