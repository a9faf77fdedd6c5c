/*
 * Gain control shown in decibels whose starting value is 100 when the process is on a console and
 * 0 elsewhere. The constructor wires a linear, circularly linked knob assigner, NoGenericStorage
 * (so HasStorage reports false for it) and master/slave grouping.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib;
using PRIRORA.UtilsLib;
using PRIRORA.SolraLor.GenericControl;

namespace SolraLor.GenericControl
{
    internal sealed class ClientTokenConditionInfo : GainParameterControlRealGenericFunction
    {
        private static readonly string[] abbreviatedAutomatedNames = { "AcGn", "Achieved Gain" };

        public ClientTokenConditionInfo(FunctionId functionId)
            : base(InitialValue())
        {
            SetFunctions(
                new KnobGenericAssignerFunction(functionId, DisplayAs.Decibels, abbreviatedAutomatedNames, this, false, ScaleType.Linear, Double.NaN, Double.NaN, 1.0d, DisplayUnits.UnitsChangedNotification, KnobGenericAssignerFunction.LinkBehaviour.Circular),
                new NoGenericStorage(this),
                new LinkToMasterSlaveGenericGrouping(this));
        }


        internal static bool IsOnAConsole
        {
            // Pretending to be on a console counts the same as really being on one.
            get { return ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole; }
        }

        /// <summary>
        /// Static because it is evaluated in the base constructor call, before the instance exists.
        /// </summary>
        private static double InitialValue()
        {
            if (!IsOnAConsole) return 0;
            return 100;
        }
    }
}
