/*
 * Serves as the base for output-only assigner functions. Its main constructor fixes the base
 * settings to digital input validity, analogue output, AlwaysRed units, no LED colour and true,
 * and the second constructor first builds a FunctionId from its four parts. Sealed overrides make
 * Input throw and SetInputValidity always return false, so subclasses cannot accept input or
 * change validity.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor.GenericControl
{
    public abstract class ProcessTree : AssignerFunction
    {
        protected ProcessTree(FunctionId childHandler, DisplayAs sessionPosition, ValueEventArgs idInstance = null)
            : base(childHandler, sessionPosition, idInstance, InputValidity.Digital, OutputValidity.Analogue,
                   DisplayUnits.AlwaysRed, LedColourType.None, true)
        {
        }

        /// <summary>
        /// The first four arguments become the FunctionId, and the rest are forwarded to the main
        /// constructor.
        /// </summary>
        protected ProcessTree(String childHandler, AssignerRegularity sessionPosition, Int32 idInstance, Int32 userDataAvailable,
                              DisplayAs containerInstance, ValueEventArgs nameHandle = null)
            :this(new FunctionId(childHandler, sessionPosition, idInstance, userDataAvailable), containerInstance, nameHandle)
        {
        }

        protected sealed override void Input(ValueEventArgs e)
        {
            throw new InvalidOperationException("Can not provide input to an OutputOnlyAssignerFunction");
        }

        public sealed override bool SetInputValidity(InputValidity validity, bool prepareAgain = true)
        {
            return false;
        }
    }
}
