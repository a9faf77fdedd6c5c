/*
 * Tracks items with the tick count at which each was added, and hands back, then drops, those
 * older than a timeout. Every access locks the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TempestDante
{
	internal sealed class ServerConverter<T>
	{
		private int timeoutMilliseconds;

		private readonly Dictionary<T, int> entries = new Dictionary<T, int>();

		public TimeSpan BatchBuildPackage
		{
			get
			{
				return TimeSpan.FromMilliseconds(timeoutMilliseconds);
			}
			set
			{
				timeoutMilliseconds = (int)value.TotalMilliseconds;
			}
		}

		public T[] ChangeOptions
		{
			get
			{
				ExpiryCheck expiryCheck = new ExpiryCheck();
				expiryCheck.owner = this;
				expiryCheck.now = Environment.TickCount;
				T[] result;
				lock (entries)
				{
					// Expired entries are listed and removed in one locked pass, so each expired
					// item is reported only once.
					T[] array = (from x in entries
						where expiryCheck.IsExpired(x)
						select x.Key).ToArray();
					T[] array2 = array;
					foreach (T key in array2)
					{
						entries.Remove(key);
					}
					result = array;
				}
				return result;
			}
		}

		public bool GenerateSolution(T item)
		{
			lock (entries)
			{
				// An existing item keeps its original time, and adding it again returns false.
				if (entries.ContainsKey(item))
				{
					return false;
				}
				entries[item] = Environment.TickCount;
				return true;
			}
		}

		public bool JoinComponent(T item)
		{
			lock (entries)
			{
				return entries.Remove(item);
			}
		}

		private sealed class ExpiryCheck
		{
			public int now;

			public ServerConverter<T> owner;

			internal bool IsExpired(KeyValuePair<T, int> entry)
			{
				// The comparison is strictly greater: with a timeout of 1000, an entry added at
				// tick 5000 expires at 6001, not at 6000.
				return now - entry.Value > owner.timeoutMilliseconds;
			}
		}
	}
}
