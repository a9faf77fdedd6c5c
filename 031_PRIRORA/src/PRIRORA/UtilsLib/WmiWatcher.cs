/*
 * Wraps one WMI event watcher that starts as soon as it is constructed from a WQL query string and
 * sends each event to the given handler. Errors in construction, Start and Stop are logged to the
 * supplied TraceSource and not thrown.
 */
using System;
using System.Diagnostics;
using System.Management;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// WmiWatcher monitors the WMI framework for WMI events and provides eventhandling for the same.
    /// </summary>
    public class WmiWatcher : IDisposable
    {
        private readonly TraceSource _log;

        private bool _disposed;
        readonly ManagementEventWatcher _wmiEventWatcher;

        public WmiWatcher(string queryStr, EventArrivedEventHandler handler, TraceSource trace)
        {
            _log = trace;

            try
            {
                // If anything here throws, the error is only logged. When the watcher constructor
                // itself fails, the field stays null, and later Start or Stop calls fail and are
                // logged too.
                _wmiEventWatcher = new ManagementEventWatcher();
                _wmiEventWatcher.EventArrived += handler;
                _wmiEventWatcher.Query = new WqlEventQuery(queryStr);
                _wmiEventWatcher.Start();
            }
            catch (Exception e)
            {
                _log.TraceEvent(TraceEventType.Error, 0, "Exception when initialising WmiWatcher object {0}", e);
            }
       }

        // METHODS
        protected virtual void Dispose(bool disposing)
        {
            // Dispose runs its cleanup only once, so repeated calls are harmless. The watcher is
            // stopped and disposed only when disposing is true.
            if (_disposed)
                return;

            if (true == disposing)
            {
                // Free managed resources
                if (_wmiEventWatcher != null)
                {
                    _wmiEventWatcher.Stop();
                    _wmiEventWatcher.Dispose();
                }
            }
            _disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The constructor has already started the watcher, so this is only needed after Stop.
        /// </summary>
        public void Start()
        {
            try
            {
                _wmiEventWatcher.Start();
            }
            catch (Exception e)
            {
                _log.TraceEvent(TraceEventType.Error, 0, "WmiWatcher Exception during Start() {0}", e);
            }
        }

        public void Stop()
        {
            try
            {
                _wmiEventWatcher.Stop();
            }
            catch (Exception e)
            {
                _log.TraceEvent(TraceEventType.Error, 0, "WmiWatcher Exception during Stop() {0}", e);
            }
        }

        
    }
}
