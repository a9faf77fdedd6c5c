namespace DanteDotNet.Diagnostics
{
    using System;
    using System.ComponentModel.Composition;
    using System.Threading;
    using PRIRORA.DanteDotNet;
    using PRIRORA.DanteDotNet.Browsing;
    using PRIRORA.DanteDotNet.Diagnostics;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    // Export as shared instance so that this can be imported into multiple places in the program.
    // There isn't already a diagnostics browser so don't provide a contract.
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class DiagnosticBrowser : IDisposable
    {
        /// <summary>
        /// Name given to the browser instance created by CreateBrowser.
        /// </summary>
        private const string BrowserName = "DiagnosticBrowser";

        private readonly PRIRORA.DanteDotNet.Environment environment;
        /// <summary>
        /// Created on first read of Browser, so nothing is browsed until a command asks for devices
        /// or a summary.
        /// </summary>
        private readonly Lazy<Browser> browser;
        /// <summary>
        /// Guards first access to the lazy browser so that StartTime is set under the same lock as
        /// the construction it records.
        /// </summary>
        private readonly object syncRoot = new object();
        private DateTime startTime;

        [ImportingConstructor]
        // This object sits around for the entire run of this program.
        // Consequently, it can own its own (constant) IEnvironment copy, which doesn't get replaced.
        private DiagnosticBrowser(
            [Import(RequiredCreationPolicy = CreationPolicy.Shared)] EnvironmentAccessor environmentAccessor)
        {
            environment = environmentAccessor.Environment;
            // The default Lazy mode runs CreateBrowser at most once, even if several threads read
            // Value together.
            browser = new Lazy<Browser>(CreateBrowser);
        }

        // Auto-start on first access
        public Browser Browser
        {
            get
            {
                // Tracks whether Monitor.Enter really took the lock, so the finally block only
                // exits a lock this thread holds.
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(syncRoot, ref lockTaken);

                    // The lazy object's construction will be thread safe, but this is how the object is accessed when the access start the lazy construction.
                    return browser.Value;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(syncRoot);
                    }
                }
            }
        }

        /// <summary>
        /// Holds DateTime's default value until the first read of Browser has created and started
        /// the browser.
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                return startTime;
            }
        }

        private Browser CreateBrowser()
        {
            var newBrowser = new Browser(BrowserName, environment, new SeverityTraceSource("DanteDiagnostics.Browser", true));
            // Recorded before Start so that the reported start time never falls after browsing
            // began.
            startTime = DateTime.Now;
            newBrowser.Start();
            return newBrowser;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            // Reading Value here would create and start a browser only to stop it, so Stop is
            // called only if one already exists.
            if (disposing && browser.IsValueCreated)
            {
                browser.Value.Stop();
            }
        }
    }
}
