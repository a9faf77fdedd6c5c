/*
 * Keeps Gpio entries, one per number and sorted ascending, and serves as both input and output
 * action data. Ordering and equality compare entry count and then numbers position by position, so
 * they depend on the sort that the constructors and AddGpio maintain. States take no part in
 * either.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes.GpioLib
{
	/// <summary>
	/// Class that defines the state of multiple Generic Purpose Input or Output.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class GpioCollection : IInputActionData, IComparable, IOutputActionData
	{
		[ProtoMember(1)]
		[DataMember]
		private readonly List<Gpio> m_gpioList;

		public GpioCollection()
		{
			m_gpioList = new List<Gpio>();
		}

		public GpioCollection(Gpio gpio) : this()
		{
			AddGpio(gpio);
		}

		/// <summary>
		/// The assertion rejects a null list; the list is then kept by reference and sorted in
		/// place, so the caller shares it.
		/// </summary>
		public GpioCollection(List<Gpio> gpioList)
		{
			PriroraAssert.Assert(gpioList != null);

			m_gpioList = gpioList;

			m_gpioList.Sort();
		}

		public IEnumerable<int> Numbers
		{
			get { return m_gpioList.Select(g => g.Number); }
		}

		/// <summary>
		/// Replacing any entry with the same number and then re-sorting keeps the list unique and
		/// ascending: adding [2:Set] to [2:NotSet, 5:Set] gives [2:Set, 5:Set].
		/// </summary>
		public void AddGpio(Gpio gpio)
		{
			PriroraAssert.Assert(gpio != null);

			m_gpioList.RemoveAll(p => p.Number == gpio.Number);
			m_gpioList.Add(gpio);

			m_gpioList.Sort();
		}

		public ReadOnlyCollection<Gpio> GpioList
		{
			get { return m_gpioList.AsReadOnly(); }
		}

		public Gpio.State GetGpioState(int gpioNum)
		{
			var gpio = m_gpioList.Find(p => p.Number == gpioNum);

			// A number with no entry and one stored as Unknown both report Unknown.
			return gpio?.Status ?? Gpio.State.Unknown;
		}

		public int CompareTo(object obj)
		{
			if (obj == null)
			{
				return 1;
			}

			var otherGpioCollection = obj as GpioCollection;

			if (otherGpioCollection == null)
			{
				throw new ArgumentException("Argument not of type GpioCollection", "obj");
			}

			if (ReferenceEquals(this, otherGpioCollection))
			{
				return 0;
			}

			if (GpioList == null)
			{
				return -1;
			}

			// Different counts decide first: three entries against two return 1 without any
			// numbers being compared.
			var result = GpioList.Count - otherGpioCollection.GpioList.Count;

			if (result == 0)
			{
				for (var i = 0; i < GpioList.Count; i++)
				{
					result = GpioList[i].CompareTo(otherGpioCollection.GpioList[i]);

					if (result != 0)
					{
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Each Gpio hashes to its number, so a collection with numbers 2 and 5 hashes to 2 ^ 2 ^
		/// 5, which is 5.
		/// </summary>
		public override int GetHashCode()
		{
			var hashCode = GpioList.Count.GetHashCode();

			foreach (var gpio in GpioList)
			{
				hashCode = hashCode ^ gpio.GetHashCode();
			}

			return hashCode;
		}

		public static int Compare(GpioCollection left, GpioCollection right)
		{
			if (ReferenceEquals(left, right))
			{
				return 0;
			}

			if (ReferenceEquals(left, null))
			{
				return -1;
			}

			return left.CompareTo(right);
		}

		public override bool Equals(object obj)
		{
			var gpioCollection = obj as GpioCollection;

			if (gpioCollection == null)
			{
				return false;
			}

			return CompareTo(gpioCollection) == 0;
		}

		public bool Equals(GpioCollection other)
		{
			return Compare(this, other) == 0;
		}

		public static bool operator ==(GpioCollection left, GpioCollection right)
		{
			if (ReferenceEquals(left, null))
			{
				return ReferenceEquals(right, null);
			}

			return left.Equals(right);
		}

		public static bool operator !=(GpioCollection left, GpioCollection right)
		{
			return !(left == right);
		}

		public static bool operator <(GpioCollection left, GpioCollection right)
		{
			return Compare(left, right) < 0;
		}

		public static bool operator >(GpioCollection left, GpioCollection right)
		{
			return Compare(left, right) > 0;
		}

		public static bool operator <=(GpioCollection left, GpioCollection right)
		{
			return Compare(left, right) <= 0;
		}

		public static bool operator >=(GpioCollection left, GpioCollection right)
		{
			return Compare(left, right) >= 0;
		}

		/// <summary>
		/// Entries are joined inside one pair of brackets, as in [[2:Set][5:NotSet]].
		/// </summary>
		public override string ToString()
		{
			var sb = new StringBuilder("[");

			foreach (var gpio in m_gpioList)
			{
				sb.Append(gpio);
			}

			sb.Append("]");

			return sb.ToString();
		}
	}
}
