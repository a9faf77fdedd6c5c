namespace PRIRORA.DanteStageBox
{
    using WelveZo;

    /// <summary>
    /// Each member maps to its device parameter through the ParameterId attribute, not its numeric
    /// value.
    /// </summary>
    public enum FanParameterId
    {
        [ParameterId(ParameterId.FanSpeed)]
        SpeedRpm,

        [ParameterId(ParameterId.FanStatus)]
        Status
    }

    public enum PsuParameterId
    {
        [ParameterId(ParameterId.PsuStatus)]
        Status
    }

    public enum TemperatureSensorParameterId
    {
        /// <summary>
        /// Value is read as degrees Celsius.
        /// </summary>
        [ParameterId(ParameterId.Temperature)]
        ValueInCelcius,

        /// <summary>
        /// The temperature at which the sensor reports over heat; shown by the view model, no
        /// device parameter is registered for it.
        /// </summary>
        OverHeatThreshold
    }
}
