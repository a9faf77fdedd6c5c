/*
 * Exposes an LedColourType enum value as a device parameter. The nested factory builds one from a
 * ParameterContext, and BuildNetParameter wraps it in an EnumParameter under the parameter's Name.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.IODevice.Construction;

namespace PRIRORA.TempestDante.IODevice.Control
{
    public sealed class ColourDeviceParameter : EnumDeviceParameter<LedColourType>
    {
        internal ColourDeviceParameter(ParameterContext context) : base(context)
        {
        }

        public sealed class ParameterFactory : EnumParameterFactory<LedColourType>
        {
            public ParameterFactory() 
            {
            }

            /// <summary>
            /// The behaviours array is not used, and each call creates a new parameter bound to the
            /// given context.
            /// </summary>
            protected override PRIRORA.IODevice.Parameter.DeviceParameter Build(ParameterContext context, object[] behaviours)
            {
                return new ColourDeviceParameter(context);
            }
        }

        public override void BuildNetParameter()
        {
            NetParameter = new EnumParameter<LedColourType>(Name, this);
        }
    }
}
