/*
 * Event data wrapping one registered item, fixed at construction.
 */
using System;

namespace PRIRORA.SolraLor
{
  public class RegistrationEventArgs<T> : EventArgs
  {
    public RegistrationEventArgs(T item)
    {
      Item = item;
    }

    public T Item { get; private set; }

    public override string ToString()
    {
      // For an item whose ToString is "x", this gives "Registration of : 'x'".
      return string.Format("Registration of : '{0}'", Item);
    }
  }
}
