namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Stereo identification type
    /// </summary>
    public enum StereoIdentType
    {
        /// <summary>
        /// Glits is zero and so is the default identification type.
        /// </summary>
        Glits = 0,
        Ebu = 1
    }

    /// <summary>
    /// Stereo identification gain option
    /// </summary>
    public enum StereoIdentGainOption
    {
        AlignmentSignal = 0,
        MeasurementSignal = 1,
        PermittedMaxSignal = 2
    }

    /// <summary>
    /// Monitoring a stereo signal on L+R leg or R leg only or L leg only 
    /// </summary>
    public enum StereoMonitoringLegChoice : uint
    {
        [System.ComponentModel.Description("Left")]
        Left = 0,
        [System.ComponentModel.Description("Right")]
        Right,
        [System.ComponentModel.Description("L + R")]
        LeftAndRight
    }
}
