/*
 * Identifies one instance of a parameter by pairing a ParameterId with whatever extra key that
 * parameter needs. The ParameterIdHelpers lookups decide the shape: per-channel ids carry a
 * channel, ownership-domain ids carry a domain plus an index, and others carry nothing extra.
 * Build picks the matching constructor, and each constructor asserts that the id has that shape.
 * Fields a shape does not use stay at their default, so Equals and GetHashCode can compare all
 * three fields without first checking the shape.
 */
using PRIRORA.WelveZo.Annotations;
using PRIRORA.WelveZo.Ownership;
using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo
{
    /// <summary>
    /// Class to encapsulate a complete id for a parameter.
    /// This includes the ParameterId plus any extra identification such
    /// as the ownership domain or channel number.
    /// </summary>
    public class ComponentId : IEquatable<ComponentId>
    {
        public readonly ParameterId ParameterId;
        public readonly DomainId OwnershipDomainId;
        /// <summary>
        /// Channel number for per-channel ids, index within the domain for ownership-domain ids,
        /// and 0 otherwise.
        /// </summary>
        public readonly uint Channel;    // The channel or index uint value for the parameter.

        public ComponentId(ParameterId parameterId)
        {
            // Channel and OwnershipDomainId stay at their defaults.
            PriroraAssert.Assert(!parameterId.IsDereferencedByOwnershipDomain());
            this.ParameterId = parameterId;
        }

        public ComponentId(ParameterId parameterId, uint channel)
        {
            PriroraAssert.Assert(parameterId.IsDereferencedByChannel(), "IsDereferencedByChannel");
            PriroraAssert.Assert(!parameterId.IsDereferencedByOwnershipDomain(), "!IsDereferencedByOwnershipDomain");
            this.ParameterId = parameterId;
            Channel = channel;
        }

        public ComponentId(ParameterId parameterId, DomainId ownershipDomainId, uint index)
        {
            PriroraAssert.Assert(parameterId.IsDereferencedByOwnershipDomain());
            this.ParameterId = parameterId;
            OwnershipDomainId = ownershipDomainId;
            Channel = index;
        }

        /// <summary>
        /// Returns null if any required parameter is missing.
        /// </summary>
        public static ComponentId Build(ParameterId parameterId, uint channelOrIndex = 0, DomainId? ownershipDomainId = null)
        {
            // Channel dereferencing is tested first; for a per-channel p, Build(p, 3) gives
            // Channel 3 and ignores any ownershipDomainId passed in.
            if(parameterId.IsDereferencedByChannel())
            {
                return new ComponentId(parameterId, channelOrIndex);
            }
            else if(parameterId.IsDereferencedByOwnershipDomain())
            {
                // A domain-dereferenced id with no domain yields null instead of tripping the
                // constructor's assert.
                if(!ownershipDomainId.HasValue)
                    return null;
                return new ComponentId(parameterId, ownershipDomainId.Value, channelOrIndex);
            }
            else
            {
                // channelOrIndex is dropped here, so Channel stays 0.
                return new ComponentId(parameterId);
            }
        }

        public bool OwnershipDomainIdApplies
        {
            get
            {
                return ParameterId.IsDereferencedByOwnershipDomain();
            }
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ComponentId);
        }

        public override int GetHashCode()
        {
            // Combines the same three fields that Equals compares, so equal ids always hash alike.
            return (((int)ParameterId * 397) ^ (int)OwnershipDomainId) * 397 ^ (int)Channel;
        }

        public bool Equals(ComponentId other)
        {
            if (other == null) { return false; }
            // ComponentId does not overload ==, so this is a reference check that shortcuts
            // comparing an instance with itself.
            if (this == other) { return true; }
            return this.ParameterId == other.ParameterId
                && this.Channel == other.Channel
                && this.OwnershipDomainId == other.OwnershipDomainId;
        }

        public override string ToString()
        {
            // Per-channel ids print as "id [channel]", domain ids as "id [domain][index]", and
            // others as the bare id.
            return  ParameterId.IsDereferencedByChannel()
                        ? string.Format("{0} [{1}]", ParameterId, Channel)
                        : OwnershipDomainIdApplies
                            ? string.Format("{0} [{1}][{2}]", ParameterId, OwnershipDomainId, Channel)
                            : ParameterId.ToString();
        }
    }
}
