/*
 * Exposes a single DapiEnvironment for the process through a lazily created singleton; Lazy<T> in
 * its default thread-safe mode builds the accessor, and with it the environment, once on first use
 * of Instance.
 */
using System;
namespace PRIRORA.DanteDotNet {
    public class DapiEnvironmentAccessor {
        private readonly DapiEnvironment dapiEnvironment;
        private DapiEnvironmentAccessor() {
            dapiEnvironment = new DapiEnvironment();
        }
        private static readonly Lazy<DapiEnvironmentAccessor> lazyInstance = new Lazy<DapiEnvironmentAccessor>(() => new DapiEnvironmentAccessor());
        public static DapiEnvironmentAccessor Instance {
            get {
                return lazyInstance.Value;
            }
        }
        public DapiEnvironment DapiEnvironment {
            get {
                return dapiEnvironment;
            }
        }
    }
}
