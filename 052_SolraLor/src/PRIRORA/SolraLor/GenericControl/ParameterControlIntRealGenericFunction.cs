/*
 * Integer-valued function for a parameter controller, with default, minimum and maximum fixed by
 * the constructor. Unlike the bool and gain functions, SetValue and SetUpdateHardwareHandler are
 * public virtual methods. They implicitly satisfy the generic interface, so a subclass such as
 * ProcessCollectionDriveConverter can override them.
 */
using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SolraLor.GenericControl
{
    public abstract class ParameterControlIntRealGenericFunction : IntRealGenericFunction, IParameterControllerFunction<int>, IParameterControllerFunction
    {
        protected ParameterControlIntRealGenericFunction(int defaultValue, int minValue, int maxValue) : base(new RealValueEventArgs(defaultValue), minValue, maxValue)
        {

        }

        GenericFunction IParameterControllerFunction.GenericFunction
        {
            get { return this; }
        }

        ParameterController IParameterControllerFunction.ParameterController { get; set; }

        int IParameterControllerFunction<int>.CurrentValue
        {
            // Reports the integer value, not the underlying real value.
            get { return CurrentIntValue; }
        }

        public virtual void SetValue(int value)
        {
            SetValue(new RealValueEventArgs(value), false);
        }

        private Action<int> _updateHardwareHandler;

        public virtual void SetUpdateHardwareHandler( Action<int> handler)
        {
            _updateHardwareHandler = handler;
        }

        protected override void UpdateHardware()
        {
            // Passes CurrentIntValue to the handler, and does nothing when no handler is set.
            _updateHardwareHandler?.Invoke(CurrentIntValue);
        }
    }
}
