/*
 * Shows the owner name of a grouping master's enabled slaves on that master. Each slave's hardware
 * update makes every grouping master recompute the name and send it to its displays, and the
 * constructor does this once for a master at creation. Unlike the ownership-state controller, the
 * master never pushes values down to its slaves.
 */
using System.Linq;
using PRIRORA.GenericFunctionLib;
using PRIRORA.GenericFunctionLib.GenericFunctionLib;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice.GenericControl
{
    public class GroupedOwnerNameParameterController : OwnerNameParameterController
    {
        public GroupedOwnerNameParameterController(FunctionId functionId) :
            base(new GroupedOwnerNameFunction(functionId))
        {
            ((GroupedOwnerNameFunction)GenericFunction).UpdateMasterDisplay();
        }

        protected override bool AppliesParameterValuesViaGroupingMasterWhenMonoSlave => false;
        protected override bool AppliesValueToParameterUponAttachmentAsPrimaryStateRecaller => false;

        private sealed class GroupedOwnerNameFunction : OwnerNameGenericFunction
        {
            private const string MixedNamesText = "?";

            public GroupedOwnerNameFunction(FunctionId functionId) :
                base(functionId, CreateGrouping)
            {
            }

            private static GenericGrouping CreateGrouping(GenericFunction function)
            {
                return new NoGroupingMasterSlaveGenericGrouping(function);
            }

            public void UpdateMasterDisplay()
            {
                if (IsMaster)
                    DisplaySlaveNames();
            }

            /// <summary>
            /// Null when the owning controller is not a GroupedOwnerNameParameterController.
            /// </summary>
            private GroupedOwnerNameParameterController GroupedController
                => ((IParameterControllerFunction)this).ParameterController as GroupedOwnerNameParameterController;

            private AssignerRegularity Regularity => GenericAssignerFunction.Id.Regularity;

            protected override void UpdateHardware()
            {
                base.UpdateHardware();
                // A slave's name change can alter what each master shows, so masters are redrawn
                // after the hardware update.
                if (IsSlave)
                    RefreshGroupingMasters();
            }

            private bool IsMaster => Regularity.IsMasterRegularity();

            private void DisplaySlaveNames()
            {
                var msg = GetSlaveNames();
                GenericAssignerFunction.SendToDisplays(new TextValueEventArgs(msg));
            }

            private string GetSlaveNames()
            {
                var slaveParameterControllerFunctions =
                    ((ParameterController)GroupedController).GetSlaveParameterControllerFunctions(out var flag);
                // When the out flag is false the master shows an empty name.
                if (!flag)
                    return string.Empty;
                // Disabled slaves and null text values are dropped and duplicates are collapsed.
                // An empty string still counts as a name.
                var array = slaveParameterControllerFunctions.Cast<GroupedOwnerNameFunction>()
                    .Where(function => ((ParameterController)function.GroupedController).OutputEnabled)
                    .Select(function => function.CurrentTextValue)
                    .WhereNotNull().Select(value => value.TxtValue).Distinct().ToArray();
                // Example: names A, A, B reduce to A and B, giving "?"; A and A give A; no names
                // give an empty string.
                switch (array.Length)
                {
                    case 0:
                        return string.Empty;
                    case 1:
                        return array[0];
                    default:
                        return "?";
                }
            }

            private bool IsSlave => Regularity.IsSlaveRegularity();

            private void RefreshGroupingMasters()
            {
                ((ParameterController)GroupedController).ForAllGroupingMasterFunctions(
                    function => ((GroupedOwnerNameFunction)function).DisplaySlaveNames());
            }
        }
    }
}
