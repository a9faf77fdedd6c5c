/*
 * Sends lists of integers to displays through a function whose name is taken from a regularity.
 * Callers push values with SendValues. Input coming back from displays is ignored.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace IODevice.GenericControl
{
    internal class IntListAssignerFunction : AssignerFunction
    {
        /// <summary>
        /// One shared empty list serves as the starting value for every instance.
        /// </summary>
        private static readonly IntListValueEventArgs EmptyValue = new IntListValueEventArgs(new List<int>());

        public IntListAssignerFunction(AssignerRegularity regularity)
            : base(CreateFunctionId(regularity), DisplayAs.DisplayAsIntList, EmptyValue, InputValidity.InputValid, OutputValidity.OutputValid, DisplayUnits.DisplayUnitsUnknown)
        {
        }

        private static FunctionId CreateFunctionId(AssignerRegularity regularity)
        {
            // The given regularity only sets the name, through ToString. The id itself is always
            // PerRemoteIODevice with regular 0 and index 0.
            return new FunctionId(regularity.ToString(), AssignerRegularity.PerRemoteIODevice, 0, 0);
        }

        public void SendValues(IEnumerable<int> values)
        {
            // The sequence is copied into a list at once, so a lazy sequence is read exactly once,
            // here.
            SendToDisplays(new IntListValueEventArgs(values.ToList()));
        }

        protected override void Input(ValueEventArgs e)
        {
        }
    }
}
