// Stand-in for the OpenHardwareMonitor library (OpenHardwareMonitorLib), which cannot be had:
// only the enum members that 079_PRIRORA calls.
namespace OpenHardwareMonitor.Hardware
{
    public enum HardwareType
    {
        Mainboard,
        SuperIO,
        CPU,
        GpuNvidia,
        GpuAti,
    }

    public enum SensorType
    {
        Voltage,
        Temperature,
        Fan,
        Power,
    }
}
