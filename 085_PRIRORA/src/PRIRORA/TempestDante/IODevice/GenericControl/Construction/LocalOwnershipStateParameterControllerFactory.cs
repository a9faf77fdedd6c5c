/*
 * Builds the controller for enum parameters of OwnershipState. Build creates an enum control
 * function with two legends, no auto section and NotOwned as its starting value. It wraps that
 * function in an EnumParameterController, and along the way it also constructs a switch function
 * on the same function id.
 */
using System;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.GenericControl.Construction;
using PRIRORA.SolraLor.GenericControl.GenericFunctions;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;
using PRIRORA.WelveZo.Ownership;

namespace PRIRORA.TempestDante.IODevice.GenericControl.Construction {
    public sealed class LocalOwnershipStateParameterControllerFactory : ParameterControllerFactory
    {
    protected override Type ControlledParameterType
    {
      get { return typeof(EnumParameter<OwnershipState>); }
    }

    protected override ParameterController Build(Args args)
    {
      var enumParameterControlFunction = new EnumParameterControlEnumGenericFunction<OwnershipState>(args.FunctionId, new[]
                                       {
                                         "Own ", "Ownership"
                                       }, AutoSection.NotSet, new EnumValueEventArgs<OwnershipState>(OwnershipState.NotOwned));
      // The constructed switch function is discarded, so nothing here keeps a reference to it.
      new LocalOwnershipEnumSwitchFunction(args.FunctionId, args.FunctionId.Name + ".Switch");
      return new EnumParameterController<OwnershipState>(enumParameterControlFunction);
    }
    }
}
