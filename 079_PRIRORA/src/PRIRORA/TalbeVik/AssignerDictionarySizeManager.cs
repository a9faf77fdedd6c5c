/*
 * Persists the largest function and control dictionary sizes seen to the process ini file, so they
 * can be read back at the next start. A timer polls the reporter five minutes after construction
 * and then every minute. It writes both keys only when either size has grown past the last values
 * written. The static fetch methods read the same keys back, and Dispose stops the polling.
 */
namespace PRIRORA.TalbeVik
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    public class AssignerDictionarySizeManager : IDisposable
    {
        #region  Variables

        /// <summary>
        /// These key names are shared by the fetch methods and StoreSizes, so renaming one side
        /// alone makes stored sizes unreadable.
        /// </summary>
        private const string numberOfControlsIniKey = "AssignerControlDictionarySize";
        private const string numberOfFunctionsIniKey = "AssignerFunctionDictionarySize";

        #endregion

        private readonly IReportsAssignerDictionarySizes dictionarySizeReporter;
        /// <summary>
        /// Both counters start at 0, so the first tick that reports any positive size triggers a
        /// write.
        /// </summary>
        private int currentNumberOfFunctions;
        private int currentNumberOfControls;
        private Timer timer;

        #region Construction
        public AssignerDictionarySizeManager(IReportsAssignerDictionarySizes dictionarySizeReporter)
        {
            this.dictionarySizeReporter = dictionarySizeReporter;
            // The due time is 300000 ms and the period 60000 ms, so sizes are first sampled five
            // minutes after construction.
            timer = new Timer(StoreSizes, null, (int)TimeSpan.FromMinutes(5).TotalMilliseconds, (int)TimeSpan.FromMinutes(1).TotalMilliseconds);
        }
        #endregion
        #region  Methods

        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("AssignerDictionarySizeManagement", SourceLevels.Information);

        public static int FetchControlDictionarySizeFromIniFile()
        {
            int num = 100; // set default value

            // load from ini file
            IniFile iniFile = IniFileManager.GetProcessIniFile();
            if (iniFile != null)
            {
                iniFile.TryGet(numberOfControlsIniKey, out num);
            }
            else
            {
                TraceSource.TraceEvent(TraceEventType.Warning, 0, "Could not get .ini file");
            }

            return num;
        }

        public static int FetchFunctionDictionarySizeFromIniFile()
        {
            int num = 100; // set default value

            // load from ini file
            IniFile iniFile = IniFileManager.GetProcessIniFile();
            if (iniFile != null)
            {
                iniFile.TryGet(numberOfFunctionsIniKey, out num);
            }
            else
            {
                TraceSource.TraceEvent(TraceEventType.Warning, 0, "Could not get .ini file");
            }

            return num;
        }

        private void StoreSizes(object _)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("Assigner.StoreSizes");

                // max collection sizes
                int newNumberOfFunctions = dictionarySizeReporter.GetFunctionDictionarySize();
                int newNumberOfControls = dictionarySizeReporter.GetControlDictionarySize();

                // Save if need be
                if ((newNumberOfFunctions > currentNumberOfFunctions) || (newNumberOfControls > currentNumberOfControls))
                {
                    // Both values are replaced together when either one grows, so one of them can
                    // be written lower than before; for example, stored 50 functions and 80
                    // controls with reported 60 and 70 writes 60 and 70.
                    currentNumberOfFunctions = newNumberOfFunctions;
                    currentNumberOfControls = newNumberOfControls;
                    IniFile iniFile = IniFileManager.GetProcessIniFile();
                    // The values are saved at once rather than waiting for
                    // IniFileManager.SaveIniFiles; a failed save is logged inside TrySave and is
                    // not retried until a size grows again, because the counters are already
                    // updated.
                    if (iniFile != null)
                    {
                        // update values in ini file
                        iniFile.Set(numberOfControlsIniKey, currentNumberOfControls);
                        iniFile.Set(numberOfFunctionsIniKey, currentNumberOfFunctions);

                        // save ini file
                        iniFile.TrySave();
                    }
                }
            }
            catch (Exception ex)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "Failed to store collection sizes {0}", ex);
                // An exception rethrown from a timer callback is unhandled on the pool thread and
                // ends the process, so this happens only when that flag asks for it.
                if (UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                // Runs on every tick, whether or not sizes were stored and whether or not an
                // exception escaped.
                ThreadManager.ClearDebugName();
            }
        }
        #endregion

        #region IDisposable

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the timer is released; the ini file stays cached in IniFileManager.
                timer?.Dispose();
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
