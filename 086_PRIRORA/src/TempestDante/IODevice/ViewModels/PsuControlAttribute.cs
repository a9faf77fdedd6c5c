/*
 * Attribute tagging a property with a control name and a PsuParameterId, both passed unchanged to
 * AssignableControlAttribute.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace TempestDante.IODevice.ViewModels
{
    internal sealed class PsuControlAttribute : AssignableControlAttribute
    {
        public PsuControlAttribute(string name, PsuParameterId id) : base(name, id)
        {
        }
    }
}
