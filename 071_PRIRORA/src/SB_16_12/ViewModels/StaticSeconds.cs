/*
 * Defines attributes that tie a named, assignable UI control to one SB_16_12 parameter. There is
 * one attribute type per parameter-ID enum, so each accepts only its own kind of ID: analogue and
 * digital inputs and outputs, channel-switch inputs, compensated inputs and devices, Dante modules
 * with and without Src, and the device. Every constructor forwards the name and ID to
 * AssignableControlAttribute and passes null for its third string argument, so none of these types
 * adds behaviour of its own.
 */
using PRIRORA.SB_16_12;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace SB_16_12.ViewModels
{
    /// <summary>
    /// This class is not sealed, so it can be subclassed; of these attributes, only the two
    /// Compensated ones are sealed.
    /// </summary>
    internal class AnalogueInputControlAttribute : PRIRORA.UIFramework.Assigner.Annotations.AssignableControlAttribute
    {
        /// <summary>
        /// The typed parameterId is what restricts usage: passing a DigitalInputParameterId here,
        /// for example, would not compile.
        /// </summary>
        public AnalogueInputControlAttribute(string name, PRIRORA.SB_16_12.AnalogueInputParameterId parameterId) : base(name, parameterId, (string)null)
        {
        }
    }
    internal class AnalogueOutputControlAttribute : PRIRORA.UIFramework.Assigner.Annotations.AssignableControlAttribute
    {
        public AnalogueOutputControlAttribute(string name, PRIRORA.SB_16_12.AnalogueOutputParameterId parameterId) : base(name, parameterId, (string)null)
        {
        }
    }
    internal class ChannelSwitchInputControlAttribute : PRIRORA.UIFramework.Assigner.Annotations.AssignableControlAttribute
    {
        public ChannelSwitchInputControlAttribute(string name, PRIRORA.SB_16_12.ChannelSwitchInputParameterId parameterId) : base(name, parameterId, (string)null)
        {
        }
    }
    /// <summary>
    /// Sealed, unlike most of its siblings, so no further attribute can derive from it.
    /// </summary>
    internal sealed class CompensatedAnalogueInputControlAttribute : PRIRORA.UIFramework.Assigner.Annotations.AssignableControlAttribute
    {
        public CompensatedAnalogueInputControlAttribute(string name, PRIRORA.SB_16_12.CompensatedAnalogueInputParameterId parameterId) : base(name, parameterId, (string)null)
        {
        }
    }
    internal sealed class CompensatedDeviceControlAttribute : PRIRORA.UIFramework.Assigner.Annotations.AssignableControlAttribute
    {
        public CompensatedDeviceControlAttribute(string name, PRIRORA.SB_16_12.CompensatedDeviceParameterId parameterId) : base(name, parameterId, (string)null)
        {
        }
    }
    internal class DanteModuleControlAttribute : PRIRORA.UIFramework.Assigner.Annotations.AssignableControlAttribute
    {
        public DanteModuleControlAttribute(string name, PRIRORA.SB_16_12.DanteModuleParameterId parameterId) : base(name, parameterId, (string)null)
        {
        }
    }
    internal class DanteModuleWithSrcControlAttribute : PRIRORA.UIFramework.Assigner.Annotations.AssignableControlAttribute
    {

        /// <summary>
        /// DanteModuleWithSrcParameterId is a separate enum from DanteModuleParameterId, so IDs of
        /// the two module kinds cannot be mixed between these attributes.
        /// </summary>
        public DanteModuleWithSrcControlAttribute(string name, PRIRORA.SB_16_12.DanteModuleWithSrcParameterId parameterId) : base(name, parameterId, (string)null)
        {
        }
    }
    internal class DeviceControlAttribute : PRIRORA.UIFramework.Assigner.Annotations.AssignableControlAttribute
    {
        /// <summary>
        /// This is distinct from CompensatedDeviceControlAttribute, so plain and compensated device
        /// IDs cannot be swapped between the two.
        /// </summary>
        public DeviceControlAttribute(string name, PRIRORA.SB_16_12.DeviceParameterId parameterId) : base(name, parameterId, (string)null)
        {
        }
    }
    internal class DigitalInputControlAttribute : PRIRORA.UIFramework.Assigner.Annotations.AssignableControlAttribute
    {
        public DigitalInputControlAttribute(string name, PRIRORA.SB_16_12.DigitalInputParameterId parameterId) : base(name, parameterId, (string)null)
        {
        }
    }
    internal class DigitalOutputControlAttribute : PRIRORA.UIFramework.Assigner.Annotations.AssignableControlAttribute
    {
        /// <summary>
        /// The cast gives the null literal the type string, which decides the base constructor
        /// overload if more than one would accept a null third argument.
        /// </summary>
        public DigitalOutputControlAttribute(string name, PRIRORA.SB_16_12.DigitalOutputParameterId parameterId) : base(name, parameterId, (string)null)
        {
        }
    }
}
