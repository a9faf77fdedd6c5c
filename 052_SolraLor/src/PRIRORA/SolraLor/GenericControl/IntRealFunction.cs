namespace PRIRORA.SolraLor.GenericControl
{
    using PRIRORA.GenericFunctionLib;
    using PRIRORA.NetworkTypes;
    using System;

    /// <summary>
    /// An integer travel function designed as an IO Net controller.
    /// </summary>
    public abstract class IntRealFunction : IntRealGenericFunction, IParameterControllerFunction<int>, IParameterControllerFunction
    {
        private Action<int> _updateHardwareHandler;
        private ParameterController parameterController;

        /// <summary>
        /// Constructor. Sets up an integer travel function with specified limits and default.
        /// </summary>
        protected IntRealFunction(int defaultValue, int minValue, int maxValue)
            : base(new RealValueEventArgs(defaultValue), minValue, maxValue, double.NaN, double.NaN)
        {
        }

        GenericFunction IParameterControllerFunction.GenericFunction { get { return this; } }

        ParameterController IParameterControllerFunction.ParameterController { get { return this.parameterController; } set { this.parameterController = value; } }

        int IParameterControllerFunction<int>.CurrentValue { get { return base.CurrentIntValue; } }

        /// <summary>
        /// Set a new value.
        /// </summary>
        /// <param name="value">New integer value.</param>
        public virtual void SetValue(int value)
        {
            // Unlike the boolean adapter, this passes false as the second argument to the base
            // SetValue.
            base.SetValue(new RealValueEventArgs(value), false);
        }

        /// <summary>
        /// Define the Action that will update the IO Devices.
        /// </summary>
        /// <param name="handler">An Action that takes in an Int to update the upstream IO Device.</param>
        public virtual void SetUpdateHardwareHandler(Action<int> handler)
        {
            // Passing null disconnects the hardware; UpdateHardware then does nothing.
            this._updateHardwareHandler = handler;
        }

        /// <summary>
        /// Override default behavior to call event handler.
        /// </summary>
        protected override void UpdateHardware()
        {
            // Reads the handler once so a concurrent replacement cannot change it between the null
            // check and the call.
            var updateHardwareHandler = this._updateHardwareHandler;
            if (updateHardwareHandler != null)
                updateHardwareHandler(CurrentIntValue);
        }
    }
}
