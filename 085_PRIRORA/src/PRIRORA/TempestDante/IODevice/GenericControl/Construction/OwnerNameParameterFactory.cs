/*
 * Supplies the controller for OwnerNameParameter: each Build call wraps a new
 * OwnerNameGenericFunction for the given function id in a new OwnerNameParameterController.
 */
using System;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.GenericControl.Construction;
using PRIRORA.TempestDante.IODevice.GenericControl;
using PRIRORA.TempestDante.IODevice.Ownership;

namespace PRIRORA.TempestDante.IODevice.GenericControl.Construction {
    public sealed class OwnerNameParameterFactory : ParameterControllerFactory
    {
    protected override Type ControlledParameterType
    {
      get { return typeof(OwnerNameParameter); }
    }

    protected override ParameterController Build(Args args)
    {
      return new OwnerNameParameterController(new OwnerNameGenericFunction(args.FunctionId));
    }
    }
}
