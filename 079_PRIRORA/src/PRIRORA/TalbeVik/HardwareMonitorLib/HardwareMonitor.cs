/*
 * Polls the machine's hardware sensors every ten seconds and feeds the sensor readers chosen at
 * construction. The constructor picks readers by product family, only when running on a console or
 * pretending to, and subscribes to each reader's messages to re-raise them through its own
 * handler. Init must run afterwards. It opens the OpenHardwareMonitor Computer, refreshes it once
 * so readers can locate their sensors, then starts the timer and registers the HwMon console
 * commands. Each tick refreshes all hardware, then calls Update on every reader.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Timers;

using OpenHardwareMonitor.Hardware;

using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Options;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik.HardwareMonitorLib
{
	/// <summary>
	/// Refreshes values by walking the hardware tree: it calls Update on each hardware node, then
	/// recurses into its sub-hardware. Sensors and parameters are left untouched.
	/// </summary>
	public class UpdateVisitor : IVisitor
	{
		public void VisitComputer(IComputer computer)
		{
			// Traverse hands each top-level hardware item back to this visitor.
			computer.Traverse(this);
		}

		public void VisitHardware(IHardware hardware)
		{
			hardware.Update();
			foreach (IHardware subHardware in hardware.SubHardware)
			{
				subHardware.Accept(this);
			}
		}

		public void VisitSensor(ISensor sensor)
		{
		}

		public void VisitParameter(IParameter parameter)
		{
		}
	}

	public class HardwareMonitor : Singleton<HardwareMonitor>
	{
		private readonly UpdateVisitor m_updateVisitor = new UpdateVisitor();
		private Computer m_computer;
		private Timer m_updateTimer;
		/// <summary>
		/// Filled only in the constructor; Init and every tick iterate it.
		/// </summary>
		private List<SensorReader> m_sensorReaders;

		public HardwareMonitor()
		{
			// GPU support stays off here and is switched on in Init just before Open.
			m_computer = new Computer() { MainboardEnabled = true, CPUEnabled = true };
			m_sensorReaders = new List<SensorReader>();

			// Off a console the list stays empty, so ticks only refresh hardware and PrintValues
			// prints nothing.
			if (PRIRORA.UtilsLib.ProcessUtil.IsOnAConsole || PRIRORA.UtilsLib.ProcessUtil.PretendOnAConsole)
			{
				if (Options.Options.IsLiveFamily)
				{
					// The averaged CPU temperature warns above 80 and errs above 88.
					FppTemperatureSensorReader fppTemperatureSensorReader = new FppTemperatureSensorReader(80, 88);
					fppTemperatureSensorReader.m_messageEventHandler += OnStatusMessage;
					m_sensorReaders.Add(fppTemperatureSensorReader);

					// Null name with the default thresholds 300 and 1.
					FanspeedSensorReader fanSpeedSensorReaderFront = new FanspeedSensorReader(null);
					fanSpeedSensorReaderFront.m_messageEventHandler += OnStatusMessage;
					m_sensorReaders.Add(fanSpeedSensorReaderFront);

					VoltageSensorReader voltageSensorReader = new VoltageSensorReader("VCC3V", 3.1f, 2.9f);
					voltageSensorReader.m_messageEventHandler += OnStatusMessage;
					m_sensorReaders.Add(voltageSensorReader);

					VoltageSensorReader voltageSensorReaderBat = new VoltageSensorReader("VBat", 3.1f, 2.9f);
					voltageSensorReaderBat.m_messageEventHandler += OnStatusMessage;
					m_sensorReaders.Add(voltageSensorReaderBat);

				}
				else if (Options.Options.IsBroadcastFamily)
				{
					FppTemperatureSensorReader fppTemperatureSensorReader = new FppTemperatureSensorReader(80, 88);
					fppTemperatureSensorReader.m_messageEventHandler += OnStatusMessage;
					m_sensorReaders.Add(fppTemperatureSensorReader);

					// GPU frame maxima warn above 90 and err above 99.
					GpuTemperatureSensorReader gpuTemperatureSensorReader = new GpuTemperatureSensorReader(90, 99);
					gpuTemperatureSensorReader.m_messageEventHandler += OnStatusMessage;
					m_sensorReaders.Add(gpuTemperatureSensorReader);
				}
			}
		}

		protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("HardwareMonitor");

		public EventHandler<MsgEventArgs> m_messageEventHandler = null;

		/// <summary>
		/// Re-raises any reader's message with the monitor as sender.
		/// </summary>
		private void OnStatusMessage(object source, MsgEventArgs statusMessage)
		{
			m_messageEventHandler?.Invoke(this, statusMessage);
		}

		/// <summary>
		/// Runs on a timer thread every ten seconds. Hardware is refreshed before the readers
		/// update so they read the new values. A failure is traced, then rethrown only when the
		/// process is set so unhandled exceptions end it; otherwise this tick is dropped and the
		/// timer keeps running.
		/// </summary>
		private void OnTick(object source, ElapsedEventArgs e)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("TimerTick");

				m_computer.Accept(m_updateVisitor);

				foreach (SensorReader sensorReader in m_sensorReaders)
				{
					sensorReader.Update();
				}
			}
			catch (Exception ex)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "TimerTick failed with {0}", ex);
				if (PRIRORA.UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
					throw;
				return;
			}
			finally
			{
				// Runs in finally, so the debug name is cleared even when the exception is
				// rethrown.
				ThreadManager.ClearDebugName();
			}
		}

		/// <summary>
		/// Console command that lists every sensor the hardware exposes, or prints a notice when
		/// there are none.
		/// </summary>
		private void ShowSensors()
		{
			FindSensorsVisitor findSensorsVisitor = new FindSensorsVisitor();
			m_computer.Accept(findSensorsVisitor);
			if (findSensorsVisitor.Found.Count == 0)
			{
				Console.WriteLine("Cannot find any sensors");
				return;
			}
			foreach (ISensor item in findSensorsVisitor.Found)
			{
				Console.WriteLine("Hardware: {0}, Type {1}, Name {2}", item.Hardware.HardwareType, item.SensorType, item.Name);
			}
		}

		private void PrintValues()
		{
			foreach (SensorReader sensorReader in m_sensorReaders)
			{
				List<SensorReading> currentReadings = sensorReader.GetCurrentReadings();
				for (int i = 0; i < currentReadings.Count; i++)
				{
					// Null entries are skipped. The printed index is the reading's position in the
					// list, so gaps show where entries were null.
					if (currentReadings[i] != null)
					{
						SensorValueFormats sensorValueFormats = new SensorValueFormats();
						string valueOrDefault = sensorValueFormats.GetValueOrDefault(currentReadings[i].SensorType);
						// The format is '{1} {2}: ' plus the type's value format, fed the value,
						// label and index. A temperature of 45.5 at index 0 prints as the label
						// followed by '0: 45.50C'.
						Console.WriteLine(string.Format("{1} {2}: " + valueOrDefault, currentReadings[i].Value, sensorReader.Label, i));
					}
				}
			}
		}

		private void AddCommands()
		{
			CmdLevel hwMonLevel = new CmdLevel("HwMon", "Hardware Monitor");
			hwMonLevel.AddCmd(new Cmd("ShowSensors", "Prints all enabled sensors in hardware, including those we are not reading", ShowSensors));
			hwMonLevel.AddCmd(new Cmd("PrintValues", "Prints the current values of all sensors we are reading", PrintValues));
			Singleton<Interp>.Instance.AddCmd(hwMonLevel);
		}

		/// <summary>
		/// Call after construction. Readers can locate their sensors only after Open and a first
		/// refresh, and the timer starts last so the first tick sees located sensors.
		/// </summary>
		public void Init()
		{
			m_computer.GPUEnabled = true;
			m_computer.Open();
			m_computer.Accept(m_updateVisitor);
			foreach (SensorReader sensorReader in m_sensorReaders)
			{
				sensorReader.FindSensorsAndAdd(m_computer);
			}
			// 10000 ms gives one tick every ten seconds. System.Timers.Timer repeats by default
			// and raises Elapsed on a thread-pool thread.
			m_updateTimer = new Timer(10000);
			m_updateTimer.Elapsed += OnTick;
			m_updateTimer.Enabled = true;

			AddCommands();
		}
	}
}
