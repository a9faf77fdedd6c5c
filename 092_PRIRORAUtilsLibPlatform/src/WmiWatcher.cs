/*
 * Wraps a WMI event watcher that starts delivering events matching a WQL query to a given handler
 * as soon as it is constructed. Start and Stop restart or pause it, and Dispose stops and releases
 * it. Errors in the constructor, Start and Stop are traced rather than thrown.
 */
using System;
using System.Diagnostics;
using System.Management;

namespace PRIRORA.UtilsLib.Platform
{
   public class WmiWatcher : IDisposable
   {
      public WmiWatcher(String queryStr, EventArrivedEventHandler handler, TraceSource trace)
      {
         this.trace = trace;
         try
         {
            m_Watcher = new ManagementEventWatcher();
            m_Watcher.EventArrived += new EventArrivedEventHandler(handler);
            m_Watcher.Query = new WqlEventQuery(queryStr);
            m_Watcher.Start();
         }
         catch (Exception e)
         {
            // The object still exists after a failure here, so later Start or Stop calls trace
            // their own errors rather than throwing.
            trace.TraceEvent(TraceEventType.Error, 0, "Exception when initialising WmiWatcher object {0}", e);
         }
      }

      protected virtual void Dispose(bool disposing)
      {
         // A second Dispose does nothing; the watcher is stopped before it is disposed.
         if (!m_Disposed)
         {
            if (disposing)
            {
               if (m_Watcher != null)
               {
                  m_Watcher.Stop();
                  m_Watcher.Dispose();
               }
            }
            m_Disposed = true;
         }
      }

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      public void Start()
      {
         try
         {
            m_Watcher.Start();
         }
         catch (Exception e)
         {
            trace.TraceEvent(TraceEventType.Error, 0, "WmiWatcher Exception during Start() {0}", e);
         }
      }

      public void Stop()
      {
         try
         {
            m_Watcher.Stop();
         }
         catch (Exception e)
         {
            trace.TraceEvent(TraceEventType.Error, 0, "WmiWatcher Exception during Stop() {0}", e);
         }
      }

      readonly TraceSource             trace;
      readonly ManagementEventWatcher  m_Watcher;
      bool                             m_Disposed;
   }
}
