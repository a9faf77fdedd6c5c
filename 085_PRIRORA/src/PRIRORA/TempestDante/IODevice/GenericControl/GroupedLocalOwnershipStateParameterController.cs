/*
 * Couples ownership switches across a master/slave grouping. A master's value change toggles every
 * enabled slave. A slave's hardware update makes each grouping master recompute and force-display
 * whether all enabled slaves are set. Storage and grouping use NoGenericStorage and
 * NoGroupingMasterSlaveGenericGrouping, and both apply-through-master flags are off. The
 * constructor refreshes a master's display once so it starts in step with its slaves.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.GenericFunctionLib;
using PRIRORA.GenericFunctionLib.GenericFunctionLib;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice.GenericControl
{
    public class GroupedLocalOwnershipStateParameterController : LocalOwnershipStateParameterController
    {
        public GroupedLocalOwnershipStateParameterController(FunctionId functionId,
            AutoSection autoSection = AutoSection.Unspecified)
            : base(new GroupedLocalOwnershipStateFunction(functionId, autoSection))
        {
            ((GroupedLocalOwnershipStateFunction)GenericFunction).UpdateMasterDisplay();
        }

        protected override bool AppliesParameterValuesViaGroupingMasterWhenMonoSlave => false;
        protected override bool AppliesValueToParameterUponAttachmentAsPrimaryStateRecaller => false;

        private sealed class GroupedLocalOwnershipStateFunction : LocalOwnershipStateGenericFunction
        {
            public GroupedLocalOwnershipStateFunction(FunctionId functionId, AutoSection autoSection)
                : base(functionId, autoSection, CreateStorage, CreateGrouping)
            {
            }

            private static GenericGrouping CreateGrouping(BoolGenericFunction function)
            {
                return new NoGroupingMasterSlaveGenericGrouping(function);
            }

            private static GenericStorage CreateStorage(BoolGenericFunction function)
            {
                return new NoGenericStorage(function);
            }

            public void UpdateMasterDisplay()
            {
                if (IsMaster)
                    DisplaySlaveState();
            }

            private GroupedLocalOwnershipStateParameterController GroupedController
                => ((IParameterControllerFunction)this).ParameterController as GroupedLocalOwnershipStateParameterController;

            private AssignerRegularity Regularity => GenericAssignerFunction.Id.Regularity;

            protected override void UpdateHardware()
            {
                base.UpdateHardware();
                // A slave change can alter the aggregate each master shows, so masters are redrawn
                // after the hardware update.
                if (IsSlave)
                    RefreshGroupingMasters();
            }

            protected override void NewValueApplied()
            {
                base.NewValueApplied();
                // Runs after the base has applied the master's own value.
                if (IsMaster)
                    ToggleSlaves();
            }

            /// <summary>
            /// Re-queried on each access. Slaves whose controller has OutputEnabled off are left
            /// out, and every slave function must be a GroupedLocalOwnershipStateFunction for the
            /// Cast to succeed.
            /// </summary>
            private IEnumerable<GroupedLocalOwnershipStateFunction> EnabledSlaveFunctions
                =>
                    ((ParameterController)GroupedController).GetSlaveParameterControllerFunctions(out _)
                    .Cast<GroupedLocalOwnershipStateFunction>()
                    .Where(function => ((ParameterController)function.GroupedController).OutputEnabled)
                    .ToArray();

            private bool IsMaster => Regularity.IsMasterRegularity();

            /// <summary>
            /// If all enabled slaves with a value are on, every enabled slave is turned off;
            /// otherwise only those not already on are turned on. Example: on, null, on counts as
            /// all set, so all three go off, including the one without a value.
            /// </summary>
            private void ToggleSlaves()
            {
                if (AllSlavesSet())
                {
                    foreach (var function in EnabledSlaveFunctions)
                        function.SetValue(BoolValueEventArgs.False, false);
                }
                else
                {
                    foreach (var function in EnabledSlaveFunctions.Where(slave => slave.CurrentBoolValue?.BoolValue != true))
                        function.SetValue(BoolValueEventArgs.True, false);
                }
            }

            private void DisplaySlaveState()
            {
                var flag = AllSlavesSet();
                GenericAssignerFunction.ForceDisplay(new BoolValueEventArgs(flag));
            }

            /// <summary>
            /// Slaves without a value are ignored. With no values at all the result is false, so an
            /// empty or unset group shows off.
            /// </summary>
            private bool AllSlavesSet()
            {
                var array = EnabledSlaveFunctions
                    .Select(function => function.CurrentBoolValue)
                    .WhereNotNull()
                    .Select(value => value.BoolValue)
                    .ToArray();
                if (array.Length != 0)
                    return array.All(value => value);
                return false;
            }

            private bool IsSlave => Regularity.IsSlaveRegularity();

            private void RefreshGroupingMasters()
            {
                ((ParameterController)GroupedController).ForAllGroupingMasterFunctions(
                    function => ((GroupedLocalOwnershipStateFunction)function).DisplaySlaveState());
            }
        }
    }
}
