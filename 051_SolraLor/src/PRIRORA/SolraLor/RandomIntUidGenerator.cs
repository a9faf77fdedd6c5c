/*
 * Picks random integer UIDs, drawing again until the result is not in the caller's excluded set.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.SolraLor
{
  /// <summary>
  /// Generates random integer UIDs.
  /// </summary>
  public sealed class RandomIntUidGenerator : IGeneratesIntUids
  {
    private readonly Random m_random = new Random();

    public RandomIntUidGenerator()
    {
    }

    public int GenerateNext(HashSet<int> excludedResults)
    {
      int nextId;
      do
      {
        // The upper bound of Random.Next is exclusive, so int.MaxValue is never returned.
        nextId = m_random.Next(int.MinValue, int.MaxValue);
      } while (excludedResults.Contains(nextId));

      return nextId;
    }
  }
}
