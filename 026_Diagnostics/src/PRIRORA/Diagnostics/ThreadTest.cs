/*
 * Measures how late threads wake up: one background thread per ThreadPriority value repeatedly
 * waits 1ms on an event that is never signalled and records the gap between timestamps in a
 * per-priority LatencyStore held in _dict. The constructor registers interpreter commands at the
 * "Threadtest" level for showing and resetting statistics, starting and stopping the threads,
 * inspecting and setting thread pool limits, and throwing an unhandled exception on a new thread.
 * Command handlers and worker threads coordinate only through each store's RunState: StartThreads
 * sets Starting, Runner moves Starting to Running and later to Exited, and MarkForExit sets
 * Exiting so the Runner loop ends. Latencies over 40ms are traced, and Normal priority ones are
 * also passed to ThreadTestMessageCallback when messages are switched on.
 */
namespace PRIRORA.Diagnostics
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Linq;
  using System.Threading;
  using CmdInterp;
  using Severity;
  using UtilsLib;

  /// <summary>Class for testing CPU scheduling latency</summary>
  /// <remarks>
  ///   Cpu scheduling latency is especially affected by overclocking
  ///   which is very bad when it happens, we need to try and detect this.
  /// </remarks>
  public class ThreadTest
  {
    private static readonly SeverityTraceSource _trace = new SeverityTraceSource("ThreadTest");
    /// <summary>
    /// Entries are added by StartThreads and never removed, so statistics survive a Stop followed
    /// by Start.
    /// </summary>
    private readonly Dictionary<ThreadPriority, LatencyStore> _dict = new Dictionary<ThreadPriority, LatencyStore>();
    /// <summary>
    /// Only set from the constructor when threads start immediately; otherwise it stays 0.
    /// </summary>
    private int _startDelaySeconds;
    private bool _showMessages;

    /// <summary>Constructor for thread test that registers commands with the command line interpreter</summary>
    /// <param name="startDelaySeconds">Startup delay - to avoid latency during initialization</param>
    /// <param name="startThreads">True to start the threads straight away</param>
    public ThreadTest(int startDelaySeconds = 0, bool startThreads = true)
    {
      CmdInterp.CmdLevel level = Singleton<CmdInterp.Interp>.Instance.FindOrAddLevel("Threadtest", "The Thread Tester.");
      level.AddCmd(new Cmd("RUntimes", "Show minimum and maximum run times", ShowRunTimes));
      level.AddCmd(new Cmd("REset", "Reset minimum and maximum runtimes", Reset));
      level.AddCmd(new Cmd("Chaos", "Try and cause an unhandled exception", Chaos));
      level.AddCmd(new Cmd("POol", "Show available Threadpool threads", TpStatus));
      level.AddCmd(
        new Cmd(
          "POolMIn",
          "Set the minimum number of Threadpool threads <worker> <completion port>",
          TpMin,
          new MandatoryArgument("worker min", "Min Number of worker threads"),
          new MandatoryArgument("completion port min", "Min number of completion port threads")));
      level.AddCmd(
        new Cmd(
          "POolMAx",
          "Set the maximum number of Threadpool threads <worker> <completion port>",
          TpMax,
          new MandatoryArgument("worker max", "Max Number of worker threads"),
          new MandatoryArgument("completion port max", "Max number of completion port threads")));
      level.AddCmd(new Cmd("Message", "Toggles showing of latency messages by calling the message callback", ShowMessages));
      level.AddCmd(new Cmd("Start", "Start the latency checking threads if they're not already running", Start));
      level.AddCmd(new Cmd("STop", "Stop the latency checking threads if they're running", Stop));

      // When false, no threads exist until the Start command runs, and ShowRunTimes reports that
      // the threads are not running because _dict is empty.
      if (startThreads)
      {
        _startDelaySeconds = startDelaySeconds;
        StartThreads();
      }
    }

    /// <summary>Method for third parties to subscribe to latency checking events</summary>
    public event EventHandler<ThreadTestEventArgs> ThreadTestMessageCallback;

    private void StartThreads()
    {
      foreach (ThreadPriority priority in Enum.GetValues(typeof(ThreadPriority)))
      {
        if (!_dict.ContainsKey(priority))
        {
          _dict.Add(priority, new LatencyStore());
        }

        // Only stores already Running are skipped, so Start does not add a second thread for those
        // priorities.
        if (_dict[priority].ThreadState == RunState.Running)
        {
          continue;
        }

        // Must be set before the thread starts, because Runner enters its loop only when it sees
        // Starting; any other state makes it go straight to Exited.
        _dict[priority].ThreadState = RunState.Starting;
        Thread thread = new Thread(Runner)
                          {
                            IsBackground = true,
                            Priority = priority,
                            Name = $"EventThreadtest {priority}"
                          };
        // The priority is passed as the start argument and unboxed again in Runner.
        thread.Start(priority);

        ThreadManager.Add(thread);
      }
    }

    private void MarkForExit()
    {
      foreach (KeyValuePair<ThreadPriority, LatencyStore> kvp in _dict)
      {
        // Exited stores are left alone so that Stop's wait for every store to reach Exited can
        // finish.
        if (kvp.Value.ThreadState.IsIn(RunState.Running, RunState.Starting))
        {
          kvp.Value.ThreadState = RunState.Exiting;
        }
      }
    }


    private void Start()
    {
      Console.Write("Starting event test threads.");
      // No delay on a manual start, because Runner only switches to Running after the delay and
      // the loop below would wait for it.
      _startDelaySeconds = 0;
      StartThreads();

      // Polls once a second until every priority's store is Running; ThreadPriority has five
      // values, so five Running stores end the wait.
      while (_dict.Where(k => k.Value.ThreadState == RunState.Running).Select(k => k.Value.ThreadState).ToList().Count < Enum.GetValues(typeof(ThreadPriority)).Length)
      {
        Console.Write(".");
        Thread.Sleep(1000);
      }
      Console.WriteLine();
      Console.WriteLine("Threads started.");
    }

    private void Stop()
    {
      Console.Write("Stopping event test threads.");
      MarkForExit();

      // Each Runner sees the Exiting flag after its current 1ms wait and sets Exited, which ends
      // this wait.
      while (_dict.Where(k => k.Value.ThreadState != RunState.Exited).ToList().Count > 0)
      {
        Console.Write(".");
        Thread.Sleep(1000);
      }

      Console.WriteLine();
      Console.WriteLine("Threads stopped.");
    }

    private void ShowMessages()
    {
      _showMessages = !_showMessages;
      Console.WriteLine("{0} latency messages on status bar.", _showMessages ? "Show" : "Don't show");
    }

    private void TpMax(UserArgumentValues args)
    {
      int maxWt;
      args.GetInt32ValueForArgument("worker max", out maxWt);

      int maxCp;
      args.GetInt32ValueForArgument("completion port max", out maxCp);

      // ThreadPool.SetMaxThreads returns false and leaves the limits unchanged when the values are
      // invalid, for example below the current minimum.
      ThreadPool.SetMaxThreads(maxWt, maxCp);
    }

    private void TpMin(UserArgumentValues args)
    {
      int minWt;
      args.GetInt32ValueForArgument("worker min", out minWt);

      int minCp;
      args.GetInt32ValueForArgument("completion port min", out minCp);

      // ThreadPool.SetMinThreads returns false and leaves the limits unchanged when the values
      // exceed the current maximum.
      ThreadPool.SetMinThreads(minWt, minCp);
    }

    private void TpStatus()
    {
      int availWt;
      int availCp;
      // Available threads are the maximum minus those currently busy.
      ThreadPool.GetAvailableThreads(out availWt, out availCp);

      int minWt;
      int minCp;
      ThreadPool.GetMinThreads(out minWt, out minCp);

      int maxWt;
      int maxCp;
      ThreadPool.GetMaxThreads(out maxWt, out maxCp);

      Console.WriteLine("Worker Threads ..........  Min:{0} Max{1} Available{2}", minWt, maxWt, availWt);
      Console.WriteLine("Completion Port Threads .. Min:{0} Max{1} Available{2}", minCp, maxCp, availCp);
    }

    private void ShowRunTimes()
    {
      Console.WriteLine("{0} High resolution timers", Stopwatch.IsHighResolution ? "Using" : "Not using");
      Console.WriteLine();

      if (_dict.Count > 0)
      {
        Console.WriteLine("Event wait 1ms test data:");
        foreach (KeyValuePair<ThreadPriority, LatencyStore> kvp in _dict)
        {
          Console.WriteLine("    {0} {1}", kvp.Key.ToString().PadRight(12), kvp.Value);
        }
      }
      else
      {
        Console.WriteLine("Event wait threads not running - use the \"Start\" command to start them to get info here on thread latency...");
      }
    }

    private void Reset()
    {
      foreach (KeyValuePair<ThreadPriority, LatencyStore> kvp in _dict)
      {
        // Only the statistics are cleared; thread states are kept, and running threads keep adding
        // samples.
        kvp.Value.Reset();
      }
    }

    private void Chaos()
    {
      // The new thread is a foreground thread, and by default an unhandled exception on any thread
      // ends the process.
      Thread t = new Thread(Cause);
      t.Start();
    }

    private static void Cause()
    {
      throw new Exception("Cause some unhandled exception chaos to see how the system copes with it.");
    }

    private void Runner(object priorityObj)
    {
      ThreadManager.Add((string) null);

      // Run our test with the desired thread priority
      ThreadPriority priority = (ThreadPriority) priorityObj;
      try
      {
        // Sleeps before the first timestamp so startup work is not measured; if MarkForExit runs
        // during this delay the state becomes Exiting and the loop below is skipped.
        Thread.Sleep(_startDelaySeconds * 1000);

        // Store a timestamp here instead of diffing datetime.now as that takes too long, and we can get
        // some way off readings.
        long ts = Stopwatch.GetTimestamp();

        using (AutoResetEvent ev = new AutoResetEvent(false))
        {
          if (_dict[priority].ThreadState == RunState.Starting)
          {
            _dict[priority].ThreadState = RunState.Running;

            // Keep going until we're told otherwise
            while (!LifetimeManagement.ApplicationHasBegunShuttingDown && _dict[priority].ThreadState == RunState.Running)
            {
              // The event is never set, so each wait times out after about 1ms; the recorded gap
              // is that 1ms plus any scheduling delay, e.g. 25ms between timestamps records 25ms
              // of ticks.
              ev.WaitOne(1);

              // ... and check how long it took to get back here
              long lastStopwatch = Stopwatch.GetTimestamp();
              // Raw Stopwatch ticks are stored and only converted to milliseconds when displayed.
              _dict[priority].AddLatency(lastStopwatch - ts);
              float latencyMs = StopwatchHelperFunctions.TimestampTicksToMilliseconds(lastStopwatch - ts);
              // Over 100ms is logged as a Warning and over 40ms as Information, e.g. 55ms gives
              // Information; only the Normal priority thread raises the callback.
              if (latencyMs > 100.0)
              {
                _trace.TraceEvent(TraceEventType.Warning, 0, "{0} priority thread ran after {1}ms", priority, StopwatchHelperFunctions.TimestampTicksToMilliseconds(lastStopwatch - ts));
                if (priority == ThreadPriority.Normal)
                {
                  DisplayLatencyCallback($"{ProcessUtil.ExecutableName} thread latency of {latencyMs}");
                }
              }
              else if (latencyMs > 40.0)
              {
                _trace.TraceEvent(TraceEventType.Information, 0, "{0} priority thread ran after {1}ms", priority, StopwatchHelperFunctions.TimestampTicksToMilliseconds(lastStopwatch - ts));
                if (priority == ThreadPriority.Normal)
                {
                  DisplayLatencyCallback($"{ProcessUtil.ExecutableName} thread latency of {latencyMs}");

                }
              }

              // The timestamp is taken again after tracing and the callback, so time spent on them
              // is not counted in the next sample.
              ts = Stopwatch.GetTimestamp();
            }
          }

          ev.Dispose();
          // Setting Exited is what lets Stop's wait loop finish.
          _dict[priority].ThreadState = RunState.Exited;
        }
      }
      catch (Exception ex)
      {
        // Even on failure the store is marked Exited so Stop does not wait on this priority.
        _trace.TraceEvent(TraceEventType.Error, 0, "Latency checking thread exits due to {0}", ex);

        try
        {
          _dict[priority].ThreadState = RunState.Exited;
        }
        catch (Exception ex2)
        {
          _trace.TraceEvent(TraceEventType.Error, 0, "Failed removing thread from dictionary because {0}", ex2);
        }
      }
    }

    private void DisplayLatencyCallback(string message)
    {
      // _showMessages starts false and is flipped by the Message command, so callbacks are off
      // until it is run.
      if (!_showMessages)
      {
        // Suppressed
        return;
      }

      ThreadTestMessageCallback?.Invoke(this, new ThreadTestEventArgs(message));
    }

    private string GetMaxLatencyText(ThreadPriority priority)
    {
      return "Max " + priority + " latency in last second";
    }

    private string GetMaxThreadLatencyText(ThreadPriority priority)
    {
      return "Max " + priority + " latency";
    }

    /// <summary>
    /// a little class for storing latency data in
    /// </summary>
    private class LatencyStore
    {
      /// <summary>
      /// Min and max start at opposite extremes so the first AddLatency replaces both; _count
      /// guards ToString against showing these extremes.
      /// </summary>
      private long _minTicks = long.MaxValue;
      private long _maxTicks = long.MinValue;
      private long _totalTicks;
      private int _count;
      /// <summary>
      /// New stores start as Exited so they count as stopped until StartThreads sets Starting.
      /// </summary>
      private RunState _threadState = RunState.Exited;

      /// <summary>Returns the maximum timestamp recorded</summary>
      public long Max
      {
        get { return _maxTicks; }
      }

      /// <summary>Thread state</summary>
      public RunState ThreadState
      {
        get { return _threadState; }
        set { _threadState = value; }
      }

      /// <summary>
      /// Add a latency ticks value
      /// </summary>
      /// <param name="ticks">Ticks to add</param>
      public void AddLatency(long ticks)
      {
        if (ticks < _minTicks)
        {
          _minTicks = ticks;
        }

        if (ticks > _maxTicks)
        {
          _maxTicks = ticks;
        }

        _totalTicks += ticks;
        ++_count;
      }

      /// <summary>
      /// Reset the data
      /// </summary>
      public void Reset()
      {
        _minTicks = long.MaxValue;
        _maxTicks = long.MinValue;
        _totalTicks = 0;
        _count = 0;
      }

      /// <summary>
      /// Convert to string for viewing
      /// </summary>
      /// <returns>
      /// A <see cref="String"/>
      /// </returns>
      public override string ToString()
      {
        if (_count == 0)
        {
          return $"No data. (ThreadState: {ThreadState})";
        }

        string minStr = $"Min {StopwatchHelperFunctions.TimestampTicksToMilliseconds(_minTicks),5:0.000}, ";
        string maxStr = $"Max {StopwatchHelperFunctions.TimestampTicksToMilliseconds(_maxTicks),9:####0.000}, ";
        // The average is integer division in ticks before conversion, e.g. 10 ticks over 3 samples
        // gives 3 ticks.
        string aveStr = $"Ave {StopwatchHelperFunctions.TimestampTicksToMilliseconds(_totalTicks / _count),5:0.000}, ";
        string cntStr = $"Count {_count}, ";
        string state = $"ThreadState {ThreadState}";

        return minStr + maxStr + aveStr + cntStr + state;
      }
    }

    /// <summary>
    /// Declared in lifecycle order: StartThreads sets Starting, Runner sets Running, MarkForExit
    /// sets Exiting and Runner finally sets Exited.
    /// </summary>
    private enum RunState
    {
      Starting,
      Running,
      Exiting,
      Exited
    }
  }
}
