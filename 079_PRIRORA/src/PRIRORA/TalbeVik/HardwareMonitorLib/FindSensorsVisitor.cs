/*
 * Collects the OpenHardwareMonitor sensors matching an optional name, sensor type and hardware
 * type while the library walks its computer, hardware and sensor tree through the IVisitor
 * callbacks. VisitComputer and VisitHardware only recurse into children; VisitSensor applies the
 * filters and appends matches to Found, where a null criterion matches everything.
 */
using OpenHardwareMonitor.Hardware;
using System.Collections.Generic;

namespace PRIRORA.TalbeVik.HardwareMonitorLib
{
    public class FindSensorsVisitor : IVisitor
    {
        public FindSensorsVisitor(string name = null, SensorType? sensorType = null, HardwareType? hardwareType = null)
        {
            Name = name;
            SensorType = sensorType;
            HardwareType = hardwareType;

            Found = new List<ISensor>();
        }

        private string _name;
        /// <summary>
        /// The criteria can be set from outside but read only inside the class, through their
        /// private getters.
        /// </summary>
        public string Name
        {
            private get { return _name;  }
            set
            {
                _name = value;
            }
        }

        private HardwareType? _hardwareType;
        public HardwareType? HardwareType
        {
            private get { return _hardwareType; }
            set
            {
                _hardwareType = value;
            }
        }

        private SensorType? _sensorType;
        public SensorType? SensorType
        {
            private get { return _sensorType; }
            set
            {
                _sensorType = value;
            }
        }

        private List<ISensor> _found;
        /// <summary>
        /// Found is never cleared, so reusing one visitor for several traversals accumulates every
        /// match.
        /// </summary>
        public List<ISensor> Found
        {
            get { return _found; }
            private set
            {
                _found = value;
            }
        }

        public void VisitComputer(IComputer computer)
        {
            computer.Traverse(this);
        }

        public void VisitHardware(IHardware hardware)
        {
            hardware.Traverse(this);
        }

        public void VisitSensor(ISensor sensor)
        {
            // The name comparison is exact and case-sensitive: a Name of VCore rejects a sensor
            // named vcore.
            if (Name != null)
                if (Name != sensor.Name) return;

            if (SensorType != sensor.SensorType)
                if (SensorType != null) return;

            // The hardware type tested is that of the hardware directly owning the sensor, not of
            // any parent hardware.
            if (HardwareType != sensor.Hardware.HardwareType)
                if (HardwareType != null) return;

            Found.Add(sensor);
        }

        public void VisitParameter(IParameter parameter)
        {
        }

    }
}
