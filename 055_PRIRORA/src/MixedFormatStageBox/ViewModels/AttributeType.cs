/*
 * Defines eight attribute types deriving from AssignableControlAttribute, one per parameter-id
 * enum type: analogue input with line gain, with mic, plain analogue input, analogue output,
 * device, digital input, digital input pair and digital output. Each constructor only forwards its
 * caption and typed id to the base, with null as the third argument. The class picked therefore
 * fixes which id type an annotation may carry.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.MixedFormatStageBox;

namespace MixedFormatStageBox.ViewModels
{
    /// <summary>
    /// With no access modifier, MethodHelper is internal by default, the same as the other seven
    /// classes.
    /// </summary>
    class MethodHelper : AssignableControlAttribute
    {
        public MethodHelper(string caption, AnalogueInputWithLineGainParameterId parameterId)
            : base(caption, parameterId, null)
        { }
    }
 
    internal class ComponentInvoker : AssignableControlAttribute
    {
        public ComponentInvoker(string caption, AnalogueInputWithMicParameterId parameterId)
            : base(caption, parameterId, null)
        { }
    }

    /// <summary>
    /// Takes plain AnalogueInputParameterId values, a separate type from the mic and line-gain
    /// enums above.
    /// </summary>
    internal class TemplateEventArgs : AssignableControlAttribute
    {
        public TemplateEventArgs(string caption, AnalogueInputParameterId parameterId)
            : base(caption, parameterId, null)
        { }
    }

    internal class TemplateManager : AssignableControlAttribute
    {
        public TemplateManager(string caption, AnalogueOutputParameterId parameterId)
            : base(caption, parameterId, null)
        { }
    }

    internal class PluginSite : AssignableControlAttribute
    {
        public PluginSite(string caption, DeviceParameterId parameterId)
            : base(caption, parameterId, null)
        { }
    }

    internal class SymbolScope : AssignableControlAttribute
    {
        public SymbolScope(string caption, DigitalInputParameterId parameterId)
            : base(caption, parameterId, null)
        { }
    }

    /// <summary>
    /// Pair ids use their own enum, so SymbolScope cannot be given a pair id, nor DeploymentTable a
    /// single-input id.
    /// </summary>
    internal class DeploymentTable : AssignableControlAttribute
    {
        public DeploymentTable(string caption, DigitalInputPairParameterId parameterId)
            : base(caption, parameterId, null)
        { }
    }

    internal class TemplateSettings : AssignableControlAttribute
    {
        public TemplateSettings(string caption, DigitalOutputParameterId parameterId)
            : base(caption, parameterId, null)
        { }
    }
}
