/*
 * Runs Assigner work and client-connection callbacks through a PcDataQueue owned by this
 * synchronisation context. Post and Send wrap the callback in a WorkItem and enqueue it, and the
 * queue hands each item to ProcessWorkItem; Send also blocks on the item's event until the
 * callback has run. While executing, each item measures how long it waited and how long it ran. It
 * warns about slow cases only once the shared static lastTime shows that enough time has passed
 * since initialisation.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
  // Provides explicit thread management for the Assigner code and the callbacks from the Client connections. 
  public sealed class AssignerSyncronisationContext : SynchronizationContext, IDisposable
  {
    public AssignerSyncronisationContext(string name)
    {
      // lastTime is static, so constructing any context restarts the shared timer that suppresses
      // delay checks for all contexts.
      lastTime = Stopwatch.GetTimestamp();
      contextName = name;
      postDebugName = "POST for " + contextName;
      sendDebugName = "SEND for " + contextName;

      // The queue delivers items to ProcessWorkItem and is given AboveNormal thread priority.
      workQueue = new PcDataQueue<WorkItem>(name, trace, ProcessWorkItem, ThreadPriority.AboveNormal);
    }

    #region Parts

    private static readonly SeverityTraceSource trace =
      new SeverityTraceSource("AssignerSyncContext");

    /// <summary>
    /// Shared by every context and every WorkItem; it is refreshed only by construction and by
    /// items executed while the application is initialising.
    /// </summary>
    private static long lastTime;
    private bool disposed;

    private readonly PcDataQueue<WorkItem> workQueue;

    private readonly string contextName;
    private readonly string postDebugName;
    private readonly string sendDebugName;

    /// <summary>
    /// Milliseconds (80 seconds) after the last refresh of lastTime during which queue delays are
    /// not checked.
    /// </summary>
    private const int MaximumMaximumQueueJumpDurationAllowed = 80000;

    private void ProcessWorkItem(WorkItem workItem)
    {
      try
      {
        workItem.Execute();
      }
      catch (Exception e)
      {
        // The exception is logged and dropped unless the process is configured to terminate on
        // unhandled exceptions.
        trace.TraceEvent(TraceEventType.Error, 0, "Error handling item in {0} SyncronizationContext was {1}",
          contextName, e);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
    }

    private enum WorkItemKind
    {
      Post,
      Send
    }

    #endregion

    #region SynchronizationContext

    public override void Send(SendOrPostCallback d, object state)
    {
      try
      {
        ThreadManager.AddAndSetDebugName(sendDebugName);
        var workItem = new WorkItem(d, state, WorkItemKind.Send);
        workQueue.Enqueue(workItem);
        // Blocks the caller until the queue has run the callback. If the callback throws, the
        // event is still set and Send returns normally, because the exception is handled in
        // ProcessWorkItem and not here.
        workItem.WaitForCompletion();
      }
      finally
      {
        ThreadManager.ClearDebugName();
      }
    }

    public override void Post(SendOrPostCallback d, object state)
    {
      try
      {
        ThreadManager.AddAndSetDebugName(postDebugName);
        var workItem = new WorkItem(d, state, WorkItemKind.Post);
        // Returns as soon as the item is queued, without waiting for the callback.
        workQueue.Enqueue(workItem);
      }
      finally
      {
        ThreadManager.ClearDebugName();
      }
    }

    #endregion

    #region IDisposable

    public void Dispose()
    {
      // Only the first call disposes the queue; later calls do nothing.
      if (!disposed)
      {
        workQueue.Dispose();
      }

      disposed = true;
    }

    #endregion

    #region Nested type: WorkItem

    private sealed class WorkItem : IDisposable
    {
      private bool disposed;

      private readonly object state;

      private readonly WorkItemKind kind;
      private readonly SendOrPostCallback callback;

      private readonly ManualResetEvent completed;
      private readonly long enqueuedTimestamp;

      internal WorkItem(SendOrPostCallback callback, object state, WorkItemKind kind)
      {
        this.callback = callback;
        this.state = state;
        this.kind = kind;
        if (this.kind == WorkItemKind.Send)
        {
          // Only Send items get an event, since only Send waits for completion; Post items leave
          // it null.
          completed = new ManualResetEvent(false);
        }

        // Recorded at creation, so the measured wait includes the time before enqueueing as well
        // as the time spent in the queue.
        enqueuedTimestamp = Stopwatch.GetTimestamp();
      }

      public void Execute()
      {
        var checkForLogging = false;

        // During initialisation every item pushes lastTime forward, which keeps checks off.
        // Afterwards, checks start once more than 80000 ms have passed since the last refresh.
        if (LifetimeManagement.ApplicationIsInitialising)
        {
          lastTime = Stopwatch.GetTimestamp();
        }
        else if (StopwatchHelperFunctions.TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - lastTime) >
                 MaximumMaximumQueueJumpDurationAllowed)
        {
          checkForLogging = true;
        }

        if (checkForLogging)
        {
          // Waits over 100 ms are sent to the view as error messages in development mode, and
          // waits over 40 ms only as debug messages. For example, a 60 ms wait takes the second
          // branch.
          if (StopwatchHelperFunctions.TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - enqueuedTimestamp) > 100)
          {
            trace.TraceEvent(TraceEventType.Warning, 0, "{0} executes after {1}ms", Thread.CurrentThread.Name,
              StopwatchHelperFunctions.TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - enqueuedTimestamp));
            if (ProcessUtil.IsInDevelopmentMode)
            {
              Assigner.TheAssigner.ResolveView(
                new DebugErrorMsgEventArgs($"{ProcessUtil.ExecutableName}'s {Thread.CurrentThread.Name}" +
                                      $" executes after {StopwatchHelperFunctions.TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - enqueuedTimestamp)}ms"));
            }
          }
          else if (StopwatchHelperFunctions.TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - enqueuedTimestamp) > 40)
          {
            trace.TraceEvent(TraceEventType.Warning, 0, "{0} executes after {1}ms", Thread.CurrentThread.Name,
              StopwatchHelperFunctions.TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - enqueuedTimestamp));
            if (ProcessUtil.IsInDevelopmentMode)
            {
              Assigner.TheAssigner.ResolveView(
                new DebugMsgEventArgs($"{ProcessUtil.ExecutableName}'s {Thread.CurrentThread.Name}" +
                                      $" executes after {StopwatchHelperFunctions.TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - enqueuedTimestamp)}ms"));
            }
          }
        }

        var start = Stopwatch.GetTimestamp();

        if (kind == WorkItemKind.Send)
        {
          // completed is set even if the callback throws, so the Send caller is always released.
          try
          {
            callback(state);
          }
          finally
          {
            completed.Set();
          }
        }
        else
        {
          callback(state);
        }

        var end = Stopwatch.GetTimestamp();

        // Run time is reported only under the same condition as wait time, and only when the
        // callback itself took over 20 ms.
        if (checkForLogging && StopwatchHelperFunctions.TimestampTicksToMilliseconds(end - start) > 20)
        {
          trace.TraceEvent(TraceEventType.Warning, 0, "{0} took {1}ms to execute work.",
            Thread.CurrentThread.Name, StopwatchHelperFunctions.TimestampTicksToMilliseconds(end - start));

          if (ProcessUtil.IsInDevelopmentMode)
          {
            Assigner.TheAssigner.ResolveView(
              new DebugMsgEventArgs(
                $"{ProcessUtil.ExecutableName}'s {Thread.CurrentThread.Name} took " +
                $"{StopwatchHelperFunctions.TimestampTicksToMilliseconds(end - start)}ms to execute work."));
          }
        }
      }

      public void WaitForCompletion()
      {
        // Only valid for Send items, because completed is null for Post items.
        completed.WaitOne();
      }

      private void Dispose(bool disposing)
      {
        if (!disposed)
        {
          if (disposing)
          {
            completed?.Dispose();
          }
        }

        disposed = true;
      }

      public void Dispose()
      {
        Dispose(true);
      }
    }

    #endregion
  }
}
