/*
 * Exposes one temperature sensor's reading as an integer-valued control under the "Temperature."
 * prefix, indexed by Number, along with a fixed overheat threshold.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.DanteStageBox;
using PRIRORA.NetworkTypes;
using DanteStageBoxGUI.ViewModels;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    [ScopeNamePrefix("Temperature.")]
    public sealed class TemperatureSensorViewModel : UIFramework.ViewModel
    {
        /// <summary>
        /// Returns the constant 72 on every read, and nothing in this class compares ValueInCelcius
        /// against it.
        /// </summary>
        public int OverHeatThreshold { get { return 72; } }
        private int    number;
        private RealAsIntAssignerControlViewModel output;

        public TemperatureSensorViewModel()
        {
            ValueInCelcius = new RealAsIntAssignerControlViewModel();
        }

        [ScopeIndexSpecifierProperty]
        public int Number
        {
            get { return number; }
            internal set { number = value; }
        }

        /// <summary>
        /// This is backed by the output field and created in the constructor, so it is never null.
        /// </summary>
        [ToolboxEditor("Value", TemperatureSensorParameterId.Value)]
        public RealAsIntAssignerControlViewModel ValueInCelcius
        {
            get { return output; }
            private set { output = value; }
        }
    }
}
