/*
 * Handles meter slot parameters by wrapping a ProcessCollectionDriveConverter for the function id
 * in a PcitureQueueDriveConverter.
 */
using System;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SolraLor.GenericControl.Construction
{
    public class MeterSlotParameterControllerFactory : ParameterControllerFactory
    {
        protected internal override Type ControlledParameterType => typeof(MeterSlotParameter);

        protected override ParameterController Build(Args args)
        {
            return new global::SolraLor.GenericControl.PcitureQueueDriveConverter(new global::SolraLor.GenericControl.ProcessCollectionDriveConverter(args.FunctionId)
            {
                // The initializer sets EnableBuilder on the existing ShowActivator, configuring it
                // as Latched before it is wrapped.
                ShowActivator = { EnableBuilder = MeterOverloadDisplayMode.Latched }
            });
        }
    }
}
