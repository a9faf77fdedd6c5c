using System.Collections.Generic;
using OpenHardwareMonitor.Hardware;
using PRIRORA.TalbeVik.HardwareMonitorLib;
using PRIRORA.UtilsLib;
using Xunit;

namespace NetworkIO.Tests.TalbeVik
{
    /// <summary>
    /// The HwMon level, registered by the hardware monitor's Init and run on typed input.
    /// </summary>
    [Collection("Console")]
    public class HwMonLevelTests
    {
        [Fact]
        public void ShowSensorsReportsTheSensorsTheHardwareHas()
        {
            Singleton<HardwareMonitor>.Instance.Init();

            string output = TalbeVikLevelTests.Type("HwMon ShowSensors\n");

            // The OpenHardwareMonitor stand-in has no hardware, so no sensor is found.
            Assert.Contains("Cannot find any sensors", output);
        }

        private sealed class Sensor : ISensor
        {
            public Sensor(SensorType sensorType, float value) { SensorType = sensorType; Value = value; }
            public IHardware Hardware => null;
            public SensorType SensorType { get; }
            public string Name => SensorType.ToString();
            public float? Value { get; }
            public void Accept(IVisitor visitor) => visitor.VisitSensor(this);
            public void Traverse(IVisitor visitor) { }
        }

        [Fact]
        public void AFanReaderReportsAgainAfterAFrameOfMixedSensorTypes()
        {
            var reader = new FanspeedSensorReader("Front");
            var messages = new List<string>();
            reader.m_messageEventHandler += (source, message) => messages.Add(message.Message);
            var temperature = new Sensor(SensorType.Temperature, 40);
            reader.AddSensor(new Sensor(SensorType.Fan, 100));
            reader.AddSensor(temperature);

            // The frame mixes sensor types, so it is rejected and nothing is reported.
            reader.Update();
            Assert.Empty(messages);

            reader.RemoveSensor(temperature);
            reader.Update();

            Assert.Equal(new[] { "Front Fanspeed is low" }, messages);
        }
    }
}
