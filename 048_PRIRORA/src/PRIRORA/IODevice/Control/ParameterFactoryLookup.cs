/*
 * Maps enum entry names to factory types. The non-generic base lets the repository keep lookups
 * for different enums side by side. The generic subclass resolves a name by parsing it into its
 * enum and then looking that value up in ParameterFactories.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.IODevice.Control
{
    public abstract class ParameterFactoryLookup
    {
        internal abstract Type EnumType { get; }

        internal abstract Type GetFactoryType(string enumEntryName);
    }

    public abstract class ParameterFactoryLookup<TParameterEnum>
            : ParameterFactoryLookup
        where TParameterEnum : struct
    {
        internal sealed override Type EnumType
        {
            get { return typeof(TParameterEnum); }
        }

        internal sealed override Type GetFactoryType(string enumEntryName)
        {
            TParameterEnum parameterEnum;
            Type parameterFactoryType;
            // The parse ignores case. Null is returned both for a name that is not an entry of the
            // enum and for an entry with no factory.
            if (!Enum.TryParse(enumEntryName, true, out parameterEnum)
                || !ParameterFactories.TryGetValue(parameterEnum, out parameterFactoryType))
            {
                return null;
            }
            return parameterFactoryType;
        }

        protected internal abstract Dictionary<TParameterEnum, Type> ParameterFactories { get; }
    }
}
