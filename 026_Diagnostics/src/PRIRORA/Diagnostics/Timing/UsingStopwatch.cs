namespace PRIRORA.Diagnostics.Timing
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Linq;
  using System.Text;
  using UtilsLib;

  using Severity;

  /// <summary>
  /// Allows easy profiling of calls using the '<c>using(UsingStopWatch utw = new UsingStopWatch("name");</c>' pattern
  /// </summary>
  public sealed class UsingStopwatch : IDisposable
  {
    private static readonly SeverityTraceSource _trace = new SeverityTraceSource("UsingStopwatch");

    private readonly SeverityTraceSource m_traceSource;
    private readonly long _tsStart;
    private readonly string m_debugString;
    private readonly List<float> m_allDurations;

    /// <summary>
    /// Constructor for UsingStopwatch
    /// </summary>
    /// <param name="debugString">Name to display in debugging messages</param>
    /// <param name="traceSource">Optional TraceSource to specify in which trace source the timing will be logged, will use the "UsingStopwatch" trace source if not specified</param>
    /// <param name="allDurations">Optional List to add timings into, reduces the amount of empty "timing" lines in the log.</param>
    public UsingStopwatch(string debugString, SeverityTraceSource traceSource = null, List<float> allDurations = null)
    {
      // Without a trace source, the class-wide "UsingStopwatch" source is used.
      m_traceSource = traceSource ?? _trace;
      m_debugString = debugString;
      m_allDurations = allDurations;
      // When a list is given, nothing is logged and each duration is only appended, so many short
      // timings do not fill the log.
      if (m_allDurations == null)
      {
        // We're saving all the data up separately to avoid spamming the debug log
        m_traceSource.TraceEvent(TraceEventType.Information, 0, "{0} started", m_debugString);
      }
      // The start timestamp is taken last, so the constructor's own tracing is not part of the
      // timed duration.
      _tsStart = Stopwatch.GetTimestamp();
    }

    /// <summary>
    /// Called when we're finished
    /// </summary>
    public void Dispose()
    {
      long tsNow = Stopwatch.GetTimestamp();

      long tsDur = tsNow - _tsStart;

      // The duration is in milliseconds, converted from Stopwatch ticks.
      float duration = StopwatchHelperFunctions.TimestampTicksToMilliseconds(tsDur);

      if (m_allDurations == null)
      {
        m_traceSource.TraceEvent(TraceEventType.Information, 0, "{0} took {1:N2}ms", m_debugString, duration);
      }
      else
      {
        // The list is only appended to. Callers sharing it between threads must synchronise it
        // themselves.
        m_allDurations.Add(duration);
      }
    }

    /// <summary>Get a string for a list of times in the format "avg = 0.234, min 0.203, max 1.234, samples 55."</summary>
    /// <param name="allTimes">List to get data from</param>
    /// <returns>A sentence as described</returns>
    public static string GetAvgMinMaxAndCountString(List<float> allTimes)
    {
      // An empty list returns a message, because Average, Min and Max throw on an empty sequence.
      if (allTimes.Count == 0)
      {
        return "No profiling information yet";
      }

      return $"avg = {allTimes.Average():N3}, min {allTimes.Min():N3}, max {allTimes.Max():N3}, samples {allTimes.Count}.";
    }

    /// <summary>
    /// Get a string in the format 
    /// " Less than 10.00ms (43 entries, Total: 323/3453 = 94.11%)
    ///  Less than 20.00ms (23 entries, Total: 343/3453 = 93.11%)
    ///  Less than 30.00ms (10 entries, Total: 2342/3453 = 90.11%)"
    /// which is nice for tabulated output
    /// </summary>
    /// <param name="allTimes">TimeSpans to get time breakdown from</param>
    /// <param name="durationGroupMs">Grouping duration ie the 10ms in the example - this will be added on until at the max time</param>
    /// <returns>Nicely formatted string as listed above</returns>
    public static string GetDetailedTimingString(List<float> allTimes, float durationGroupMs)
    {
      StringBuilder sb = new StringBuilder();

      // Get total
      int totalNum = allTimes.Count;
      float curMaxMs = durationGroupMs;
      int total = 0;
      int originalTotal;

      // This counts cumulative samples below each step of durationGroupMs until every sample is
      // counted. durationGroupMs must be positive or the loop never ends. For example, times {5,
      // 12, 25} with a step of 10 give the rows "<10: 1, 1/3", "<20: 1, 2/3" and "<30: 1, 3/3".
      do
      {
        originalTotal = total;
        total = allTimes.Count(f => f < curMaxMs);
        // For an empty list totalNum is 0, and the loop stops after one pass without adding a
        // line.
        float percentage = (float)(total * 100f) / totalNum;

        // Only display something if there were some actual operations completed in this timeframe
        if (originalTotal != total)
        {
          int num = total - originalTotal;
          sb.Append($" Less than {curMaxMs:N2}ms ({num} entries, Total: {total}/{totalNum} = {percentage:N2}%){Environment.NewLine}");
        }

        curMaxMs += durationGroupMs;
      }
      while (total != totalNum);

      return sb.ToString();
    }
  }
}
