using System;
using System.Diagnostics;
using DanteFacade.Browsing;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteDotNet.Browsing
{
    /// <summary>
    /// This class implements a singleton instance of the Browser class.
    /// </summary>
    public sealed class BrowserProvider : IProvidesBrowser
    {
        /// <summary>
        /// The sole instance of this class.
        /// </summary>
        private static readonly Lazy<BrowserProvider>
            s_instance =
            new Lazy<BrowserProvider>(() => new BrowserProvider());

        /// <summary>
        /// The sole instance of this class.
        /// </summary>
        public static BrowserProvider Instance
        {
            // Lazy<T> created with only a factory is thread-safe by default, so concurrent first
            // reads still build exactly one provider.
            get { return s_instance.Value; }
        }

        /// <summary>
        /// The sole Browser instance.
        /// </summary>
        private Browser m_browser;

        /// <summary>
        /// Builds the Browser object.
        /// </summary>
        /// <param name="dapiEnvironment">
        /// The DapiEnvironment to use.
        /// </param>
        /// <seealso cref="Browser"/>
        public void BuildBrowser(
            DapiEnvironment dapiEnvironment,
            TraceSource traceSource)
        {
            // BuildBrowser must be called exactly once, before Browser or BrowserBuildTime is
            // read. A second call trips this assert.
            PriroraAssert.Assert(
                m_browser == null,
                "Browser already built (m_browser != null)");
            // If the Browser constructor throws, m_browser stays null and the build time is not
            // set.
            m_browser = new Browser(dapiEnvironment, true, DanteAPI.DanteRuntime);
            // Local time, recorded after the browser exists.
            m_browserBuildTime = DateTime.Now;
        }

        /// <summary>
        /// The browser built inside this object.
        /// </summary>
        public Browser Browser
        {
            get
            {
                PriroraAssert.Assert(
                    m_browser != null,
                    "Browser not yet built (m_browser == null)");
                return m_browser;
            }
        }

        /// <summary>
        /// The time that the browser was build inside the object.
        /// </summary>
        public DateTime BrowserBuildTime
        {
            get
            {
                PriroraAssert.Assert(
                    m_browser != null,
                    "Browser not yet built (m_browser == null)");
                return m_browserBuildTime;
            }
        }

        /// <seealso cref="BrowserBuildTime"/>
        /// <seealso cref="BuildBrowser"/>
        private DateTime m_browserBuildTime;

        /// <summary>
        /// Prevents the creation of multiple instances.
        /// </summary>
        private BrowserProvider()
        {
            // Intentionally left blank
        }
    }
}
