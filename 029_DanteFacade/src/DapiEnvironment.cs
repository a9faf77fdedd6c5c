using System;

namespace DanteFacade
{
    /// <summary>
    /// The Dante API environment (dapi): made on construction, deleted on Dispose. Browsing, routing,
    /// ConMon and the runtime are all made from it.
    /// </summary>
    public class DapiEnvironment : IDisposable
    {
        IntPtr m_id;

        public unsafe DapiEnvironment()
        {
            dapi* pDapi = null;
            uint result = NativeMethods.dapi_new(&pDapi);
            if (result != 0)
            {
                throw new InvalidOperationException("dapi_new failed: " + new string(NativeMethods.aud_error_message(result, null)));
            }
            m_id = new IntPtr(pDapi);
        }

        internal IntPtr Id
        {
            get { return m_id; }
        }

        protected virtual unsafe void Dispose(bool disposing)
        {
            if (m_id != IntPtr.Zero)
            {
                NativeMethods.dapi_delete((dapi*)m_id.ToPointer());
                m_id = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
