using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
  public abstract class GenericStorage
  {
    /// <summary>
    /// Set only by subclasses through the protected setter.
    /// </summary>
    private bool loading;
    /// <summary>Store the value into the storage.
    /// Note that _only_ the UngroupedValue should be stored.</summary>
    /// <param name="ungroupedVal">Ungrouped event</param>
    /// <param name="valueOrigin">The origin of this event.</param>
    public abstract void StoreEvent(ValueEventArgs ungroupedVal, FunctionNewValueOrigin valueOrigin);

    /// <summary>True if this storage is loading as opposed to storing.</summary>
    public bool Loading { get { return this.loading; } protected set { this.loading = value; } }
  }
}
