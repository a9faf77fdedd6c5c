/*
 * Wraps routing subjects in a read-only, data-contract-serializable list that also carries a
 * SubjectStyle and a component total. The constructor copies the input into a private array, so
 * later changes to the source sequence never reach the collection. Subjects hands out a shallow
 * array copy, and DeepClone rebuilds the collection from deep clones of each subject. Every IList
 * member that would change contents throws NotSupportedException, while reads go straight to the
 * array.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes.Routing
{
    [DataContract]
    public class SubjectCollection : IDeepCloneable, IList<RoutingSubject>
    {
        [DataMember]
        private readonly RoutingSubject[] m_subjects;
        [DataMember]
        private readonly SubjectStyle m_style;
        [DataMember]
        private readonly ushort m_totalComponentCount;

        /// <summary>
        /// The subjects sequence is enumerated once by ToArray, and a null argument throws there.
        /// totalComponentCount is stored exactly as given, not derived from the number of subjects.
        /// </summary>
        public SubjectCollection(IEnumerable<RoutingSubject> subjects, SubjectStyle style = SubjectStyle.NotSet, ushort totalComponentCount = 0)
        {
            m_subjects = subjects.ToArray();
            m_style = style;
            m_totalComponentCount = totalComponentCount;
        }

        /// <summary>
        /// Private parameterless constructor that backs Empty; m_totalComponentCount keeps its
        /// default of 0.
        /// </summary>
        private SubjectCollection()
        {
            m_subjects = new RoutingSubject[0];
            m_style = SubjectStyle.NotSet;
        }

        /// <summary>
        /// One shared instance with no subjects and style NotSet. Its readonly fields and throwing
        /// mutators keep its contents from changing.
        /// </summary>
        public static readonly SubjectCollection Empty = new SubjectCollection();

        /// <summary>
        /// Returns a fresh copy of the array, so callers can't replace entries, though the subject
        /// objects themselves are shared.
        /// </summary>
        public RoutingSubject[] Subjects => (RoutingSubject[])m_subjects.Clone();

        public SubjectStyle Style => m_style;

        public ushort TotalComponentCount => m_totalComponentCount;

        public override string ToString()
        {
            // Prints the style name, a colon and the subjects' text form, for example Range
            // followed by the subject list.
            return m_style + ": " + m_subjects.AsString(false);
        }

        public object DeepClone()
        {
            return new SubjectCollection(m_subjects.DeepClones(), Style, TotalComponentCount);
        }

        #region IList<RoutingSubject> implementation

        public RoutingSubject this[int index]
        {
            get { return m_subjects[index]; }
            // Writes through the indexer throw, which matches IsReadOnly returning true.
            set { throw new System.NotSupportedException(); }
        }

        public int Count => m_subjects.Length;

        public bool IsReadOnly => true;

        public IEnumerator<RoutingSubject> GetEnumerator()
        {
            return m_subjects.AsEnumerable().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public bool Contains(RoutingSubject item)
        {
            return m_subjects.Contains(item);
        }

        public void CopyTo(RoutingSubject[] array, int arrayIndex)
        {
            m_subjects.CopyTo(array, arrayIndex);
        }

        public int IndexOf(RoutingSubject item)
        {
            // The cast reaches the array's IList implementation, which returns -1 when the item is
            // absent.
            return ((IList<RoutingSubject>)m_subjects).IndexOf(item);
        }

        /// <summary>
        /// Mutators are explicit interface members, so they are hidden from the class's own
        /// surface, and each one throws.
        /// </summary>
        void ICollection<RoutingSubject>.Add(RoutingSubject item)
        {
            throw new System.NotSupportedException();
        }

        bool ICollection<RoutingSubject>.Remove(RoutingSubject item)
        {
            throw new System.NotSupportedException();
        }

        void ICollection<RoutingSubject>.Clear()
        {
            throw new System.NotSupportedException();
        }

        void IList<RoutingSubject>.Insert(int index, RoutingSubject item)
        {
            throw new System.NotSupportedException();
        }

        void IList<RoutingSubject>.RemoveAt(int index)
        {
            throw new System.NotSupportedException();
        }

        #endregion
    }
}
