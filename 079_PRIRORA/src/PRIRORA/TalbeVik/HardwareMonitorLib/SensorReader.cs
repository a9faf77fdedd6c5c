/*
 * Holds a list of OpenHardwareMonitor sensors chosen by hardware type, sensor type and name, turns
 * their current values into SensorReading objects graded by a NotificationLevels instance, and
 * hands each reading to a list of HardwareHealthNotifier objects. FindSensorsAndAdd fills the list
 * by running a FindSensorsVisitor over a Computer; AddSensor and RemoveSensor change it directly.
 * Update and GetCurrentReadings both read values through ProcessOneSensor. Update needs the
 * notifier list, set by the longer constructor or SetNotification, before it is called, since the
 * field starts null.
 */
using OpenHardwareMonitor.Hardware;
using System.Collections.Generic;
using System.Diagnostics;

namespace PRIRORA.TalbeVik.HardwareMonitorLib
{
    public class SensorReader
    {
        protected readonly HardwareType? m_hardwareType;
        protected readonly SensorType? m_sensorType;
        protected readonly string m_name;
        /// <summary>
        /// Set by subclasses; it forms the first part of Label.
        /// </summary>
        protected string m_description = "";

        private NotificationLevels m_notificationLevels;
        private List<HardwareHealthNotifier> m_notifiers;
        private readonly List<ISensor> m_sensors = new List<ISensor>();

        public SensorReader(HardwareType? hardwareType, SensorType? sensorType, string name)
        {
            m_hardwareType = hardwareType;
            m_sensorType = sensorType;
            m_name = name;
        }

        public SensorReader(HardwareType? hardwareType, SensorType? sensorType, string name,
            NotificationLevels notificationLevels, List<HardwareHealthNotifier> notifiers) :
            this(hardwareType, sensorType, name)
        {
            m_notificationLevels = notificationLevels;
            m_notifiers = notifiers;
        }
        
        private static readonly Severity.SeverityTraceSource _log = new Severity.SeverityTraceSource("SensorReader");

        public void SetNotification(NotificationLevels notificationLevels, List<HardwareHealthNotifier> notifiers)
        {
            m_notificationLevels = notificationLevels;
            m_notifiers = notifiers;
        }

        public void Update()
        {
            // Each sensor's reading goes to every notifier before the next sensor is read;
            // lastReading is true only for the final sensor, so with three sensors it is true at
            // index 2. A sensor without a value passes a null reading, and with no sensors no
            // notifier is called.
            for (int i = 0; i < m_sensors.Count; i++)
            {
                SensorReading sensorReading = ProcessOneSensor(m_sensors[i], i);

                foreach (HardwareHealthNotifier notifier in m_notifiers)
                {
                    bool lastReading = (i == m_sensors.Count - 1);
                    notifier.Update(lastReading, sensorReading);
                }
            }
        }

        /// <summary>
        /// Returns one entry per sensor in list order, null for a sensor that currently has no
        /// value, and calls no notifier.
        /// </summary>
        public List<SensorReading> GetCurrentReadings()
        {
            var sensorReadings = new List<SensorReading>();

            for (int i = 0; i < m_sensors.Count; i++)
            {
                SensorReading sensorReading = ProcessOneSensor(m_sensors[i], i);
                sensorReadings.Add(sensorReading);
            }

            return sensorReadings;
        }

        /// <summary>
        /// Grades the value through m_notificationLevels.Severity and records it with the sensor
        /// type; index only labels the trace line.
        /// </summary>
        private SensorReading ProcessOneSensor(ISensor sensor, int index)
        {
            SensorReading rc;
            if (sensor.Value != null)
            {
                float value = (float)sensor.Value;
                SensorType sensorType = sensor.SensorType;
                rc = new SensorReading(sensorType, m_notificationLevels, value,
                    m_notificationLevels.Severity(value));

                string fmt = new SensorValueFormats().GetValueOrDefault(sensorType);
                // In the trace text {1} is Label and {2} the sensor index, while fmt, chosen by
                // sensor type, formats the value as {0}.
                _log.TraceEvent(TraceEventType.Verbose, 0, string.Format("{1} {2}: " + fmt, value, Label, index));
            }
            else
            {
                _log.TraceEvent(TraceEventType.Warning, 0, "Sensor {0} has no value", sensor.Name);
                rc = null;
            }
            return rc;
        }

        /// <summary>
        /// When no sensor matches, an error is traced and the list stays unchanged; matches are
        /// appended, so calling this twice adds the same sensors twice.
        /// </summary>
        public void FindSensorsAndAdd(Computer computer)
        {
            var vis = new FindSensorsVisitor(m_name, m_sensorType, m_hardwareType);
            computer.Accept(vis);

            if (vis.Found.Count == 0)
            {
                _log.TraceEvent(TraceEventType.Error, 0, "Cannot find any sensors of type '{0}' in hardware '{1}' with the name of {2}", m_sensorType.ToString(), m_hardwareType.ToString(), m_name);
                return;
            }

            m_sensors.AddRange(vis.Found);
        }

        public void AddSensor(ISensor sensor)
        {
            m_sensors.Add(sensor);
        }

        public void RemoveSensor(ISensor sensor)
        {
            m_sensors.Remove(sensor);
        }

        /// <summary>
        /// Returns the live list, so changes by a caller alter what Update and GetCurrentReadings
        /// read.
        /// </summary>
        public List<ISensor> Sensors => m_sensors;

        /// <summary>
        /// A space separates description and name only when both are non-empty: Voltage and VCore
        /// give "Voltage VCore", while an empty description gives just "VCore".
        /// </summary>
        public string Label => m_description + (string.IsNullOrEmpty(m_name) == false && string.IsNullOrEmpty(m_description) == false ? " " : "") + m_name;
    }
}
