/*
 * Declares attribute classes that tag UI controls with a device parameter, one class per kind of
 * parameter id. Each constructor takes a display name and an id from its own enum-like type and
 * hands both to AssignableControlAttribute, always with null as the third base argument. Because
 * each constructor's parameter is typed, the compiler rejects an id of the wrong kind for that
 * attribute.
 */
using PRIRORA.SB_16_12;
using PRIRORA.UIFramework.Assigner.Annotations;

// ReSharper disable once CheckNamespace

namespace SB_16_12.ViewModels
{
    /// <summary>
    /// The id is forwarded unchanged to the base, so whatever reads AssignableControlAttribute sees
    /// it only through the base members.
    /// </summary>
    internal class AnalogueInputControlAttribute : AssignableControlAttribute
    {
        public AnalogueInputControlAttribute(string name, AnalogueInputParameterId parameterId) :
            base(name, parameterId, null)
        {
        }
    }

    internal class AnalogueOutputControlAttribute : AssignableControlAttribute
    {
        public AnalogueOutputControlAttribute(string name, AnalogueOutputParameterId parameterId) :
            base(name, parameterId, null)
        {
        }
    }

    internal class ChannelSwitchInputControlAttribute : AssignableControlAttribute
    {
        public ChannelSwitchInputControlAttribute(string name, ChannelSwitchInputParameterId parameterId) :
            base(name, parameterId, null)
        {
        }
    }

    /// <summary>
    /// Only this class and the one after it are sealed, so nothing can derive from them; the other
    /// attributes here can still be subclassed.
    /// </summary>
    internal sealed class CompensatedAnalogueInputControlAttribute : AssignableControlAttribute
    {
        public CompensatedAnalogueInputControlAttribute(string name, CompensatedAnalogueInputParameterId parameterId) :
            base(name, parameterId, null)
        {
        }
    }

    internal sealed class CompensatedDeviceControlAttribute : AssignableControlAttribute
    {
        public CompensatedDeviceControlAttribute(string name, CompensatedDeviceParameterId parameterId) :
            base(name, parameterId, null)
        {
        }
    }

    internal class DanteModuleControlAttribute : AssignableControlAttribute
    {
        public DanteModuleControlAttribute(string name, DanteModuleParameterId parameterId) :
            base(name, parameterId, null)
        {
        }
    }

    /// <summary>
    /// This takes DanteModuleWithSrcParameterId rather than DanteModuleParameterId, so ids of the
    /// two types cannot be swapped between these attributes.
    /// </summary>
    internal class DanteModuleWithSrcControlAttribute : AssignableControlAttribute
    {
        public DanteModuleWithSrcControlAttribute(string name, DanteModuleWithSrcParameterId parameterId) :
            base(name, parameterId, null)
        {
        }
    }

    internal class DeviceControlAttribute : AssignableControlAttribute
    {
        public DeviceControlAttribute(string name, DeviceParameterId parameterId) :
            base(name, parameterId, null)
        {
        }
    }

    internal class DigitalInputControlAttribute : AssignableControlAttribute
    {
        public DigitalInputControlAttribute(string name, DigitalInputParameterId parameterId) :
            base(name, parameterId, null)
        {
        }
    }

    /// <summary>
    /// This follows the same pattern: the name and a DigitalOutputParameterId go to the base, with
    /// null for the third argument.
    /// </summary>
    internal class DigitalOutputControlAttribute : AssignableControlAttribute
    {
        public DigitalOutputControlAttribute(string name, DigitalOutputParameterId parameterId) :
            base(name, parameterId, null)
        {
        }
    }
}
