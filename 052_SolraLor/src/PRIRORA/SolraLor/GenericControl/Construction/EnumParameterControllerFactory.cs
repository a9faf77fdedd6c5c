/*
 * Generic base for enum-typed parameters, binding EnumParameter<TEnum> to an
 * EnumParameterController<TEnum>; its overrides are sealed, so subclasses only fix TEnum.
 */
using System;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SolraLor.GenericControl.Construction
{
    public abstract class EnumParameterControllerFactory<TEnum> : ParameterControllerFactory where TEnum : struct
    {
        protected EnumParameterControllerFactory() { }

        protected internal sealed override Type ControlledParameterType => typeof(EnumParameter<TEnum>);

        protected sealed override ParameterController Build(Args args)
        {
            // The initial value is default(TEnum), the enum's zero value, wrapped in event args.
            return new EnumParameterController<TEnum>(
                new GenericFunctions.EnumParameterControlEnumGenericFunction<TEnum>(args.FunctionId, args.Legends, default,
                                                                                    new EnumValueEventArgs<TEnum>(default(TEnum))));
        }
    }
}
