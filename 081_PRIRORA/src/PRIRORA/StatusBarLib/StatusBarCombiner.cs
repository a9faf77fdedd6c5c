/*
 * Joins several status bar functions to one combiner function. Each constructor call creates a
 * CombinerFunction and one BarControl for each bar function, assigned by its id. Messages shown on
 * any bar are passed on through the combiner. A true input on any combiner, or a Prepare on any
 * bar, makes BarControls send true to their bars.
 */
using PRIRORA.AssignerLib;
using System.Collections.Generic;

namespace PRIRORA.StatusBarLib
{
    public class StatusBarCombiner
    {
        /// <summary>
        /// Static, so it holds the controls of every combiner ever built, and a true input on any
        /// combiner reaches all of them.
        /// </summary>
        private static readonly List<BarControl> barControls = new List<BarControl>();

        public StatusBarCombiner(NetworkTypes.FunctionId combinerFuncId, params NetworkTypes.NetworkFunctionId[] barFuncs)
        {
            CombinerFunction triggerFunc = new CombinerFunction(combinerFuncId);
            foreach (var barFuncInfo in barFuncs)
            {
                BarControl control = new BarControl(triggerFunc);
                barControls.Add(control);
                Assigner.TheAssigner.AssignById(control, barFuncInfo, barFuncInfo.Location);
            }
        }

        private class BarControl : AssignerControl
        {
            /// <summary>
            /// Gives each new BarControl its own regular number: 1, then 2, and so on.
            /// </summary>
            private static int useCounter = 1;
            private readonly CombinerFunction combinerFunc;

            public BarControl(CombinerFunction combinerFunction) : base("Status Bar Combiner", NetworkTypes.AssignerRegularity.PerAutomatic, useCounter++, 0)
            {
                combinerFunc = combinerFunction;
            }

            public override void DisplayMessage(NetworkTypes.MsgEventArgs m)
            {
                combinerFunc.AllSendMessage(m);
            }

            public override void Display(NetworkTypes.ValueEventArgs e)
            {
            }

            /// <summary>
            /// Sends true when prepared, so the bar is asked for its output as soon as the link is
            /// ready.
            /// </summary>
            public override void Prepare(NetworkTypes.PrepareEventArgs e)
            {
                SendTrue();
            }

            public void SendTrue()
            {
                Send(NetworkTypes.BoolValueEventArgs.True);
            }
        }

        private class CombinerFunction : AssignerFunction
        {
            public CombinerFunction(NetworkTypes.FunctionId functionUuid) : base(functionUuid, NetworkTypes.DisplayAs.DisplayAsSwitch, null,
                NetworkTypes.InputValidity.InputValidUnknown, NetworkTypes.OutputValidity.OutputValidUnknown, NetworkTypes.DisplayUnits.DisplayUnitsUnknown, NetworkTypes.LedColourType.NotSet,
                true)
            {
            }

            #region Mandatory Methods
            protected override void Input(NetworkTypes.ValueEventArgs e)
            {
                // Any true input fans out to every BarControl in the static list, including the
                // controls of other combiners.
                if (e is NetworkTypes.BoolValueEventArgs bval && bval.BoolValue)
                {
                    foreach (var control in barControls)
                    {
                        control.SendTrue();
                    }
                }
            }

            #endregion Mandatory Methods
        }
    }
}
