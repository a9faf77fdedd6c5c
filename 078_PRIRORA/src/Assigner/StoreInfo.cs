/*
 * Defines the Assign command, which takes ten mandatory arguments describing a function and a
 * control. It asks the shared assigner to assign the function to the control by name. The Cmd is
 * built once in the constructor. When the command runs, JoinPlugin reads each value, echoes both
 * descriptions to the console and then calls AssignByName.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;

namespace PRIRORA.Assigner
{
    internal sealed class StoreInfo
    {
        private readonly Cmd cmd;

        public StoreInfo()
        {
            // The function's arguments come first, then the control's, each given as name,
            // regularity, regular, index and location.
            this.cmd = new Cmd(
                "Assign",
                "Assign a function to a control",
                JoinPlugin,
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

        public Cmd Cmd
        {
            get { return this.cmd; }
        }

        private static void JoinPlugin(UserArgumentValues userArgs)
        {
            // The bool results of the Get calls are not checked. Each value is read under the same
            // name it was declared with in the constructor, so renaming one side alone breaks the
            // lookup.
            string functionName;
            userArgs.GetValueForArgument("function name", out functionName);
            AssignerRegularity functionRegularity;
            userArgs.GetEnumValueForArgument("function regularity", out functionRegularity);
            int functionRegular;
            userArgs.GetInt32ValueForArgument("function regular", out functionRegular);
            int functionIndex;
            userArgs.GetInt32ValueForArgument("function index", out functionIndex);
            AssignerFunctionLocation functionLocation;
            userArgs.GetEnumValueForArgument("function location", out functionLocation);
            string controlName;
            userArgs.GetValueForArgument("control name", out controlName);
            AssignerRegularity controlRegularity;
            userArgs.GetEnumValueForArgument("control regularity", out controlRegularity);
            int controlRegular;
            userArgs.GetInt32ValueForArgument("control regular", out controlRegular);
            int controlIndex;
            userArgs.GetInt32ValueForArgument("control index", out controlIndex);
            AssignerControlLocation controlLocation;
            userArgs.GetEnumValueForArgument("control location", out controlLocation);

            Console.WriteLine();
            // Both tuples are echoed before the call, so the user sees what was parsed even if the
            // assignment then fails.
            Console.WriteLine(
                "Function to assign: [{0} {1} {2} {3} {4}]",
                functionName, functionRegularity, functionRegular, functionIndex, functionLocation);
            Console.WriteLine(
                "Control to assign to: [{0} {1} {2} {3} {4}]",
                controlName, controlRegularity, controlRegular, controlIndex, controlLocation);
            Console.WriteLine();

            // AssignByName takes the control's five values before the function's, the reverse of
            // the command-line order, so keep both groups in this order when editing.
            AssignerLib.Assigner.TheAssigner.AssignByName(
                controlName, controlRegularity, controlRegular, controlIndex, controlLocation,
                functionName, functionRegularity, functionRegular, functionIndex, functionLocation);
        }
    }
}
