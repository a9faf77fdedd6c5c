/*
 * Base for assigner functions that only produce output. They are constructed with input invalid
 * and output valid, and both ways of changing input are sealed off.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SolraLor.GenericControl
{
    public abstract class OutputOnlyAssignerFunction : AssignerFunction
    {
        protected OutputOnlyAssignerFunction(FunctionId functionId, DisplayAs displayAs, ValueEventArgs initialValue = null) :
            base(functionId, displayAs, initialValue, InputValidity.InputInvalid, OutputValidity.OutputValid)
        {

        }

        /// <summary>
        /// Builds a FunctionId from name, regularity, regular and index, then delegates to the
        /// other constructor.
        /// </summary>
        protected OutputOnlyAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs, ValueEventArgs initialValue = null) :
            this(new FunctionId(name, regularity, regular, index), displayAs, initialValue)
        {

        }

        /// <summary>
        /// Sealed so that subclasses cannot accept input; every call throws.
        /// </summary>
        protected sealed override void Input(ValueEventArgs e)
        {
            throw new InvalidOperationException("Can not provide input to an OutputOnlyAssignerFunction");
        }

        /// <summary>
        /// Returns false without calling the base, so input validity cannot be changed here.
        /// </summary>
        public sealed override bool SetInputValidity(InputValidity validity, bool prepareAgain = true)
        {
            return false;
        }
    }
}
