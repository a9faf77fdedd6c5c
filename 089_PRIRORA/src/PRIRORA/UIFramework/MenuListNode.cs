/*
 * Builds a tree of menu nodes for binding: each node holds a primary and secondary label, enabled
 * and selected flags and an arbitrary parameter, and owns an observable list of child nodes.
 * Children change only through the node's add, remove, insert and move methods, while consumers
 * read them through a read-only wrapper over the same list, so they see every change. Each change
 * to the child list recomputes HasSubMenu, and every property setter raises PropertyChanged even
 * when the value is unchanged.
 */
using System;
using System.Collections.ObjectModel;

namespace PRIRORA.UIFramework
{

    public class MenuListNode : ViewModel
    {
        protected readonly ObservableCollection<MenuListNode> m_children;
        /// <summary>
        /// A live view over m_children created once in the constructor; outside code cannot modify
        /// it, but it reflects every change.
        /// </summary>
        public ReadOnlyObservableCollection<MenuListNode> ReadOnlyChildren => m_ReadOnlyChildren;
        /// <summary>
        /// Nodes start enabled; the selected and sub-menu flags start false.
        /// </summary>
        private bool m_isEnabled = true;

        public MenuListNode(String displayString, String secondaryString = "")
        {
            m_displayString = displayString;
            m_secondaryDisplayString = secondaryString;
            m_children = new ObservableCollection<MenuListNode>();
            m_ReadOnlyChildren = new ReadOnlyObservableCollection<MenuListNode>(m_children);
            m_children.CollectionChanged += m_children_CollectionChanged;
        }

        /// <summary>
        /// Runs after every add, remove, insert or move, so HasSubMenu is true exactly while at
        /// least one child exists; a node that never receives a child keeps the initial false
        /// without a notice.
        /// </summary>
        void m_children_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            HasSubMenu = m_children != null && m_children.Count > 0;
        }

        public void AddChild(MenuListNode child)
        {
            m_children.Add(child);
        }

        /// <summary>
        /// Removing a node that is not a child changes nothing and raises no collection event.
        /// </summary>
        public void RemoveChild(MenuListNode child)
        {
            m_children.Remove(child);
        }

        /// <summary>
        /// Index-based methods pass the index straight to ObservableCollection, which throws
        /// ArgumentOutOfRangeException for an index outside the list.
        /// </summary>
        public void RemoveChildAtIndex(int index)
        {
            m_children.RemoveAt(index);
        }

        public void MoveChild(int oldIndex, int newIndex)
        {
            m_children.Move(oldIndex, newIndex);
        }

        public void InsertChild(int index, MenuListNode item)
        {
            m_children.Insert(index, item);
        }

        private string m_displayString;

        public virtual string DisplayString
        {
            get => m_displayString;
            set
            {
                m_displayString = value;
                OnPropertyChanged("DisplayString");
            }
        }

        private string m_secondaryDisplayString;

        public virtual string SecondaryDisplayString
        {
            get => m_secondaryDisplayString;
            set
            {
                m_secondaryDisplayString = value;
                OnPropertyChanged("SecondaryDisplayString");
            }
        }

        private bool m_hasSubMenu;

        public bool HasSubMenu
        {
            get { return m_hasSubMenu; }
            private set
            {
                m_hasSubMenu = value;
                OnPropertyChanged("HasSubMenu");
            }
        }

        public bool IsEnabled
        {
            get { return m_isEnabled; }
            set 
            { 
                m_isEnabled = value; 
                OnPropertyChanged("IsEnabled"); 
            }
        }


        private bool m_selected;

        public bool IsSelected
        {
            get { return m_selected; }
            set
            {
                m_selected = value; 
                OnPropertyChanged("IsSelected"); 
            }
        }
        
        private object m_parameter;

        public object Parameter
        {
            get { return m_parameter; }
            set
            {
                m_parameter = value;
                OnPropertyChanged("Parameter"); 
            }
        }
        
        private readonly ReadOnlyObservableCollection<MenuListNode> m_ReadOnlyChildren;
    }    
}
