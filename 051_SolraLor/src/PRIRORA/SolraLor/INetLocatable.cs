namespace PRIRORA.SolraLor
{
    using System.Runtime.Serialization;

    /// <summary>
    /// States that the implementer may have a host, subhost, slot, IO index and component, or any combination of these three hierarchical fields.
    /// Namely, once an the implementer is known to leaf out as a Component, it (and all of its parents) have been filled in during the building of the NetModel.
    /// </summary>
    /// <typeparam name="TField">Type of the lookup field while validating SolraLor objects.</typeparam>
    public interface INetLocatable<TField>
    {
        /// <summary>
        /// Host of the network object.
        /// </summary>
        [DataMember(Order = (int)DomainField.Host)]
        TField Host { get; }

        /// <summary>
        /// SubHost of the network object.
        /// </summary>
        [DataMember(Order = (int)DomainField.SubHost)]
        TField SubHost { get; }

        /// <summary>
        /// Slot of the network object.
        /// </summary>
        [DataMember(Order = (int)DomainField.Slot)]
        TField Slot { get; }

        /// <summary>
        /// IO index of the network object.
        /// </summary>
        TField IOIndex { get; }

        /// <summary>
        /// Component of the network object.
        /// </summary>
        [DataMember(Order = (int)DomainField.Component)]
        TField Component { get; }

        /// <summary>
        /// True if the implementer has its <see cref="Host"/> set, otherwise <see langword="false"/>.
        /// </summary>
        bool IsHostID { get; }

        /// <summary>
        /// True if the implementer has its <see cref="SubHost"/> set, otherwise <see langword="false"/>.
        /// </summary>
        bool IsSubHost { get; }

        /// <summary>
        /// True if the implementer has its <see cref="Slot"/> set, otherwise <see langword="false"/>.
        /// </summary>
        bool IsSlot { get; }

        /// <summary>
        /// True if the implementer has its <see cref="IOIndex"/> set, otherwise <see langword="false"/>.
        /// </summary>
        bool IsIO { get; }

        /// <summary>
        /// True if the implementer has its <see cref="Component"/> set, otherwise <see langword="false"/>.
        /// </summary>
        bool IsComponent { get; }

        /// <summary>
        /// True if the implementer has all its component parts defined, from Host down to Component.
        /// </summary>
        bool IsFullyQualified { get; }

        /// <summary>
        /// Indicates the lowest level this address is fully qualified to when populated from the leftmost component (the Host).
        /// </summary>
        DomainField QualifiedTo { get; }
    }
}
