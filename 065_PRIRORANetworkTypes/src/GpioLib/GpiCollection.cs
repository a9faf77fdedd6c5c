/*
 * Keeps Gpi entries, one per input number and sorted ascending by number, and exposes them as
 * input action data. The constructors and AddGpi set up the order that CompareTo uses when it
 * compares two collections position by position. Comparison and equality look only at entry count
 * and input numbers, while ContainsAnyOfThese matches number and state together.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;
using PRIRORA.NetworkTypes.InputActionLib;

namespace PRIRORA.NetworkTypes.GpioLib
{
	/// <summary>
	/// Class that defines the state of multiple generic purpose inputs
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class GpiCollection : IInputActionData, IComparable
	{
		[DataMember]
		[ProtoMember(1)]
		private List<Gpi> m_gpiList;

		public GpiCollection()
		{
			m_gpiList = new List<Gpi>();
		}

		public GpiCollection(Gpi gpi) : this()
		{
			AddGpi(gpi);
		}

		/// <summary>
		/// Keeps the caller's list itself rather than a copy and sorts it in place, so later
		/// changes to that list show up here.
		/// </summary>
		public GpiCollection(List<Gpi> gpiList)
		{
			m_gpiList = gpiList;

			m_gpiList.Sort();
		}

		/// <summary>
		/// Removing any entry with the same number first keeps one state per input: adding
		/// [3:RisingEdge] to [1:FallingEdge, 3:FallingEdge] leaves [1:FallingEdge, 3:RisingEdge].
		/// </summary>
		public void AddGpi(Gpi gpi)
		{
			m_gpiList.RemoveAll(p => p.Number == gpi.Number);
			m_gpiList.Add(gpi);

			m_gpiList.Sort();
		}

		public ReadOnlyCollection<Gpi> GpiList
		{
			get { return m_gpiList.AsReadOnly(); }
		}

		public Gpi.State GetGpiState(int gpiNum)
		{
			var gpi = m_gpiList.Find(p => p.Number == gpiNum);
			return gpi != null ? gpi.Status : Gpi.State.Unknown;
		}

		public IEnumerable<int> Numbers
		{
			get { return m_gpiList.Select(g => g.Number); }
		}

		public int CompareTo(object obj)
		{
			if (obj == null)
			{
				return 1;
			}

			var otherGpiCollection = obj as GpiCollection;

			if (otherGpiCollection == null)
			{
				throw new ArgumentException("Argument not of type GpioCollection", "obj");
			}

			if (ReferenceEquals(this, otherGpiCollection))
			{
				return 0;
			}

			if (GpiList == null)
			{
				return -1;
			}

			// A shorter collection sorts first; with equal counts the first differing input number
			// decides, so numbers [1,3] against [1,4] return -1.
			var result = GpiList.Count - otherGpiCollection.GpiList.Count;

			if (result == 0)
			{
				for (var i = 0; i < GpiList.Count; i++)
				{
					result = GpiList[i].CompareTo(otherGpiCollection.GpiList[i]);

					if (result != 0)
					{
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Hashes only the count and the input numbers, in line with the number-only equality; for
		/// numbers 1 and 3 the hash is 2 ^ 1 ^ 3, which is 0.
		/// </summary>
		public override int GetHashCode()
		{
			var hashCode = GpiList.Count.GetHashCode();

			foreach (var gpi in GpiList)
			{
				hashCode = hashCode ^ gpi.Number.GetHashCode();
			}

			return hashCode;
		}

		public static int Compare(GpiCollection left, GpiCollection right)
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
			var gpiCollection = obj as GpiCollection;

			if (gpiCollection == null)
			{
				return false;
			}

			return CompareTo(gpiCollection) == 0;
		}

		public bool Equals(GpiCollection other)
		{
			return Compare(this, other) == 0;
		}

		public static bool operator ==(GpiCollection left, GpiCollection right)
		{
			if (ReferenceEquals(left, null))
			{
				return ReferenceEquals(right, null);
			}

			return left.Equals(right);
		}

		public static bool operator !=(GpiCollection left, GpiCollection right)
		{
			return !(left == right);
		}

		public static bool operator <(GpiCollection left, GpiCollection right)
		{
			return Compare(left, right) < 0;
		}

		public static bool operator >(GpiCollection left, GpiCollection right)
		{
			return Compare(left, right) > 0;
		}

		public static bool operator <=(GpiCollection left, GpiCollection right)
		{
			return Compare(left, right) <= 0;
		}

		public static bool operator >=(GpiCollection left, GpiCollection right)
		{
			return Compare(left, right) >= 0;
		}

		/// <summary>
		/// Contains falls back to Gpi.Equals, so an entry matches only when its number and its
		/// state both appear in the other collection.
		/// </summary>
		public bool ContainsAnyOfThese(GpiCollection gpiCollection)
		{
			foreach (var gpi in m_gpiList)
			{
				if (gpiCollection.GpiList.Contains(gpi))
				{
					return true;
				}
			}

			return false;
		}

		public override string ToString()
		{
			var sb = new StringBuilder("[");

			foreach (var gpi in m_gpiList)
			{
				sb.AppendFormat(CultureInfo.InvariantCulture, "{0}", gpi);
			}

			sb.Append("]");

			// Object.ToString supplies the type's full name, so the result reads like
			// ...GpiCollection[[1:RisingEdge][3:FallingEdge]].
			return base.ToString() + sb;
		}

		/// <summary>
		/// DataContract deserialization does not run the constructor, so this step replaces a
		/// missing list with an empty one.
		/// </summary>
		[OnDeserialized]
		private void OnDeseriaised(StreamingContext context)
		{
			if (m_gpiList == null)
			{
				m_gpiList = new List<Gpi>();
			}
		}
	}
}
