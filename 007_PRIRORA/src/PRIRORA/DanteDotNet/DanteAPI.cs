using System;
using PRIRORA.DanteDotNet.Domains;

namespace PRIRORA.DanteDotNet
{
    /// <summary>
    /// The process-wide entry point to the managed Dante layer: the shared runtime and the
    /// objects that run on it, each built on first use. Import with <c>using static</c>.
    /// </summary>
    public static class DanteAPI
    {
        private static readonly Lazy<DomainHandler> domainHandler = new Lazy<DomainHandler>(
            () => new DomainHandler(DapiEnvironmentAccessor.Instance.DapiEnvironment, DanteRuntime));

        /// <summary>
        /// The Dante runtime all of the layer's objects share.
        /// </summary>
        public static DanteRuntime DanteRuntime => DanteRuntimeAccessor.Instance.DanteRuntime;

        /// <summary>
        /// The handler of the Dante domain this process is in.
        /// </summary>
        public static DomainHandler DomainHandler => domainHandler.Value;
    }
}
