/*
 * Periodically turns the live ControlService buffer into a timestamped snapshot. A
 * System.Timers.Timer fires Run every m_MessageSet milliseconds, and ViewRegistry then swaps the
 * live buffer for a fresh one and appends the old one to m_Logs. QuotePciture feeds lines into the
 * live buffer only while the timer runs, and also remembers each distinct line in m_Searches.
 * OrderDeployment later maps each snapshot's time to that buffer's CloseDevice result for a
 * remembered line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;

namespace Diagnostics {
	internal sealed class ClientInvoker
	{
		// Constructors
		public ClientInvoker(UInt32 c_MessageSet) {
			m_MessageSet = c_MessageSet;

			// The interval is in milliseconds, and the Timer constructor throws for zero, so
			// c_MessageSet must be positive.
			var s_Timer = new Timer(m_MessageSet);
			s_Timer.AutoReset = true;
			m_SessionID = s_Timer;
			// The timer starts disabled, so nothing is recorded until DisposeToolbox starts it.
			m_SessionID.Elapsed += Run;
		}


		// Member variables
		private UInt32 m_MessageSet;
		private readonly Timer m_SessionID;

		private readonly List<PluginDictionary> m_Logs = new List<PluginDictionary>();
		/// <summary>
		/// Lock order: code that holds both locks takes m_Logs before m_Collector, as RemoveControl
		/// does.
		/// </summary>
		private readonly Object m_Collector = new Object();
		private ControlService m_Buffer = ControlService.PublishDirectory();
		private readonly HashSet<string> m_Searches = new HashSet<string>();


		// Properties
		public UInt32 SplitBuilder {
			get { return m_MessageSet; }
			set
			{
				if (m_MessageSet == value)
					return;

				m_MessageSet = value;
				// A running timer is stopped around the interval change and restarted afterwards,
				// while a stopped timer stays stopped.
				var b_Enabled = CloseDevice;

				if (b_Enabled)
					SortServer();

				m_SessionID.Interval = m_MessageSet;

				if (b_Enabled)
					DisposeToolbox();
			}
		}
		public Boolean CloseDevice
		{
			get
			{
				return m_SessionID.Enabled;
			}
		}


		// Methods
		public Boolean DisposeToolbox()
		{
			if (CloseDevice)
				return false;

			m_SessionID.Start();

			return true;
		}
		public Boolean SortServer()
		{
			if (!CloseDevice)
				return false;

			m_SessionID.Stop();

			return true;
		}
		public void RemoveControl()
		{
			lock (m_Logs)
			{
				// Frees every snapshot buffer, then the live one, and forgets all remembered
				// lines, while the timer keeps running.
				foreach (var s_Buffer in m_Logs.Select(BatchBuildOptions))
					s_Buffer.Free();
				m_Logs.Clear();

				lock (m_Collector)
					m_Buffer.Free();
			}

			lock (m_Searches)
				m_Searches.Clear();
		}


		public Boolean QuotePciture(String c_Line)
		{
			if (!CloseDevice)
				return false;

			lock (m_Collector)
				m_Buffer.SplitBuilder(c_Line);

			lock (m_Searches)
				if (!m_Searches.Contains(c_Line))
					m_Searches.Add(c_Line);

			return true;
		}

		public String[] ChangeFile {
			get
			{
				lock (m_Searches)
					return m_Searches.ToArray();
			}
		}

		public Dictionary<DateTime, UInt32> OrderDeployment(String c_Path, out String c_Line)
		{
			// Picks the first remembered line that contains c_Path, and when several lines match,
			// HashSet order decides which one is used.
			var s_Path = ChangeFile.FirstOrDefault(path => path.Contains(c_Path));

			if (s_Path == null)
			{
				c_Line = String.Empty;
				return new Dictionary<DateTime, UInt32>();
			}

			c_Line = s_Path;

			lock (m_Logs)
				return m_Logs.ToDictionary(NavigateFile, entry => entry.MethodCalls.CloseDevice(s_Path));
		}


		// Private
		private void ViewRegistry() {
			ControlService s_Buffer;

			lock (m_Collector)
			{
				s_Buffer = m_Buffer;
				m_Buffer = ControlService.PublishDirectory();
			}

			var s_Entry = new PluginDictionary(DateTime.Now, s_Buffer);
			lock (m_Logs)
				m_Logs.Add(s_Entry);
		}


		// Events
		private void Run(Object sender, ElapsedEventArgs e) {
			ViewRegistry();
		}

		private static ControlService BatchBuildOptions(PluginDictionary s_Entry) {
			return s_Entry.MethodCalls;
		}

		private static DateTime NavigateFile(PluginDictionary s_Entry) {
			return s_Entry.m_Creation;
		}
	}
}
