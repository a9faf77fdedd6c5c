using System;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes.Routing;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes.RoutingAssignerArgs
{
    [DataContract]
    public class RoutingValueEventArgs : ValueEventArgs
    {
        public RoutingValueEventArgs()
        {
        }

        // serialized
        [DataMember]
        public RoutingRequest Request { get; set; }
        [DataMember]
        public Operations Operations { get; set; }
        [DataMember]
        public SubjectCollection Subjects { get; set; }
        [DataMember]
        public RoutingDomain[] Domains { get; set; }

        #region ICloneable

        /// <remarks>Override Equals etc when this is necessary</remarks>
        public override object Clone()
        {
            // This will cause a bitwise copy of everything; doing it first means that
            // all scalar assignments in more derived classes are now redundant
            var clone = (RoutingValueEventArgs)base.Clone();

            // base.Clone shares reference fields, so the subjects and domains are copied again to
            // detach the clone.
            var subjects = Subjects;
            if (subjects != null) clone.Subjects = (SubjectCollection)subjects.DeepClone();

            var array = Domains;
            if (array != null)
                clone.Domains = array.DeepClones().ToArray();

            return clone;
        }

        #endregion
    }
}
