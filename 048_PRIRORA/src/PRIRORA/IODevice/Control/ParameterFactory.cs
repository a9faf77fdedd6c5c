/*
 * Base for factories that build a DeviceParameter from a context and an array of behaviour
 * attributes. Callers go through Create, which runs the subclass's Build and then applies the
 * shared behaviours: read-only, LED colour and snapshotting. Build receives the same behaviours
 * array, so a subclass can read any attribute the shared step does not handle.
 */
using System.Linq;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.IODevice.Parameter;

namespace PRIRORA.IODevice.Control
{
    // Creates device parameters according to a given context and metadata
    public abstract class ParameterFactory
    {
        protected abstract DeviceParameter Build(ParameterContext context, object[] behaviours);

        internal DeviceParameter Create(ParameterContext context, object[] behaviours)
        {
            // Build runs first, so ApplyBehaviours works on the parameter Build returns.
            return ApplyBehaviours(Build(context, behaviours), behaviours);
        }

        /// <summary>
        /// Only the first attribute of each kind is used; any further attributes of the same type
        /// are ignored.
        /// </summary>
        private static DeviceParameter ApplyBehaviours(DeviceParameter parameter, object[] behaviours)
        {
            // Inspect the parameter's attributes
            System.ComponentModel.ReadOnlyAttribute readOnly = behaviours.OfType<System.ComponentModel.ReadOnlyAttribute>().FirstOrDefault();
            if(readOnly != null && readOnly.IsReadOnly)
            {
                parameter.UpdateReadOnly(readOnly, true, true);
            }
            var colour = behaviours.OfType<ColourAttribute>().FirstOrDefault();    // This will be null if no colour attribute is provided
            if (colour != null)
            {
                parameter.Colour = colour.LedColour;
            }
            var snapshottable = behaviours.OfType<SnapshottedAttribute>().FirstOrDefault();
            if(snapshottable != null)
            {
                // Any ReadOnlyAttribute conflicts with snapshotting, even one whose IsReadOnly is
                // false. Read-only and colour have already been applied when this throws.
                if (readOnly != null)
                {
                    throw new System.InvalidOperationException("Device parameter can not be attributed as both read-only and snapshotted");
                }
                parameter.IsSnapshottable = true;
            }

            return parameter;
        }
    }
}
