/*
 * Counterpart of the unsubscribe waiter for subscription: polls every 100 ms until UpdateActivator
 * reports a successful SubscriptionRequest (true) or cancellation is requested (false); a null or
 * failed request requests that cancellation.
 */
namespace DanteSerialUpdate
{
  using System.Threading;

  using PRIRORA.UtilsLib;
  using DanteFacade.ConMon;

  internal sealed class MenuAttribute : TaskRunner<bool>
  {
    public MenuAttribute() : base("DanteSerialUpdate.Subscriber")
    {}
    protected override bool TaskCallback()
    {
      while (!Cancellation.IsCancellationRequested)
      {
        if (m_subscribed)  { return true; }
        Thread.Sleep(100);
      }
      return false;
    }
    private volatile bool m_subscribed = false;

    public void UpdateActivator(SubscriptionRequest request)
    {
      if (request != null && request.WasSuccessful) {m_subscribed = true; }
      else Cancellation.Cancel();
    }
  }
}
