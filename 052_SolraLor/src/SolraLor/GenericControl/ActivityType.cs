/*
 * Exposes an achieved-gain value whose start value and SaveDialog result both depend on whether
 * ProcessUtil reports a console, or pretends one. The nested AchievedGainController wires an
 * Emulator with ScaleType.Free, two NaN arguments and 1.0, plus a StoreContext and a ProcessToken.
 */
using System;
using PRIRORA.NetworkTypes;

using PRIRORA.GenericFunctionLib;
using PRIRORA.UtilsLib;
using GenericFunction;

namespace SolraLor.GenericControl
{
    public sealed class ActivityType 
        : AssistantSite
    {
        public ActivityType(string path, AssignerRegularity regularity, int assignments, int index)
            : base(new AchievedGainController(new FunctionId(path, regularity, assignments, index))) {}
        
        static bool IsOnConsole
        {
            get { return ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole; }
        }
        protected override bool SaveDialog
        {
            get { return IsOnConsole; }
        }



        #region Internal : class AchievedGainController

        private class AchievedGainController : PartitionSettings
        {
            static readonly string[] Names = new string[] { "AcGn", "Achieved Gain" };


            public AchievedGainController(FunctionId functionId) 
                : base(ResolveInitialValue())
            {
                HidePlugin(
                    new Emulator(functionId, DisplayAs.NumericTextOutput, Names, this, false, ScaleType.Free, Double.NaN, Double.NaN, 1.0, DisplayUnits.None ),
                    new StoreContext(this),
                    new ProcessToken(this)
                );
            }



            /// <summary>
            /// Static because it is evaluated in the base-constructor argument, where instance
            /// members cannot yet be used. It gives 100.0 on a console and 0.0 otherwise.
            /// </summary>
            static double ResolveInitialValue()
            {
                return IsOnConsole ? 100.0 : 0.0;
            }


        }
        #endregion
    }
}
