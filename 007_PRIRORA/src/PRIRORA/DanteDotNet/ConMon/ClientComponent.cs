/*
 * Base for components bound to a Client: the constructor asserts a non-null client and captures
 * its trace source, and subclasses pass work to the client through EnqueueClientRequestWork.
 * Dispose drops the client reference. After that, enqueueing returns false and ClientName returns
 * an empty string, while the trace source stays available.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using DanteFacade;

namespace PRIRORA.DanteDotNet.ConMon
{
    public abstract class ClientComponent : IDisposable
    {
        #region Properties

        protected string ClientName
        {
            get
            {
                // Reading into a local means a Dispose between the null check and the Name read
                // cannot cause a null dereference.
                Client current = Client;
                return current == null ? string.Empty : current.Name;
            }
        }

        private Client client;
        protected Client Client
        {
            get => client;
            private set => client = value;
        }

        private readonly TraceSource traceSource;
        protected TraceSource TraceSource
        {
            get { return traceSource; }
        }

        #endregion

        #region Constructors / destructor

        protected ClientComponent(Client client)
        {
            PRIRORA.UtilsLib.PriroraAssert.Assert(null != client);
            Client = client;
            traceSource = client.Trace;
        }

        #endregion


        #region Public methods

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Client = null;
            }
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// The compiler fills callerName with the calling member's name; it is forwarded to
        /// ResolveDomain along with isRetry.
        /// </summary>
        protected bool EnqueueClientRequestWork(Action clientRequestWork, bool isRetry = false, [CallerMemberName] string callerName = "")
        {
            PRIRORA.UtilsLib.PriroraAssert.Assert(clientRequestWork != null);
            // Same local-copy pattern; a disposed component returns false and its work is not run.
            Client client = this.Client;
            if (client == null)
            {
                return false;
            }

            client.ResolveDomain(clientRequestWork, isRetry, callerName);
            return true;
        }

        #endregion
    }
}
