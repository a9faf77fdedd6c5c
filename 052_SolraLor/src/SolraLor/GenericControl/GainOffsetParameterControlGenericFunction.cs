/*
 * Gain-offset knob parameter whose current real value is exposed as Offset to anything following
 * it through IOffsetsValue<double>. The constructor wires a knob assigner, no storage and
 * master/slave grouping, and marks the input as connected. Each hardware update runs the base
 * update first and then raises OffsetChanged, so followers read Offset after the base step has
 * run.
 */
using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    sealed class GainOffsetParameterControlGenericFunction : GainParameterControlRealGenericFunction, IOffsetsValue<double>
    {
        /// <summary>
        /// Short and full speech names handed to the knob assigner.
        /// </summary>
        private static readonly String[] abbrevSpeech = new[] { "GnOf", "Gain offset" };
        /// <summary>
        /// Backing delegate for OffsetChanged, only changed through the compare-exchange loops
        /// below.
        /// </summary>
        EventHandler offsetChanged;

        public GainOffsetParameterControlGenericFunction(FunctionId id) : 
            base(0.0) {
            this.SetFunctions(new KnobGenericAssignerFunction(
                    id,
                    DisplayAs.Knob,
                    abbrevSpeech,
                    this,
                    false,
                    ScaleType.DestinationLinear,
                    Double.NaN, Double.NaN, 1.0, DisplayUnits.Generic,
                    KnobGenericAssignerFunction.LinkBehaviour.SnapshotWhileHolding,
                    false, false, 1.0
                ),
                new NoGenericStorage(this),
                new LinkToMasterSlaveGenericGrouping(this)
            );
            GenericAssignerFunction.SetInputValidity(InputValidity.Connected, true);
        }
        protected override void UpdateHardware() {
			base.UpdateHardware();
			// Raised after the base update so that handlers reading Offset see the value just
			// applied.
			RaiseOffsetChanged();
		}

		public double Offset => CurrentRealValue.RealValue;

        public event EventHandler OffsetChanged {
	        add {
		        EventHandler p;
		        EventHandler q;
		        p = this.offsetChanged;
		        // Lock-free add: retries while another thread swapped the delegate between the
		        // read and the exchange.
		        do {
			        q = p;
			        p = System.Threading.Interlocked.CompareExchange(
				        ref this.offsetChanged,
				        (EventHandler)Delegate.Combine(q, value), q);
		        } while ((object)p != (object)q);
	        }
	        remove {
		        EventHandler p;
		        EventHandler q;
		        p = this.offsetChanged;
		        // Same retry loop as add, using Delegate.Remove.
		        do {
			        q = p;
			        p = System.Threading.Interlocked.CompareExchange(
				        ref this.offsetChanged,
				        (EventHandler)Delegate.Remove(q, value), q);
		        } while ((object)p != (object)q);
	        }
        }

        void RaiseOffsetChanged() {
            EventHandler handler;
            // Local copy so a concurrent remove cannot null the field between the check and the
            // call.
            handler = offsetChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }
    }
}
