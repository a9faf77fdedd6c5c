/*
 * Provides one process-wide DanteRuntime, created on first access to Instance. Creation runs under
 * a static lock. The constructor registers itself as the instance under that same lock, which is
 * re-entrant, and throws InvalidOperationException if an instance already exists.
 */
using PRIRORA.Severity;
using System;
using System.Diagnostics;
namespace PRIRORA.DanteDotNet {
    public class DanteRuntimeAccessor {
        private static DanteRuntimeAccessor instance;
        private readonly DanteRuntime danteRuntime;
        private readonly SeverityTraceSource traceSource = new SeverityTraceSource("TempestDante.DanteRuntime", SourceLevels.Information);
        private DanteRuntimeAccessor() {
            lock (instanceLock) {
                if (instance != null) {
                    throw new InvalidOperationException(string.Concat(GetType(), " has already been initialised"));
                }
                instance = this;
            }
            // The runtime is built after the instance is registered, so first access also forces
            // creation of the DapiEnvironment singleton.
            danteRuntime = new DanteRuntime(DapiEnvironmentAccessor.Instance.DapiEnvironment, traceSource);
        }
        private static readonly object instanceLock = new object();
        public static DanteRuntimeAccessor Instance {
            get {
                lock (instanceLock) {
                    return instance ?? new DanteRuntimeAccessor();
                }
            }
        }
        public DanteRuntime DanteRuntime {
            get {
                return danteRuntime;
            }
        }
    }
}
