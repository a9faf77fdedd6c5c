/*
 * Attribute tagging a property with a control name and a FanParameterId, both passed unchanged to
 * AssignableControlAttribute.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace TempestDante.IODevice.ViewModels
{
    internal sealed class FanControlAttribute : AssignableControlAttribute
    {
        public FanControlAttribute(string name, FanParameterId id) : base(name, id)
        {
        }
    }
}
