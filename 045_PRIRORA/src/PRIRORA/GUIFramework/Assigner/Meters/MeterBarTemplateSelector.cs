namespace PRIRORA.GUIFramework.Assigner.Meters
{
    using System.Windows;
    using System.Windows.Controls;
    using static DisplayUtils.MeterFormatConverter;
    using DisplayUtils.Meters;

    /// <summary>
    /// Selects between standard and Daw meter bar templates. Both daw and standard meter bars will use the same controller, so this will
    /// allow us to make UI within the controller without the need for multiple layers of type checking. Until we move to MVVM which
    /// isn't going to happen anytime soon.
    /// </summary>
    public class MeterBarTemplateSelector : DataTemplateSelector
    {
        private DataTemplate m_signalMeterTemplate;

        private DataTemplate m_dawSignalMeterTemplate;

        public MeterBarTemplateSelector()
        {
        }

        public DataTemplate SignalMeterTemplate
        {
            get => m_signalMeterTemplate;

            set => m_signalMeterTemplate = value;
        }

        public DataTemplate DawSignalMeterTemplate
        {
            get => m_dawSignalMeterTemplate;

            set => m_dawSignalMeterTemplate = value;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Only the first meter entry decides. An empty entry list, a non-Daw first entry or an
            // unset Daw template all fall through to the standard template.
            if (item is SingleMeterBarInfo meterInfo && meterInfo.MeterEntries.Count > 0 && meterInfo.MeterEntries[0].IsDawMeter() && DawSignalMeterTemplate != null)
            {
                return DawSignalMeterTemplate;
            }

            // With no SignalMeterTemplate set, the base DataTemplateSelector returns null, so no
            // template is chosen.
            return SignalMeterTemplate ??
                    base.SelectTemplate(item, container);
        }
    }
}
