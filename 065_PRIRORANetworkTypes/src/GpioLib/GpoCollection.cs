/*
 * Set of Gpo outputs kept sorted by number, usable as output action data and comparable with other
 * sets. AddGpo replaces any entry with the same number and re-sorts, so a collection built through
 * it holds each number once in ascending order. The list constructor sorts but keeps duplicates.
 * Ordering, equality and hashing use the count and then the numbers position by position, so
 * Status never affects them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;
using PRIRORA.NetworkTypes.OutputActionLib;

namespace PRIRORA.NetworkTypes.GpioLib
{
    [ProtoContract]
    [DataContract]
    public class GpoCollection : IOutputActionData, IComparable
    {
        [DataMember]
        [ProtoMember(1)]
        private List<Gpo> m_gpoList;

        public GpoCollection()
        {
            m_gpoList = new List<Gpo>();
        }

        public GpoCollection(Gpo gpo) : this()
        {
            AddGpo(gpo);
        }

        public GpoCollection(List<Gpo> gpoList)
        {
            // Keeps the caller's list, not a copy, and sorts it in place, so the caller sees the
            // new order; a null list throws when Sort is called.
            m_gpoList = gpoList;
            m_gpoList.Sort();
        }

        public void AddGpo(Gpo gpo)
        {
            // Example: adding 3:Off to [1:On, 3:On] removes 3:On, appends 3:Off, then sorts to
            // [1:On, 3:Off].
            m_gpoList.RemoveAll(p => p.Number == gpo.Number);
            m_gpoList.Add(gpo);
            m_gpoList.Sort();
        }

        public ReadOnlyCollection<Gpo> GpoList
        {
            // Read-only wrapper over the live list, so later AddGpo calls show through it.
            get { return m_gpoList.AsReadOnly(); }
        }

        public Gpo.State GetGpoState(int gpoNum)
        {
            Gpo gpo = m_gpoList.Find(p => p.Number == gpoNum);
            // A number not in the list yields Unknown, e.g. 2 in [1, 3].
            return gpo != null ? gpo.Status : Gpo.State.Unknown;
        }

        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            GpoCollection other = obj as GpoCollection;
            if (other == null)
            {
                throw new ArgumentException("Argument not of type GpoCollection", "obj");
            }

            if (ReferenceEquals(this, other))
            {
                return 0;
            }

            if (GpoList == null)
            {
                return -1;
            }

            // Shorter collections sort first, so counts 2 and 3 give -1; equal counts fall through
            // to comparing positions in order.
            int lengthComparison = GpoList.Count - other.GpoList.Count;
            if (lengthComparison == 0)
            {
                for (int i = 0; i < GpoList.Count; i++)
                {
                    // Gpo.CompareTo looks only at numbers, so [1:On] and [1:Off] compare equal.
                    lengthComparison = GpoList[i].CompareTo(other.GpoList[i]);
                    if (lengthComparison != 0)
                    {
                        break;
                    }
                }
            } 

            return lengthComparison;
        }

        public override int GetHashCode()
        {
            // Example: numbers 1 and 3 give 2 ^ 1 ^ 3 = 0, since an int hashes to its own value.
            // Collections equal by CompareTo share counts and numbers, so they share hashes.
            int hash = GpoList.Count.GetHashCode();

            foreach (Gpo gpo in GpoList)
            {
                hash ^= gpo.GetHashCode();
            }

            return hash;
        }

        public static int Compare(GpoCollection left, GpoCollection right)
        {
            if (ReferenceEquals(left, right))
            {
                return 0;
            }

            // A null left sorts first; a null right reaches CompareTo and gives 1.
            if (ReferenceEquals(left, null))
            {
                return -1;
            }

            return left.CompareTo(right);
        }

        public override bool Equals(object obj)
        {
            GpoCollection other = obj as GpoCollection;
            if (other == null)
            {
                return false;
            }

            return CompareTo(other) == 0;
        }

        public bool Equals(GpoCollection other)
        {
            return Compare(this, other) == 0;
        }

        public static bool operator ==(GpoCollection left, GpoCollection right)
        {
            // Null-safe: two nulls are equal, and an instance against a null right gives false
            // through Compare.
            return Equals(left, null) ? Equals(right, null) : left.Equals(right);
        }

        public static bool operator !=(GpoCollection left, GpoCollection right)
        {
            return !(left == right);
        }

        public static bool operator <(GpoCollection left, GpoCollection right)
        {
            return Compare(left, right) < 0;
        }

        public static bool operator >(GpoCollection left, GpoCollection right)
        {
            return Compare(left, right) > 0;
        }

        public static bool operator <=(GpoCollection left, GpoCollection right)
        {
            return Compare(left, right) <= 0;
        }

        public static bool operator >=(GpoCollection left, GpoCollection right)
        {
            return Compare(left, right) >= 0;
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder("[");
            foreach (Gpo gpo in m_gpoList)
            {
                stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}", gpo);
            }

            stringBuilder.Append("]");
            // Prefixes the type name from object.ToString, e.g.
            // PRIRORA.NetworkTypes.GpioLib.GpoCollection[[1:On][3:Off]].
            return base.ToString() + stringBuilder;
        }

        [OnDeserialized]
        private void OnDeseriaised(StreamingContext context)
        {
            // DataContractSerializer creates objects without running constructors, so the list is
            // rebuilt empty here when no data filled it.
            if (m_gpoList == null)
            {
                m_gpoList = new List<Gpo>();
            }
        }
    }
}
