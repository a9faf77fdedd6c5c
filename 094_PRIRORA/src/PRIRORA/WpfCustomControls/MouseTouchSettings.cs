namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// Timings of mouse and touch gestures shared by the controls.
    /// </summary>
    public static class MouseTouchSettings
    {
        /// <summary>
        /// How long, in milliseconds, a press must last to count as a hold.
        /// </summary>
        public static int PressHoldDuration { get; set; } = 500;
    }
}
