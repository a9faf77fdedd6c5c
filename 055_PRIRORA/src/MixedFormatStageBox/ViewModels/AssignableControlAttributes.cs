/*
 * Attribute types that pair a control name with a parameter id from one specific enum, each only
 * forwarding both to AssignableControlAttribute. The constructor's parameter type is what limits
 * an annotated property to one parameter family, such as analogue inputs, device settings or
 * digital outputs. All of them are internal, so only code in this assembly can apply them.
 */
using PRIRORA.MixedFormatStageBox;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace MixedFormatStageBox.ViewModels {

    /// <summary>
    /// Accepts only AnalogueInputWithLineGainParameterId, kept apart from the mic and plain
    /// analogue input variants below.
    /// </summary>
    internal class AssignableAnalogueInputWithLineGainControlAttribute : AssignableControlAttribute {
        public AssignableAnalogueInputWithLineGainControlAttribute(string controlName, AnalogueInputWithLineGainParameterId parameterId)
            : base(controlName, parameterId) {
        }
    }

    internal class AssignableAnalogueInputWithMicControlAttribute : AssignableControlAttribute {
        public AssignableAnalogueInputWithMicControlAttribute(string controlName, AnalogueInputWithMicParameterId parameterId)
            : base(controlName, parameterId) {
        }
    }

    internal class AssignableAnalogueInputControlAttribute : AssignableControlAttribute {
        public AssignableAnalogueInputControlAttribute(string controlName, AnalogueInputParameterId parameterId)
            : base(controlName, parameterId) {
        }
    }

    internal class AssignableAnalogueOutputControlAttribute : AssignableControlAttribute {
        public AssignableAnalogueOutputControlAttribute(string controlName, AnalogueOutputParameterId parameterId)
            : base(controlName, parameterId) {
        }
    }

    /// <summary>
    /// OperatingLevelViewModel applies this to its Value property with
    /// DeviceParameterId.OperatingLevelValue.
    /// </summary>
    internal class AssignableDeviceControlAttribute : AssignableControlAttribute {
        public AssignableDeviceControlAttribute(string controlName, DeviceParameterId parameterId)
            : base(controlName, parameterId) {
        }
    }

    internal class AssignableDigitalInputControlAttribute : AssignableControlAttribute {
        public AssignableDigitalInputControlAttribute(string controlName, DigitalInputParameterId parameterId)
            : base(controlName, parameterId) {
        }
    }

    /// <summary>
    /// Takes DigitalInputPairParameterId rather than DigitalInputParameterId, so pair-level and
    /// single-input parameters cannot be mixed up.
    /// </summary>
    internal class AssignableDigitalInputPairControlAttribute : AssignableControlAttribute {
        public AssignableDigitalInputPairControlAttribute(string controlName, DigitalInputPairParameterId parameterId)
            : base(controlName, parameterId) {
        }
    }

    internal class AssignableDigitalOutputControlAttribute : AssignableControlAttribute {
        public AssignableDigitalOutputControlAttribute(string controlName, DigitalOutputParameterId parameterId)
            : base(controlName, parameterId) {
        }
    }

}
