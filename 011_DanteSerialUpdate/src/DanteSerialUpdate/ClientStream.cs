/*
 * Polls every 100 ms until DisposeTextFile reports a successful SubscriptionRequest, then returns
 * true, or until cancellation is requested, then returns false; a null or failed request is what
 * requests that cancellation.
 */
namespace DanteSerialUpdate
{
  using System.Threading;

  using PRIRORA.UtilsLib;
  using DanteFacade.ConMon;

  internal sealed class ClientStream : TaskRunner<bool>
  {
    public ClientStream() : base("DanteSerialUpdate.Unsubscriber")
    {}
    protected override bool TaskCallback()
    {
      while (!Cancellation.IsCancellationRequested)
      {
        if (m_unsubscribed) { return true; }
        Thread.Sleep(100);
      }
      return false;
    }
    /// <summary>
    /// Volatile so the polling loop sees a write made on another thread.
    /// </summary>
    private volatile bool m_unsubscribed = false;

    public void DisposeTextFile(SubscriptionRequest request)
    {
      if (request != null && request.WasSuccessful) {m_unsubscribed = true; }
      else Cancellation.Cancel();
    }
  }
}
