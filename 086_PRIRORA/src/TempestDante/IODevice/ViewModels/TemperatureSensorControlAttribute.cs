/*
 * Attribute pairing a control name with a TemperatureSensorParameterId;
 * TemperatureSensorViewModel's ValueInCelsius and OverHeatThresholdInCelsius properties carry it.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace TempestDante.IODevice.ViewModels
{
    internal sealed class TemperatureSensorControlAttribute : AssignableControlAttribute
    {
        public TemperatureSensorControlAttribute(string name, TemperatureSensorParameterId id) : base(name, id)
        {
        }
    }
}
