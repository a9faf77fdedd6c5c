/*
 * Serializable node data sent to group debugger clients. GroupTreeNodeData carries only a guid and
 * derived types add content. GtRootNodeData identifies a tree's root by its guid and root type.
 */
using System;
using System.Runtime.Serialization;
using PRIRORA.AssignerGroups;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// The KnownType list lets the data contract serializer accept these derived types wherever the
    /// base type is declared. A new derived type sent that way must be added here.
    /// </summary>
    [KnownType(typeof(GtFuncDetailedNodeData))]
    [KnownType(typeof(GtContGroupSimpleNodeData))]
    [KnownType(typeof(GtContGroupsSimpleNodeData))]
    [KnownType(typeof(GtContSimpleNodeData))]
    [KnownType(typeof(GtNodeDetailedData))]
    [KnownType(typeof(GtFuncGroupsSimpleNodeData))]
    [DataContract]
    [KnownType(typeof(GtNodeChildData))]
    [KnownType(typeof(GtRootNodeData))]
    [KnownType(typeof(GtFuncGroupSimpleNodeData))]
    [KnownType(typeof(GtFuncSimpleNodeData))]
    [KnownType(typeof(GtFuncGroupDetailedNodeData))]
    public class GroupTreeNodeData : IComparable<GroupTreeNodeData>
    {
        int m_guid;

        public GroupTreeNodeData(int guid)
        {
            this.Guid = guid;
        }

        [DataMember]
        public int Guid
        {
            get { return this.m_guid; }
            private set { this.m_guid = value; }
        }

        /// <summary>
        /// Orders by GetName, ignoring case in the invariant culture. With the base GetName both
        /// names are empty, so any two base instances compare equal. other must not be null.
        /// </summary>
        public int CompareTo(GroupTreeNodeData other)
        {
            var thisName = GetName();
            var otherName = other.GetName();

            return string.Compare(thisName, otherName, StringComparison.InvariantCultureIgnoreCase);
        }

        public override string ToString()
        {
            // GetType gives the full type name, for example
            // "PRIRORA.AssignerGroups.GroupTreeNodeData: Guid=3".
            return $"{GetType()}: Guid={Guid}";
        }

        /// <summary>
        /// When sorting a list of GroupTreeNodeData's this is the string that
        /// the list will be sorted by.
        /// Override if you want anything other than an empty string for your
        /// class type.
        /// </summary>
        protected virtual string GetName()
        {
            return string.Empty;
        }
    }

    [DataContract]
    public class GtRootNodeData : GroupTreeNodeData
    {
        private RootNodeType m_rootNodeType;

        public GtRootNodeData(int guid, RootNodeType rootNodeType)
            : base(guid)
        {
            this.RootNodeType = rootNodeType;
        }

        [DataMember]
        public RootNodeType RootNodeType
        {
            get { return this.m_rootNodeType; }
            private set { this.m_rootNodeType = value; }
        }

        public override string ToString()
        {
            return $"{base.ToString()}, RootNodeType={RootNodeType}";
        }
    }
}
