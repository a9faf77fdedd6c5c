/*
 * Event data holding a new value in Value and the previous value in OldValue.
 */
namespace PRIRORA.SolraLor
{
  public class ParameterValueUpdatedEventArgs<TValue> : ParameterValueEventArgs<TValue>
  {
    public ParameterValueUpdatedEventArgs(TValue newValue, TValue oldValue) : base(newValue)
    {
      OldValue = oldValue;
    }

    public TValue OldValue { get; private set; }
  }
}
