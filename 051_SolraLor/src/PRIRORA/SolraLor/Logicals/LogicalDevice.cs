/*
 * Describes a named logical device as an array of ordered address sets plus the host that owns it,
 * and can be serialized as a data contract. The constructor asserts its inputs. The rule that
 * every set shares one IO style is checked again each time the sets are read.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using JetBrains.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Logicals
{
    [DataContract, KnownType(typeof(OrderedAddressSet)), KnownType(typeof(HostID))]
    public sealed class LogicalDevice
    {
        #region Properties

        [PublicAPI, DataMember]
        private HostID m_owningHostId;

        [PublicAPI, DataMember, NotNull]
        private readonly string m_name;

        [PublicAPI, DataMember, NotNull]
        private readonly OrderedAddressSet[] m_orderedAddressSets;

        #endregion

        /// <summary>
        /// The owning host defaults to a default-valued HostID when none is passed, and only code
        /// in this assembly can reassign it later.
        /// </summary>
        public LogicalDevice([NotNull] string name, [NotNull] OrderedAddressSet[] orderedAddressSets,
            HostID owningHostId = new HostID())
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(name));
            PriroraAssert.Assert(orderedAddressSets != null &&
                             PriroraAssert.ForAll(orderedAddressSets, x => x != null) &&
                             SetsFormValidLogicalDevice(orderedAddressSets));

            m_name = name;
            m_orderedAddressSets = orderedAddressSets;
            m_owningHostId = owningHostId;
        }

        public static bool SetsFormValidLogicalDevice(
            [NotNull] [ItemNotNull] System.Collections.Generic.IEnumerable<OrderedAddressSet> orderedAddressSets)
        {
            PriroraAssert.Assert(orderedAddressSets != null);
            PriroraAssert.Assert(PriroraAssert.ForAll(orderedAddressSets, x => x != null));
            // Takes each set's IoStyle and requires exactly one distinct value: two sets with the
            // same style give 1 and pass, while an empty sequence gives 0 and fails.
            return orderedAddressSets.Select(x => x.IoStyle).Distinct().Count() == 1;
        }

        public HostID OwningHostId
        {
            get => m_owningHostId;
            internal set => m_owningHostId = value;
        }

        public string Name
        {
            get
            {
                PriroraAssert.Assert(!string.IsNullOrEmpty(m_name));
                return m_name;
            }
        }

        public OrderedAddressSet[] OrderedAddressSets
        {
            get
            {
                // The constructor's rule is asserted again on every read, so state restored by
                // data-contract deserialization, which skips the constructor, is also checked.
                PriroraAssert.Assert(m_orderedAddressSets != null &&
                                 PriroraAssert.ForAll(m_orderedAddressSets, x => x != null) &&
                                 SetsFormValidLogicalDevice(m_orderedAddressSets));
                return m_orderedAddressSets;
            }
        }

        public override string ToString() => $"Logical device [{Name}]";
    }
}
