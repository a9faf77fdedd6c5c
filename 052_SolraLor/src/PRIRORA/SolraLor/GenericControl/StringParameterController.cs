using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl.GenericFunctions;
using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.SolraLor.GenericControl
{
    /// <summary>
    /// Controls a Parameter corresponding to a string func.
    /// </summary>
    public class StringParameterController : ParameterController<string>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StringParameterController"/> class.
        /// </summary>
        /// <param name="function">Function which corresponds to the Parameter to control.</param>
        public StringParameterController(Function function)
            : base(function)
        {
        }

        /// <summary>
        /// String function implementation suitable for use with a string parameter controller
        /// </summary>
        public class Function : TextGenericFunction, IParameterControllerFunction<string>
        {
            #region Constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="Function"/> class.
            /// </summary>
            /// <param name="functionId">Function id of the function.</param>
            /// <param name="legends">Legends of the function.</param>
            public Function(FunctionId functionId, string[] legends, AutoSection autoSection, string defaultValue = "")
                : base(new TextValueEventArgs(defaultValue), false)
            {
                // Storage is built with dynamic automation off, and NoGenericGrouping keeps the
                // text value out of master and slave grouping.
                SetFunctions(new TextGenericAssignerFunction(functionId, legends, this),
                             StorageHelper.BuildStorage(this, autoSection, false),
                             new NoGenericGrouping(this));
            }
            #endregion
            #region Public Fields

            /// <summary>
            /// This function's underlying GenericFunction
            /// </summary>
            public GenericFunction GenericFunction
            {
                get { return this; }
            }

            /// <summary>
            /// Gets or sets the parameter controller.
            /// <remarks>
            /// This should only be used by the Parameter Controller classes.
            /// </remarks>
            /// </summary>
            ParameterController IParameterControllerFunction.ParameterController
            {
                get { return parameterController; }
                set { parameterController = value; }
            }
            #endregion
            #region IParameterControllerFunction Implementaton
            /// <summary>
            /// Gets the current function value to be passed to an attaching parameter controller.
            /// </summary>
            string IParameterControllerFunction<string>.CurrentValue
            {
                get
                {
                    return CurrentTextValue.TxtValue;
                }
            }

            /// <summary>
            /// Sets the value of the function.
            /// </summary>
            /// <param name="value">New function value.</param>
            void IParameterControllerFunction<string>.SetValue(string value)
            {
                // The origin marks this as a parameter-driven change, separate from console input.
                base.SetValue(new TextValueEventArgs(value), true, FunctionNewValueOrigin.NonConsoleParameter);
            }

            private Action<string> updateHardwareHandler;

            /// <summary>
            /// Sets the action to be invoked when updating hardware.
            /// <remarks>
            /// This should only be used by the Parameter Controller classes.
            /// </remarks>
            /// </summary>
            /// <param name="setHardware">Hardware to be updated.</param>
            void IParameterControllerFunction<string>.SetUpdateHardwareHandler(Action<string> setHardware)
            {
                updateHardwareHandler = setHardware;
            }
            #endregion
            #region Private Methods

            private ParameterController parameterController;

            /// <summary>
            /// Invokes the update hardware handler, if set, with the current text value.
            /// </summary>
            protected override void UpdateHardware()
            {
                // The handler is copied once so a concurrent reset cannot null it between the
                // check and the call; no handler means no update is sent.
                var updateHardware = updateHardwareHandler;
                if (updateHardware != null)
                {
                    updateHardware(CurrentTextValue.TxtValue);
                }
            }
            #endregion
        }
    }
}
