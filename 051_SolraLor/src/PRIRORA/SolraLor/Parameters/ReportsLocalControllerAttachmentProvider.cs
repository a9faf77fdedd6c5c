/*
 * Holds one process-wide IReportsLocalControllerAttachment and raises ProviderRegistered, with a
 * null sender, each time the property is assigned.
 */
using System;
using System.Threading;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Parameters
{
    public static class ReportsLocalControllerAttachmentProvider
    {
        #region Implementation

        public static IReportsLocalControllerAttachment ReportsLocalControllerAttachment
        {
            get { return m_provider; }
            set
            {
                // The property is meant to be set once; the assert expects that no provider has
                // been set yet.
                PriroraAssert.Assert(ReportsLocalControllerAttachment == null);
                m_provider = value;

                // The event fires after the field is stored, so handlers that read the property
                // see the new provider; handlers added later get no call and must read the
                // property instead.
                OnProviderRegistered();
            }
        }

        public static event EventHandler ProviderRegistered
        {
            add
            {
                EventHandler origValue;
                EventHandler value2;
                do
                {
                    // Lock-free add: retries until no other thread has changed the delegate
                    // between the read and the swap.
                    origValue = s_providerRegistered;
                    value2 = (EventHandler)Delegate.Combine(origValue, value);
                } while (Interlocked.CompareExchange(ref s_providerRegistered, value2, origValue) != origValue);
            }

            remove
            {
                EventHandler origValue;
                EventHandler value2;
                do
                {
                    origValue = s_providerRegistered;
                    value2 = (EventHandler) Delegate.Remove(origValue, value);
                } while (Interlocked.CompareExchange(ref s_providerRegistered, value2, origValue) != origValue);
            }
        }

        private static void OnProviderRegistered()
        {
            // Reads the field once, so a concurrent removal cannot null it between the check and
            // the call.
            s_providerRegistered?.Invoke(null, EventArgs.Empty);
        }

        #endregion

        private static IReportsLocalControllerAttachment m_provider;
        private static EventHandler s_providerRegistered;
    }
}
