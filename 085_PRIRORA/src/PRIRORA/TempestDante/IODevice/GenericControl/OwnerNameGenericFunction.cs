/*
 * Text function that shows an owner name under the legends Ownr/Owner and serves as the
 * parameter-controller function for that name. It starts from empty text, has no storage, uses the
 * supplied grouping or none, and marks its input valid at once. Values set through the controller
 * interface go straight into the text value, while UpdateHardware and the hardware-handler hook do
 * nothing.
 */
using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;

namespace PRIRORA.TempestDante.IODevice.GenericControl {
    public class OwnerNameGenericFunction : TextGenericFunction, IParameterControllerFunction<string>
    {
    private static readonly TextValueEventArgs EmptyText = new TextValueEventArgs(string.Empty);

    private static readonly string[] Legends = {"Ownr", "Owner"
    };


    private ParameterController parameterController;


    public OwnerNameGenericFunction(FunctionId functionId, Func<GenericFunction, GenericGrouping> genericGroupingFactory = null)
      : base(EmptyText)
    {
      SetFunctions(new TextGenericAssignerFunction(functionId, Legends, this), new NoGenericStorage(this), genericGroupingFactory != null ? genericGroupingFactory(this) : new NoGenericGrouping(this));
      GenericAssignerFunction.SetInputValidity(InputValidity.InputValid);
    }

    public GenericFunction GenericFunction { get { return this; } }

    /// <summary>
    /// The controller is assigned from outside and is only stored here.
    /// </summary>
    ParameterController IParameterControllerFunction.ParameterController { get { return parameterController; } set { parameterController = value; } }

    string IParameterControllerFunction<string>.CurrentValue { get { return CurrentTextValue.TxtValue; } }

    void IParameterControllerFunction<string>.SetValue(string value)
    {
      SetValue(new TextValueEventArgs(value));
    }

    void IParameterControllerFunction<string>.SetUpdateHardwareHandler(Action<string> handler)
    {
    }

    protected override void UpdateHardware()
    {
    }
    }
}
