/*
 * Keeps three derived collections in step with two observable source collections: Intersection
 * holds items found in both SetA and SetB, RelativeComplementOfB holds items of SetA not in SetB,
 * and RelativeComplementOfA holds items of SetB not in SetA. Assigning either set moves the
 * CollectionChanged subscription to the new collection and recalculates, and every later change in
 * either source recalculates again. Recalculation edits the derived collections in place, first
 * removing stale items and then adding missing ones, so items that stay keep their position and
 * the same collection instances remain bound. Membership uses Contains, so each item appears at
 * most once per derived collection.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace PRIRORA.UIFramework
{
    public class SetPairViewModel<T> : ViewModel
    {
        private ObservableCollection<T> m_SetA;
        private ObservableCollection<T> m_SetB;
        private ObservableCollection<T> m_Intersection;
        private ObservableCollection<T> m_RelativeComplementOfA;
        private ObservableCollection<T> m_RelativeComplementOfB;

        public SetPairViewModel()
        {
            Intersection = new ObservableCollection<T>();
            RelativeComplementOfA = new ObservableCollection<T>();
            RelativeComplementOfB = new ObservableCollection<T>();
        }

        /// <summary>
        /// Unsubscribing from the old collection before replacing it stops its changes from
        /// triggering recalculation; assigning null clears all three derived collections.
        /// </summary>
        public ObservableCollection<T> SetA
            {
                get => m_SetA;
                set
                {
                    if (m_SetA != null)
                    {
                        m_SetA.CollectionChanged -= SetA_CollectionChanged;   
                    }

                    m_SetA = value;

                    if (m_SetA != null)
                    {
                        m_SetA.CollectionChanged += SetA_CollectionChanged;
                    }

                    OnPropertyChanged("SetA");
                    CalculateSetRelations();
                }
    }

    public ObservableCollection<T> SetB
            {
                get => m_SetB;
                set
                    {
                        if (m_SetB != null)
                        {
                            m_SetB.CollectionChanged -= SetB_CollectionChanged;
                        }

                        m_SetB = value;

                        if (m_SetB != null)
                        {
                            m_SetB.CollectionChanged += SetB_CollectionChanged;
                        }

                        OnPropertyChanged("SetB");
                        CalculateSetRelations();
                    }
        }

        public ObservableCollection<T> Intersection
        {
            get => m_Intersection;
            private set => m_Intersection = value;
        }

        public ObservableCollection<T> RelativeComplementOfA
        {
            get => m_RelativeComplementOfA;
            private set => m_RelativeComplementOfA = value;
        }

        public ObservableCollection<T> RelativeComplementOfB
        {
            get => m_RelativeComplementOfB;
            private set => m_RelativeComplementOfB = value;
        }

        private void CalculateSetRelations()
        {
            // Both sources start null, so until both are assigned the derived collections stay
            // empty.
            if (m_SetA == null || m_SetB == null)
            {
                ResetSets();
                return;
            }

            UpdateIntersection();
            UpdateComplements();  
        }

        private void ResetSets()
        {
            Intersection.Clear();
            RelativeComplementOfA.Clear();
            RelativeComplementOfB.Clear();
        }

        /// <summary>
        /// Each helper prunes one derived collection: the first removes intersection items no
        /// longer in both sets, the second and third remove complement entries that left their
        /// source set or now appear in the other set.
        /// </summary>
        private void UpdateIntersection()
        {
            RemoveMembers();
            RemoveNonMembers();
            AddMembers();
        }

        private void RemoveMembers()
        {
            // ToArray takes a snapshot so items can be removed from the collection while it is
            // being filtered.
            foreach (var item in Intersection.ToArray().Where(item => !m_SetA.Contains(item) || !m_SetB.Contains(item)))
            {
                Intersection.Remove(item);
            }
        }

        private void RemoveNonMembers()
        {
            foreach (var item in RelativeComplementOfA.ToArray().Where(item => !m_SetB.Contains(item) || m_SetA.Contains(item)))
            {
                RelativeComplementOfA.Remove(item);
            }
        }

        private void AddMembers()
        {
            foreach (var item in RelativeComplementOfB.ToArray().Where(item => !m_SetA.Contains(item) || m_SetB.Contains(item)))
            {
                RelativeComplementOfB.Remove(item);
            }
        }

        /// <summary>
        /// Adds whatever is missing after pruning. Example: with SetA {1,2,3} and SetB {2,3,4},
        /// Intersection becomes {2,3}, RelativeComplementOfB {1} and RelativeComplementOfA {4}; if
        /// 3 is then removed from SetA, pruning drops 3 from Intersection and this step appends it,
        /// giving RelativeComplementOfA {4,3}.
        /// </summary>
        private void UpdateComplements()
        {
            //Obviously slow, but going for clarity here, not speed
            foreach (T item in m_SetA)
            {
                if (m_SetB.Contains(item))
                {
                    if (!Intersection.Contains(item))
                        Intersection.Add(item);
                }
                else
                {
                    if (!RelativeComplementOfB.Contains(item))
                        RelativeComplementOfB.Add(item);
                }
            }

            foreach (var item in m_SetB.Where(item => !m_SetA.Contains(item)).Where(item => !RelativeComplementOfA.Contains(item)))
            {
                RelativeComplementOfA.Add(item);
            }
        }

        private void SetA_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CalculateSetRelations();
        }

        private void SetB_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CalculateSetRelations();
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (m_SetA != null)
                        m_SetA.CollectionChanged -= SetA_CollectionChanged;
                    if (m_SetB != null)
                        m_SetB.CollectionChanged -= SetB_CollectionChanged;
                    // Clear raises a Reset on each derived collection, so views bound to them are
                    // emptied when the model is disposed.
                    Intersection.Clear();
                    RelativeComplementOfA.Clear();
                    RelativeComplementOfB.Clear();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
