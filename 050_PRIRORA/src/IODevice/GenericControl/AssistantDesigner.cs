/*
 * Exposes an assigner function whose only job is pushing a list of integers to its displays; it
 * starts out showing an empty list and ignores any input it receives.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using System.Collections.Generic;
using System.Linq;

namespace IODevice.GenericControl
{
    internal class AssistantDesigner : AssignerFunction
    {
        public AssistantDesigner(AssignerRegularity regularity) :
            base(CreateFunctionId(regularity), DisplayAs.Any, emptyList, InputValidity.Off, OutputValidity.Off, DisplayUnits.None, LedColourType.None, true)
        { }

        private static readonly IntListValueEventArgs emptyList = new IntListValueEventArgs(new List<int>());

        private static FunctionId CreateFunctionId(AssignerRegularity regularity)
        {
            // The id takes its name from the regularity's text but is always registered under
            // regularity A with index and number zero, whatever regularity is passed in.
            return new FunctionId(regularity.ToString(), AssignerRegularity.A, 0, 0);
        }

        public void Edit(IEnumerable<int> values)
        {
            SendToDisplays(new IntListValueEventArgs(values.ToList()));
        }

        protected override void Input(ValueEventArgs e)
        { }
    }
}
