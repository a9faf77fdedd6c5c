/*
 * Publishes a gain offset control's current real value as Offset to listeners through
 * OffsetChanged. Each UpdateHardware runs the base update first and then notifies every
 * subscriber. An OffsetKnobAssignerFunction attached with AttachOffsetSource then reads Offset and
 * shifts its ranges and values. The knob shows decibels, has no storage, links through
 * master/slave grouping, and its input is marked valid as soon as it is constructed.
 */
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using System;

namespace SolraLor.GenericControl
{
    internal sealed class GainOffsetGenericFunction : GainParameterControlRealGenericFunction, IOffsetsValue<double>
    {
        /// <summary>
        /// Backing delegate for OffsetChanged; the add and remove accessors replace it with a new
        /// combined delegate and never modify it in place.
        /// </summary>
        private EventHandler offsetChanged;

        public GainOffsetGenericFunction(FunctionId functionId)
            : base(0d)
        {
            SetFunctions(
                new KnobGenericAssignerFunction(functionId,
                    DisplayAs.Real, names,
                    this, false, ScaleType.Normal,
                    double.NaN, double.NaN, 1.0, DisplayUnits.Decibels,
                    KnobGenericAssignerFunction.LinkBehaviour.BothPhysicalAndDigitalRotation, false, false),
                new NoGenericStorage(this), new LinkToMasterSlaveGenericGrouping(this));
            ((AssignerFunction)GenericAssignerFunction).SetInputValidity(InputValidity.Valid, true);
        }

        private static readonly string[] names = new[] { "GnOf", "Gain offset" };

        protected override void UpdateHardware()
        {
            base.UpdateHardware();
            RaiseOffsetChanged();
        }

        public double Offset
        {
            get
            {
                return CurrentRealValue.RealValue;
            }
        }

        public event EventHandler OffsetChanged
        {
            add
            {
                EventHandler current = offsetChanged;
                EventHandler previous;
                // Lock-free subscribe: combine with the snapshot and publish only if no other
                // thread changed the field meanwhile; otherwise retry with the newer value that
                // CompareExchange returned.
                do
                {
                    previous = current;
                    EventHandler combined = (EventHandler)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref offsetChanged, combined, previous);
                } while (current != previous);
            }
            remove
            {
                EventHandler current = offsetChanged;
                EventHandler previous;
                // Same retry loop as add; removing a handler that was never added leaves the
                // delegate as it was.
                do
                {
                    previous = current;
                    EventHandler reduced = (EventHandler)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref offsetChanged, reduced, previous);
                } while (current != previous);
            }
        }

        private void RaiseOffsetChanged()
        {
            // The local copy means a concurrent unsubscribe cannot set the field to null between
            // the null check and the call.
            var handler = offsetChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
