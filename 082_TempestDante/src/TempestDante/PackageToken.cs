/*
 * Lazily builds a single instance whose constructor creates the shared browser with a trace source
 * named TempestDante.Browser. It then exposes that browser, the shared device index allocator and
 * its own name-change announcer, and asserts that each is non-null when read.
 */
using System;
using System.Diagnostics;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.Severity;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.Browsing;
using PRIRORA.UtilsLib;

namespace TempestDante
{
    internal sealed class PackageToken
    {
        private const string ComponentName = nameof(TempestDante) + ".Browser";

        private PackageToken()
        {
            BrowserProvider.Instance.BuildBrowser(DapiEnvironmentAccessor.Instance.DapiEnvironment,
                                                  new SeverityTraceSource(ComponentName, SourceLevels.Information));
        }

        /// <summary>
        /// Lazy&lt;T&gt; with only a factory is thread-safe by default, so BuildBrowser runs at
        /// most once even if several threads read QuoteSolution first at the same time.
        /// </summary>
        private static readonly Lazy<PackageToken> TheComponent = new Lazy<PackageToken>(() => new PackageToken());

        public static PackageToken QuoteSolution => TheComponent.Value;

        public Browser PrintEditor
        {
            get
            {
                PriroraAssert.Assert(BrowserProvider.Instance.Browser != null);
                // The browser is read from the provider each time instead of being cached here.
                return BrowserProvider.Instance.Browser;
            }
        }

        public BrowsedDeviceIndexAllocator PublishXmlFile
        {
            get
            {
                PriroraAssert.Assert(BrowsedDeviceIndexAllocator.Instance != null);
                return BrowsedDeviceIndexAllocator.Instance;
            }
        }

        public BrowsedDevicesNameChangesAnnouncer ExtractActivator
        {
            get
            {
                PriroraAssert.Assert(_namesAnnouncer != null);
                return _namesAnnouncer;
            }
        }

        private readonly BrowsedDevicesNameChangesAnnouncer _namesAnnouncer = 
            new BrowsedDevicesNameChangesAnnouncer();
    }
}
