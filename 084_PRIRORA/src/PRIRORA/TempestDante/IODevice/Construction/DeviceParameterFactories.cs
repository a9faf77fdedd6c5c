/*
 * Parameter factories that build a device parameter from a context and the behaviour attributes
 * supplied for it; constructors are internal or protected, so instances are made only within this
 * assembly or by subclasses.
 */
using System.Linq;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.WelveZo;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.TempestDante.IODevice.Control;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    public sealed class IntParameterFactory : ParameterFactory
    {
        internal IntParameterFactory()
        {
        }

        protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
        {
            // Only the first IntegerSetAttribute counts; with none, both the value set and the
            // default stay null.
            var integerSetAttribute = behaviours.OfType<IntegerSetAttribute>().FirstOrDefault();
            var ints = integerSetAttribute != null ? integerSetAttribute.Ints : null;
            int? defaultInt = integerSetAttribute != null ? integerSetAttribute.DefaultInt : null;
            return new IntDeviceParameter(context, ints, defaultInt);
        }
    }

    public abstract class EnumParameterFactory<TEnum> : ParameterFactory where TEnum : struct
    {
        static EnumParameterFactory()
        {
        }

        protected EnumParameterFactory()
        {
        }
    }
}
