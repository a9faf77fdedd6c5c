/*
 * Presents an OwnershipState parameter as an on/off function through
 * BoolToOwnershipStateConverter, and announces each hardware update. After the base hardware
 * update, it republishes legends built from the current value and then raises ValueChanged, which
 * slave assigner functions listen to.
 */
using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;
using PRIRORA.WelveZo.Ownership;
using TempestDante.IODevice.GenericControl;

namespace PRIRORA.TempestDante.IODevice.GenericControl {
    public class LocalOwnershipStateGenericFunction : EnumParameterControlBoolGenericFunction<OwnershipState>
    {
    private IControlsParameter<OwnershipState> ParameterControl
    {
      get { return (IControlsParameter<OwnershipState>) ((IParameterControllerFunction) this).ParameterController; }
    }

    /// <summary>
    /// Falls back to NotOwned when no parameter is attached or its value cannot be read.
    /// </summary>
    public OwnershipState CurrentEnumValue
    {
      get
      {
        Parameter parameter = ParameterControl.Parameter;
        if (parameter == null)
          return OwnershipState.NotOwned;
        OwnershipState value;
        if (!((Parameter<OwnershipState>) parameter).GetValue(out value))
          return OwnershipState.NotOwned;
        return value;
      }
    }


    public LocalOwnershipStateGenericFunction(FunctionId functionId, AutoSection autoSection, Func<BoolGenericFunction, GenericStorage> buildStorage = null,
      Func<BoolGenericFunction, GenericGrouping> buildGrouping = null)
      : base(functionId, OwnershipState.NotOwned.ToLegends(), autoSection, BoolToOwnershipStateConverter.Instance, OwnershipState.NotOwned, buildStorage, buildGrouping)
    {
    }

    /// <summary>
    /// Legends are replaced before ValueChanged fires, so a handler reading the legends sees ones
    /// built from the same CurrentEnumValue.
    /// </summary>
    protected override void UpdateHardware()
    {
      base.UpdateHardware();
      PublishLegends();
      OnValueChanged();
    }

    private void PublishLegends()
    {
      GenericAssignerFunction.ReplaceLegends(CurrentEnumValue.ToLegends(), true);
    }

    public event EventHandler ValueChanged;

    protected virtual void OnValueChanged()
    {
      // Copying the delegate first means that a handler removed between the null check and the
      // call cannot cause a null invocation.
      EventHandler eventHandler = ValueChanged;
      if (eventHandler != null)
        eventHandler(this, EventArgs.Empty);
    }
    }
}
