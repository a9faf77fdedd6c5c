/*
 * Keeps a fixed-length list of meter slot numbers. It pads shorter input with zeros, rejects
 * longer input, and raises NumbersChanged after each assignment. Handlers are added and removed
 * through compare-and-swap loops, so concurrent subscribers do not lose each other's updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.TempestDante.Metering
{
	/// <summary>
	/// Class that contains a collection of meter slot numbers.
	/// </summary>
	public sealed class SlotRange
	{
		private readonly uint numberCount;
		private IEnumerable<int> slotNumbers;
		private EventHandler numbersChangedHandler;

		public SlotRange(uint count)
		{
			this.numberCount = count;
			// Starts with Count zeros and goes through the setter, so NumbersChanged fires even
			// though no handler can be attached yet.
			this.Numbers = Enumerable.Repeat(0, (int)this.numberCount);
		}

		public uint Count => this.numberCount;

		public IEnumerable<int> Numbers
		{
			get
			{
				return this.slotNumbers;
			}
			internal set
			{
				int[] providedSlotsArray = value.ToArray();

				// For example, with Count 4, the input {7, 9} is stored as {7, 9, 0, 0}, and five
				// numbers throw.
				if (providedSlotsArray.Length > this.Count) {
					throw new ArgumentException("Too many meter slot numbers provided");
				}

				this.slotNumbers = providedSlotsArray.Length != this.Count ?
					providedSlotsArray.Concat(Enumerable.Repeat(0, (int)(this.Count - providedSlotsArray.Length))) :
					providedSlotsArray;

				this.OnNumbersChanged();
			}
		}
		
		public event EventHandler NumbersChanged
		{
			add
			{
				EventHandler originalValue, currentValue = this.numbersChangedHandler;

				do
				{
					originalValue = currentValue;
					EventHandler newValue = (EventHandler)Delegate.Combine(originalValue, value);
					// Retries if another thread replaced the handler between the read and the
					// swap.
					currentValue = System.Threading.Interlocked.CompareExchange(ref this.numbersChangedHandler, newValue, originalValue);
				}
				while (currentValue != originalValue);
			}
			remove
			{
				EventHandler originalValue, currentValue = this.numbersChangedHandler;

				do
				{
					originalValue = currentValue;
					EventHandler newValue = (EventHandler)Delegate.Remove(originalValue, value);
					currentValue = System.Threading.Interlocked.CompareExchange(ref this.numbersChangedHandler, newValue, originalValue);
				}
				while (currentValue != originalValue);
			}
		}

		private void OnNumbersChanged() => this.numbersChangedHandler?.Invoke(this, EventArgs.Empty);
	}
}
