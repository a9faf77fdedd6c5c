/*
 * Queues requests to assign a network function to a network control and carries them out on a
 * background thread. DeployDeployment stores each request in a dictionary keyed by control id,
 * under a lock, and then signals an auto-reset event. The worker thread wakes on that signal,
 * takes the whole dictionary and leaves null in its place, then calls
 * Assigner.TheAssigner.AssignById for each entry outside the lock. A control with several requests
 * queued before the worker wakes gets only the last one.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace AssignerGroups
{
   internal class AssemblyInfoAttribute : Attribute
   {
      public AssemblyInfoAttribute(string str)
      {
      }
   }

   #region StubType
   internal sealed class StubType: IDisposable
   {
      private static readonly SeverityTraceSource log = new SeverityTraceSource("GroupContentAssigner");

      public StubType()
      {
         // The thread is a background thread and is started here, so requests can be processed as
         // soon as construction finishes.
         Thread thread = new Thread(ProcessAssignments) { IsBackground = true, Name = "Grouping Make Assignment", Priority = ThreadPriority.Normal };
         ThreadManager.Add(thread);
         thread.Start();
      }

      public void DeployDeployment(NetworkControlId controlId, NetworkFunctionId functionId)
      {
         var pendingAssignment = new PendingAssignment(controlId, functionId);
         lock (pendingLock)
         {
            // If a request for this control is already waiting, it is replaced. For example,
            // requests for control C with F1 and then F2, made before the worker wakes, lead to
            // only F2 being assigned.
            if (pendingAssignments != null && pendingAssignments.ContainsKey(controlId))
               pendingAssignments[controlId] = pendingAssignment;
            else
            {
               // The worker sets the field to null each time it takes a batch, so the next request
               // after that creates a new dictionary.
               if (pendingAssignments == null)
                  pendingAssignments = new System.Collections.Generic.Dictionary<NetworkControlId, PendingAssignment>();
               pendingAssignments.Add(controlId, pendingAssignment);
            }
         }
         // Several signals before the worker wakes collapse into one wake. Nothing is lost,
         // because the worker takes every entry queued so far.
         assignmentsAvailable.Set();
      }

      private void ProcessAssignments()
      {
         ThreadManager.Add((string)null);
         while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
         {
            // The shutdown flag is only checked again after a signal wakes the thread.
            assignmentsAvailable.WaitOne();
            System.Collections.Generic.Dictionary<NetworkControlId, PendingAssignment> dictionary;
            lock (pendingLock)
            {
               // Swapping under the lock lets new requests go into a new dictionary while this
               // batch is assigned without holding the lock.
               dictionary = pendingAssignments;
               pendingAssignments = null;
            }
            if (dictionary != null)
               foreach (var keyValuePair in dictionary)
               {
                  // Each entry has its own try block, so a failed assignment is logged and the
                  // loop moves on to the next control.
                  try
                  {
                     var networkControlId = keyValuePair.Value.ControlId;
                     var networkFunctionId = keyValuePair.Value.FunctionId;
                     Assigner.TheAssigner.AssignById(networkControlId, networkControlId.Location, networkFunctionId, networkFunctionId.Location);
                  }
                  catch (Exception ex)
                  {
                     log.TraceEvent(TraceEventType.Error, 0, "Assignment failed with {0}", ex);
                     // Rethrowing leaves the worker loop, and the rest of this batch is not
                     // assigned.
                     if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                        throw;
                  }
               }
         }
      }

      public void Dispose()
      {
         assignmentsAvailable?.Dispose();
      }

      private readonly AutoResetEvent assignmentsAvailable = new AutoResetEvent(false);
      private System.Collections.Generic.Dictionary<NetworkControlId, PendingAssignment> pendingAssignments;
      private readonly object pendingLock = new object();

      /// <summary>
      /// Holds an immutable pair of a control id and a function id for one queued request.
      /// </summary>
      private class PendingAssignment
      {
         private readonly NetworkControlId controlId;
         private readonly NetworkFunctionId functionId;
         public PendingAssignment(NetworkControlId controlId, NetworkFunctionId functionId)
         {
            this.controlId = controlId;
            this.functionId = functionId;
         }

         public NetworkControlId ControlId { get { return controlId; } }
         public NetworkFunctionId FunctionId { get { return functionId; } }
      }
   }
   #endregion
}
