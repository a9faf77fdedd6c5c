/*
 * Represents one numbered temperature sensor as two RealAsIntAssignerControlViewModel controls,
 * one for the reading and one for the over-heat threshold. The class attribute gives its scope the
 * "Temperature." prefix and Number supplies the scope index. Each property's attribute pairs a
 * control name with a TemperatureSensorParameterId.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

using global::PRIRORA.DanteStageBox;

using global::TempestDante.IODevice.ViewModels;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    [ScopeNamePrefix("Temperature.")]
    public sealed class TemperatureSensorViewModel : ContainerViewModel
    {
        private int number;
        private RealAsIntAssignerControlViewModel valueContainer;
        private RealAsIntAssignerControlViewModel overHeatContainer;

        /// <summary>
        /// The field assignments inside the call make the registered children the same instances
        /// the properties return.
        /// </summary>
        public TemperatureSensorViewModel()
        {
            // Create all Child Assigner controls and add to scope.
            this.AddChildren(valueContainer = new RealAsIntAssignerControlViewModel(),
                             overHeatContainer = new RealAsIntAssignerControlViewModel());
        }

        /// <summary>
        /// Get or set the sensor number for this instance.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int Number
        {
            get => number;
            // Setting Number raises no PropertyChanged.
            set => number = value;
        }

        [TemperatureSensorControl("Value", TemperatureSensorParameterId.ValueInCelcius)]
        public RealAsIntAssignerControlViewModel ValueInCelsius
        {
            get => valueContainer;
            private set => valueContainer = value;
        }

        /// <summary>
        /// Pairs the control name "OverHeatThreshold" with
        /// TemperatureSensorParameterId.OverHeatThreshold.
        /// </summary>
        [TemperatureSensorControl("OverHeatThreshold", TemperatureSensorParameterId.OverHeatThreshold)]
        public RealAsIntAssignerControlViewModel OverHeatThresholdInCelsius
        {
            get => overHeatContainer;
            private set => overHeatContainer = value;
        }
    }
}
