// Stand-in for the OpenHardwareMonitor library (OpenHardwareMonitorLib), which cannot be had:
// only the interface members that 079_PRIRORA calls.
namespace OpenHardwareMonitor.Hardware
{
    public interface IVisitor
    {
        void VisitComputer(IComputer computer);
        void VisitHardware(IHardware hardware);
        void VisitSensor(ISensor sensor);
        void VisitParameter(IParameter parameter);
    }

    public interface IElement
    {
        void Accept(IVisitor visitor);
        void Traverse(IVisitor visitor);
    }

    public interface IComputer : IElement
    {
    }

    public interface IHardware : IElement
    {
        HardwareType HardwareType { get; }
        IHardware[] SubHardware { get; }
        ISensor[] Sensors { get; }
        void Update();
    }

    public interface ISensor : IElement
    {
        IHardware Hardware { get; }
        SensorType SensorType { get; }
        string Name { get; }
        float? Value { get; }
    }

    public interface IParameter : IElement
    {
    }
}
