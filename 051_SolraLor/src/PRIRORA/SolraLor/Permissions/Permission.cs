/*
 * Grants the domain at AppliesTo a priority, control level and owner level over the domain at
 * Target. The owner level and priority setters keep one rule between them: a Guest never holds
 * Exclusive priority. Equality and hashing look only at the two addresses, so a hash set holds at
 * most one permission per AppliesTo/Target pair.
 */
using System;
using System.Runtime.Serialization;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Permissions
{
    [DataContract]
    public class Permission : IEquatable<Permission>, INetDecoratable, IDeepCloneable
    {
        [DataMember(Order = 1, Name = "AppliesTo")]
        private readonly Address m_appliesTo;

        [DataMember(Order = 2, Name = "Target")]
        private readonly Address m_target;

        [DataMember(Order = 3, Name = "OwnerLevel")]
        private OwnerLevel m_ownerLevel;

        [DataMember(Order = 4, Name = "Priority")]
        private Priority m_priority;

        /// <summary>
        /// OwnerLevel is assigned before Priority. The Priority setter therefore already sees the
        /// final owner level. For a Guest asked for Exclusive, the priority stays at
        /// default(Priority).
        /// </summary>
        public Permission(Address appliesTo, Address target, OwnerLevel level, Priority priority, ControlLevel controlLevel)
        {
            m_appliesTo = appliesTo;
            m_target = target;
            OwnerLevel = level;
            Priority = priority;
            ControlLevel = controlLevel;
        }

        public Address AppliesTo
        {
            get { return m_appliesTo; }
        }

        public Address Target
        {
            get { return m_target; }
        }

        public OwnerLevel OwnerLevel
        {
            get { return m_ownerLevel; }
            // Setting an owner to Guest demotes an Exclusive priority already held to Overriding.
            set
            {
                m_ownerLevel = value;
                if ((m_ownerLevel == OwnerLevel.Guest) &&
                    (Priority == Priority.Exclusive))
                {
                    Priority = Priority.Overriding;
                }
            }
        }

        public Priority Priority
        {
            get { return m_priority; }
            // A request for Exclusive while the owner is Guest is dropped without an error, and
            // the previous priority stays.
            set
            {
                if ((value == Priority.Exclusive) && (OwnerLevel == OwnerLevel.Guest))
                {
                    return;
                }
                m_priority = value;
            }
        }

        /// <summary>
        /// This is an auto-property but is still serialized, as data member 5.
        /// </summary>
        [DataMember(Order = 5, Name = "ControlLevel")]
        public ControlLevel ControlLevel { get; set; }

        /// <summary>
        /// Produces "'&lt;AppliesTo&gt;' is &lt;priority&gt; &lt;control level&gt; &lt;owner
        /// level&gt; of '&lt;Target&gt;'", with the three enum names lower-cased.
        /// </summary>
        public override string ToString()
        {
            return string.Format("'{0}' is {1} {2} {3} of '{4}'", AppliesTo, Priority.ToString().ToLower(), ControlLevel.ToString().ToLower(), OwnerLevel.ToString().ToLower(), Target);
        }

        /// <summary>
        /// Same layout as ToString, but both addresses are rendered with the given decoration
        /// flags.
        /// </summary>
        public string ToDecoratedString(DecoratedStringFlags flags)
        {
            return string.Format("'{0}' is {1} {2} {3} of '{4}'", AppliesTo.ToDecoratedString(flags), Priority.ToString().ToLower(), ControlLevel.ToString().ToLower(), OwnerLevel.ToString().ToLower(), Target.ToDecoratedString(flags));
        }

        /// <summary>
        /// Only the two addresses are hashed, which matches Equals. Permissions that differ only in
        /// their levels share a hash and compare equal.
        /// </summary>
        public override int GetHashCode()
        {
            return (AppliesTo.GetHashCode() * 397) ^ Target.GetHashCode();
        }

        public bool Equals(Permission other)
        {
            if (other == null)
            {
                return false;
            }

            return other.AppliesTo.Equals(AppliesTo) && other.Target.Equals(Target);
        }

        public override bool Equals(object obj)
        {
            if (obj == null || obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((Permission)obj);
        }

        /// <summary>
        /// The copy shares the two address references, while the enum fields are copied by value.
        /// </summary>
        public object DeepClone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Goes through the constructor, so the Guest/Exclusive rule is applied again for the new
        /// address pair.
        /// </summary>
        public Permission GetEquivalent(Address appliesTo, Address targets)
        {
            return new Permission(appliesTo, targets, OwnerLevel, Priority, ControlLevel);
        }
    }
}
