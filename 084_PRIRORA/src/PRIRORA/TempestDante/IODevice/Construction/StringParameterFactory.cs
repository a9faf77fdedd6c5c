/*
 * Builds string parameters and copies the format specifier from the first
 * StringFormatSpecifierAttribute among the behaviours onto the new parameter.
 */
using System.Linq;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.TempestDante.IODevice.Control;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    public sealed class StringParameterFactory : ParameterFactory
    {
        internal StringParameterFactory()
        {
        }

        protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
        {
            var stringFormatSpecifierAttribute =
                behaviours.OfType<StringFormatSpecifierAttribute>().FirstOrDefault();

            // FormatSpecifier is set through the initializer after construction, and stays null
            // when no such attribute is supplied.
            return new StringDeviceParameter(context)
            { 
                FormatSpecifier = stringFormatSpecifierAttribute != null ? 
                    stringFormatSpecifierAttribute.FormatSpecifier : null 
            };
        }
    }
}
