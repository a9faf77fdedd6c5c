/*
 * Defines the severity levels for notifications and the min, max and mean operations over a frame.
 */
namespace PRIRORA.TalbeVik.HardwareMonitorLib
{
    using OpenHardwareMonitor.Hardware;
    using System.Xml.Serialization;
    using Microsoft.Win32;

    public enum NotificationSeverity { Normal, Warning, Error }

    public enum FrameOperation { Min, Max, Mean }
}
