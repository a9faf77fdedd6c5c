using System;
using System.Linq;

namespace PRIRORA.SolraLor
{
  public static class SignalsExtensions
  {
    /// <summary>
    /// True only when every bit of signal is set in signals; a zero signal always returns true.
    /// </summary>
    public static bool HasBitFlag(this Signals signals, Signals signal)
    {
      return (signals & signal) == signal;
    }

    /// <summary>
    /// Returns a Signals value that is the intersection of the receiver and the given value, e.g. if the receiving object is (Digital|Analogue|Video)
    /// and the given Signal is (Video|Tally)
    /// </summary>
    public static Signals IntersectionWith(this Signals first, Signals second)
    {
      // Combines each defined enum value present in both operands. Aggregate without a seed throws
      // when no value matches.
      return Enum.GetValues(typeof(Signals))
                 .Cast<Signals>()
                 .Where(signal => first.HasFlag(signal) && second.HasFlag(signal))
                 .Aggregate((current, signal) => current | signal);
    }
  }
}
