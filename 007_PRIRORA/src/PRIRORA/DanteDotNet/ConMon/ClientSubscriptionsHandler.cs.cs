/*
 * Tracks Dante subscription state for the DanteFacade handler base class. It keeps per-device
 * subscriptions in clientSubscriptions and globally subscribed channel types in
 * cachedSubscriptions. The Process*Response overrides receive request results: failures are only
 * written to the console, while successes add or remove list entries. ProcessChanges maps each
 * changed subscription's RxStatus to one of four public events. Every read and write of both
 * lists, and every event raised from ProcessChanges, happens under lockObject, and the two
 * properties hand out array copies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet.ConMon;

namespace PRIRORA.DanteDotNet.ConMon
{
  /// <inheritdoc />
  public class ClientSubscriptionsHandler : DanteFacade.ConMon.ClientSubscriptionsHandler
  {
    /// <summary>
    /// Count of ChannelType enum values, used only as the starting capacity of cachedSubscriptions.
    /// </summary>
    private static readonly int NUMBER_OF_CHANNEL_TYPES = Enum.GetValues(typeof(DanteFacade.ConMon.ChannelType)).Length;

    /// <summary>
    /// Guards both lists; it is also held while ProcessChanges raises events, so handlers run
    /// inside it.
    /// </summary>
    private readonly object lockObject = new object();
    private readonly List<ClientSubscription> clientSubscriptions = new List<ClientSubscription>();
    private readonly List<ChannelType> cachedSubscriptions = new List<ChannelType>(NUMBER_OF_CHANNEL_TYPES);

    /// <inheritdoc />
    public override ClientSubscription[] DeviceSubscriptions
    {
      get
      {
        lock (lockObject)
        {
          // Returns a copy so callers can enumerate it without holding the lock while responses
          // keep changing the list.
          return clientSubscriptions.ToArray();
        }
      }
    }

    /// <inheritdoc />
    public override ChannelType[] GlobalSubscriptions
    {
      get
      {
        lock (lockObject)
        {
          // Copy of the globally subscribed channel types at this moment.
          return cachedSubscriptions.ToArray();
        }
      }
    }

    /// <inheritdoc />
    protected override void ProcessChanges(ClientSubscription[] changedSubscriptions)
    {
      lock (lockObject)
      {
        foreach (var subscription in changedSubscriptions)
        {
          RaiseStatusEvent(subscription);
        }
      }
    }

    /// <inheritdoc />
    protected override void ProcessSubscribeResponse(SubscriptionRequest request)
    {
      var channelType = request.Channel;

      // A failed request only logs and leaves clientSubscriptions untouched.
      if (!request.WasSuccessful)
      {
        Console.WriteLine(
          "Subscribe " + request.DeviceName + " " + NamedChannelType.GetName(channelType) + " request was unsuccessful: " + request.ErrorString);
        return;
      }

      lock (lockObject)
      {
        var test = BuildSubscription(request.Channel, request.DeviceName);
        // When BuildSubscription returns null, nothing is added.
        if (test == null) return;

        clientSubscriptions.Add(test);
      }
    }

    /// <inheritdoc />
    protected override void ProcessUnsubscribeResponse(SubscriptionRequest request)
    {
      var channelType = request.Channel;

      if (!request.WasSuccessful)
      {
        Console.WriteLine(
          "Unsubscribe " + request.DeviceName + " " + NamedChannelType.GetName(channelType) + " request was unsuccessful: " + request.ErrorString);
        return;
      }

      lock (lockObject)
      {
        if (clientSubscriptions.Count == 0) return;

        // The request's device and channel are not used here: every subscription whose IsValid is
        // false is removed and passed to InvalidateSubscription. ToArray snapshots the matches
        // first, because removing from a List while the Where query enumerates it would throw
        // InvalidOperationException.
        foreach (var subscription in clientSubscriptions.Where(IsInvalid).ToArray())
        {
          clientSubscriptions.Remove(subscription);
          InvalidateSubscription(subscription); 
        }
      }
    }

    /// <inheritdoc />
    protected override void ProcessGlobalSubscribeResponse(SubscriptionRequest request)
    {
      var channelType = request.Channel;

      if (!request.WasSuccessful)
      {
        Console.WriteLine("Global " + NamedChannelType.GetName(channelType) + " channel subscribe request was unsuccessful: " + request.ErrorString);
        return;
      }

      lock (lockObject)
      {
        // A channel type is kept at most once; a repeated successful response only logs.
        if (cachedSubscriptions.Contains(channelType))
        {
          Console.WriteLine(NamedChannelType.GetName(channelType) + " channel already globally-subscribed");
          return;
        }

        cachedSubscriptions.Add(channelType);
      }
    }

    /// <inheritdoc />
    protected override void ProcessGlobalUnsubscribeResponse(SubscriptionRequest request)
    {
      var channelType = request.Channel;

      if (!request.WasSuccessful)
      {
        Console.WriteLine("Global " + NamedChannelType.GetName(channelType) + " channel unsubscribe request was unsuccessful: " + request.ErrorString);
        return;
      }

      lock (lockObject)
      {
        // Unsubscribing a type that was never added only logs.
        if (!cachedSubscriptions.Contains(channelType))
        {
          Console.WriteLine(NamedChannelType.GetName(channelType) + " channel not globally-subscribed");
          return;
        }

        cachedSubscriptions.Remove(channelType);
      }
    }

    private void RaiseStatusEvent(ClientSubscription subscription)
    {
      EventHandler<ClientSubscriptionEventArgs> localHandler;
      // For example, a subscription with RxStatus.Conflict goes to SubscriptionFailed and one with
      // WaitingForValuesTX goes to SubscriptionLive; None logs an error and raises nothing.
      switch (subscription.RxStatus)
      {
        case RxStatus.None:
          Console.WriteLine("Error: subscription reports state \"none\".");
          return;
        case RxStatus.Waiting:
        case RxStatus.PendingConflictCheck:
          localHandler = this.SubscriptionUndergoingSetup;
          break;
        case RxStatus.SessionIDUnresolved:
          localHandler = this.SubscriptionUnresolved;
          break;
        case RxStatus.WaitingForSessionID:
        case RxStatus.WaitingForValuesTX:
          localHandler = SubscriptionLive;
          break;
        case RxStatus.Unresolved:
        case RxStatus.Conflict:
        case RxStatus.Unsubscribed:
        case RxStatus.Invalid:
          localHandler = this.SubscriptionFailed;
          break;
        default:
          // Any RxStatus not listed above throws, which also ends the rest of ProcessChanges'
          // loop.
          throw new ArgumentOutOfRangeException();
      }

      // The handler is null when nobody has subscribed to that event.
      if (localHandler != null)
        RaiseEvent(localHandler, new ClientSubscriptionEventArgs(subscription));
    }

    /// <summary>
    /// Event raised when subscription undergoing setup.
    /// </summary>
    public event EventHandler<ClientSubscriptionEventArgs> SubscriptionUndergoingSetup;

    /// <summary>
    /// Event raised when subscription unresolved with no advertised device
    /// </summary>
    public event EventHandler<ClientSubscriptionEventArgs> SubscriptionUnresolved;

    /// <summary>
    /// Event raised when subscription live
    /// </summary>
    public event EventHandler<ClientSubscriptionEventArgs> SubscriptionLive;

    /// <summary>
    /// Event raised when subscription fails
    /// </summary>
    public event EventHandler<ClientSubscriptionEventArgs> SubscriptionFailed;

    private void RaiseEvent(EventHandler<ClientSubscriptionEventArgs> subscriptionEvent,
      ClientSubscriptionEventArgs eventargs)
    {
      // Invokes through a local copy with the null-conditional, so a null delegate raises nothing.
      var eventHandler = subscriptionEvent;
      eventHandler?.Invoke(this, eventargs);
    }

    /// <summary>
    /// Predicate for the unsubscribe sweep.
    /// </summary>
    private static bool IsInvalid(ClientSubscription subscription) => !subscription.IsValid;
  }
}
