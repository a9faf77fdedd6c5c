/*
 * LocalHostNameProvider reports the machine name from ProcessUtil.MachineName.
 * LocalHostProviderManager holds one IProvidesLocalHost that is registered once through
 * RegisterLocalHostProvider and must be registered before LocalHostProvider is read.
 */
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor
{
    public class LocalHostNameProvider : Singleton<LocalHostNameProvider>
    {
        public string LocalHostName => ProcessUtil.MachineName;
    }

    public class LocalHostProviderManager : Singleton<LocalHostProviderManager>
    {
        /// <summary>
        /// Set by the first registration and never cleared, so a second registration fails the
        /// setter's assert.
        /// </summary>
        private bool m_localHostProviderRegistered;
        private IProvidesLocalHost m_localHostProvider;

        public IProvidesLocalHost LocalHostProvider
        {
            // Reading before any registration fails the assert; registering null still counts as
            // registered.
            get
            {
                PriroraAssert.Assert(m_localHostProviderRegistered);
                return m_localHostProvider;
            }
            private set
            {
                PriroraAssert.Assert(!m_localHostProviderRegistered);
                m_localHostProvider = value;
                m_localHostProviderRegistered = true;
            }
        }

        public void RegisterLocalHostProvider(IProvidesLocalHost localHostProvider)
        {
            LocalHostProvider = localHostProvider;
        }
    }
}
