/*
 * Event data carrying one value, which is fixed at construction.
 */
using System;

namespace PRIRORA.SolraLor
{
  public class ParameterValueEventArgs<TValue> : EventArgs
  {
    public ParameterValueEventArgs(TValue value)
    {
      Value = value;
    }

    public TValue Value { get; private set; }
  }
}
