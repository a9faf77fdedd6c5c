/*
 * Turns incoming values for an assigner function into a typed event: only generic value arguments
 * are unwrapped, cast to T and raised through firstLine, and any other argument kind is dropped.
 */
using System;

using PRIRORA.AssignerLib;

namespace Assigner
{
    class ProcessDesigner<T> : AssignerFunction
    {
        public event Action<T> firstLine;

        /// <summary>
        /// The base constructor takes regularity before regular, which is the reverse of this
        /// constructor's parameter order.
        /// </summary>
        public ProcessDesigner(string functionValue, int functionRegular, PRIRORA.NetworkTypes.AssignerRegularity functionRegularity, int functionIndex)
            : base(functionValue, functionRegularity, functionRegular, functionIndex)
        {
        }

        protected internal override void Input(PRIRORA.NetworkTypes.ValueEventArgs e)
        {
            if (e is PRIRORA.NetworkTypes.GenericValueEventArgs args)
            {
                firstLine?.Invoke((T)(object)args.Value);
            }
        }
    }
}
