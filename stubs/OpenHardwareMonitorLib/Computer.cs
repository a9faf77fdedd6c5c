// Stand-in for the OpenHardwareMonitor library (OpenHardwareMonitorLib), which cannot be had.
// This Computer reports no hardware and so no sensors.
namespace OpenHardwareMonitor.Hardware
{
    public class Computer : IComputer
    {
        public bool MainboardEnabled { get; set; }
        public bool CPUEnabled { get; set; }
        public bool GPUEnabled { get; set; }

        public void Open()
        {
        }

        public void Accept(IVisitor visitor)
        {
            visitor.VisitComputer(this);
        }

        public void Traverse(IVisitor visitor)
        {
            // No hardware: there is nothing to visit.
        }
    }
}
