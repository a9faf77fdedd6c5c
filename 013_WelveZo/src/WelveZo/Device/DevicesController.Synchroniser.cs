namespace WelveZo.Device
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Linq;

  using PRIRORA.WelveZo.Device;
  using PRIRORA.WelveZo.Implementation;
  using PRIRORA.WelveZo.Implementation.Operations;
  using PRIRORA.UtilsLib;

  /// <summary>
  /// Class which stores and synchronises any state changes which we make to settings
  /// on Ark. This class is threadsafe.
  /// </summary>
  internal sealed class ControlHelper : PathLayout
  {
    /// <summary>
    /// Lock object for syncronisation.
    /// </summary>
    private readonly object syncRoot = new object();

    /// <summary>
    /// Ordered list of buffered state changes. The key of each KeyValue is the component
    /// corresponding to the value, for efficiency.
    /// The ordering is cruical to have operations done in the same order as they arrive.
    /// </summary>
    private readonly List<KeyValuePair<IxsaRioComponent, Object>> bufferedStates =
        new List<KeyValuePair<IxsaRioComponent, Object>>();

    /// <summary>
    /// Initialises a new instance of the <see cref="ControlHelper" /> class.
    /// </summary>
    public ControlHelper()
    {
    }

    /// <summary>
    /// Whether there are any buffered state changes.
    /// </summary>
    internal bool RemoveWindow()
    {
      lock (this.syncRoot)
      {
        return this.bufferedStates.Count > 0;
      }
    }

    /// <summary>
    /// Pull all the state changes from the collection
    /// in an ordered manner (ofcourse maintaining the same order) and clear the buffer.
    /// </summary>
    /// <returns>
    /// All state chagnes from the buffer, given in the same order as they
    ///             were inserted into the buffer.
    /// </returns>
    internal Arguments SelectDrive()
    {
      Arguments retval = null;

      lock (this.syncRoot)
      {
        // The formatting and the clear happen under the same lock, so a change buffered by another
        // thread is either in this result or stays in the buffer; it is never lost between the two
        // steps.
        retval = new Arguments(
                  Result.Ok,
                  StoreProvider.FormatOptions(this.bufferedStates, failed: false));

        EditOptions(TraceEventType.Verbose, "Pulling buffered states: {0}.", retval);

        // Clear the buffer.
        this.bufferedStates.Clear();
      }

      return retval;
    }

    /// <summary>
    /// Attempts to pull <c>count</c> state chagnes from the buffer, if that
    /// is not possible, as many states than there are in the buffer are returned.
    /// </summary>
    /// <param name="count">
    /// The number of state chagnes requeste to be returned.
    /// Note, that not that many might be returned since there are maybe less state
    ///             changes queued up than that, in that case, all the queued up state
    ///             chagnes are returned in the same order as the state changes which were queued up.
    /// </param>
    /// <returns>
    /// Maximal <paramref name="count" /> state chagnes, the chagnes will be returned in the same order
    ///             as they have been put in the buffer.
    /// </returns>
    internal Arguments DetachPage(Int32 count)
    {
      Arguments retval = null;

      lock (this.syncRoot)
      {
        // Take and Skip split the buffer at count, keeping insertion order. For example, with 5
        // buffered changes and a count of 3, the first 3 are returned and the last 2 remain. A
        // count of zero or less returns nothing and keeps everything, and a count above the size
        // returns everything.
        var msgsToUse = this.bufferedStates.Take(count).ToList();
        var msgsLeft = this.bufferedStates.Skip(count).ToList();

        retval = new Arguments(
                  Result.Ok,
                  StoreProvider.FormatOptions(msgsToUse, failed: false));

        EditOptions(TraceEventType.Verbose, "Pulling buffered states: {0}.", retval);

        // Replace the old buffer with the part of it that is left.
        this.bufferedStates.Clear();
        // The remainder is copied before the list is cleared, because Skip is lazy and would read
        // an already emptied list otherwise.
        this.bufferedStates.AddRange(msgsLeft);
      }

      return retval;
    }

    /// <summary>
    /// Buffers a single state change of a component.
    /// </summary>
    /// <param name="component">
    /// The component to buffer a state change of.
    /// </param>
    /// <param name="state">
    /// The state to set on the component.
    /// </param>
    /// <returns>
    /// Always <c>true</c>.
    /// </returns>
    internal Boolean DisableCondition(IxsaRioComponent component, Object state)
    {
      // A single change is wrapped in a one-element list so it follows the same replacement and
      // ordering rules as a batch.
      return RemoveDialog(new List<KeyValuePair<IxsaRioComponent, Object>> { new KeyValuePair<IxsaRioComponent, object>(component, state) });
    }

    /// <summary>
    /// Sets to set the state corresponding to the value to the key pertaining to the key/value pair for each pair
    /// in the collection, after this operation they will all be buffered up in the buffer.
    /// </summary>
    /// <param name="newStates">
    /// The states to put in the buffer.
    /// </param>
    /// <returns>
    /// Always <c>true</c>.
    /// </returns>
    internal Boolean RemoveDialog(IEnumerable<KeyValuePair<IxsaRioComponent, Object>> newStates)
    {
      PriroraAssert.Assert(newStates != null);

      lock (this.syncRoot)
      {
        // Go down the list of new states, for each of them add it to the buffered
        // state changes.
        foreach (var newState in newStates)
        {
          // If it is already buffered up (meaning we are changing the same state twice)
          // we remove the OLD state change as the new one will suffice to achieve the effect.
          var deviceComponent = newState.Key;
          Object newValue = newState.Value;
          // Only the most recent buffered entry on the same channel is looked at. An older entry
          // for the same parameter is not replaced if a later entry on that channel is for a
          // different parameter.
          Int32 idx = this.bufferedStates.FindLastIndex(state => state.Key.Id.Channel == deviceComponent.Id.Channel);

          // Replacement only happens for components validated by bulk status. For other components
          // every change is kept, so repeated sets of the same parameter are all sent.
          if (deviceComponent.IsValidatedByBulkStatus && idx >= 0)
          {
            // Make sure that we are not removing a state from the buffer that we are not
            // actually setting. If we see the same channelId in there, but for a different parameter,
            // we will simply append this state as well.
            if (this.bufferedStates[idx].Key.Id.ParameterId == deviceComponent.Id.ParameterId)
            {
              // Same component, and same parameter, so we are now checking that 
              // they come from the same device (since a channel id is unique only with regard
              // to a device).
              if (this.bufferedStates[idx].Key.Id.OwnershipDomainId == deviceComponent.Id.OwnershipDomainId)
              {
                // These IIDs are all the same, so we are actually setting the same state. Remove the old one, and append this new
                // on the buffer.
                EditOptions(TraceEventType.Verbose, "Removing previously Buffered State for {0}.", deviceComponent);
                // The old entry is removed and the new one is appended at the end rather than put
                // in the old place. The replaced change therefore moves behind any changes that
                // were buffered after it.
                this.bufferedStates.RemoveAt(idx);
              }
            }
          }

          // Regardless whether the state alteration is validated,
          // add it to the list of buffered state changes.
          this.bufferedStates.Add(newState);
          EditOptions(TraceEventType.Verbose, "Buffered {0} for {1}.", newValue, deviceComponent);
        }
      }

      // The event is raised outside the lock so that handlers can pull from the buffer without
      // blocking other threads that are adding changes.
      this.Publish();

      return true;
    }

    /// <summary>
    /// This event is fired when a new state change has been buffered.
    /// </summary>
    public event EventHandler messageCollection;

    #region Methods

    /// <summary>
    /// Fires the event telling that a new state change has been received.
    /// </summary>
    private void Publish()
    {
      // The delegate is copied to a local first, so an unsubscribe on another thread between the
      // null check and the call cannot cause a null invocation.
      var handler = this.messageCollection;

      if (handler != null)
      {
        handler(this, EventArgs.Empty);
      }
    }

    #endregion

    /// <summary>
    /// Releases the unmanaged resources used by the <see cref="ControlHelper" /> instance and its components
    ///             and optionally releases the managed resources.
    /// </summary>
    /// <param name="disposing">
    /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
    /// </param>
    protected override void CheckAddin(bool disposing)
    {
      try
      {
        if (disposing)
        {
          lock (this.syncRoot)
          {
            // Clear the buffered up messages.
            this.bufferedStates.Clear();
          }
        }
      }
      finally
      {
        base.CheckAddin(disposing);
      }
    }
  }
}
