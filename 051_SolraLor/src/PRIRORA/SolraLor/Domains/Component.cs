using System.Collections.Generic;
using System.Runtime.Serialization;

using PRIRORA.NetworkTypes;

namespace PRIRORA.SolraLor.Domains
{
    /// <summary>
    /// Defines an <see cref="IDomain"/> subordinate to an <see cref="Io"/>.
    /// </summary>
    [DataContract(Name = "Component")]
    public sealed class Component : Domain, ISumsSignals, ICarriesSignals
    {
        #region Fields
        private Signals m_carriedSignals;
        private uint m_summingCount;
        #endregion

        #region Constructors
        /// <summary>
        /// Initialises a new instance of <see cref="Component"/>.
        /// </summary>
        /// <param name="io">The parent <see cref="Io"/> of this Component.</param>
        /// <param name="index">The Zero-based index of this Component within the parent.</param>
        /// <param name="name">A friendly name for this Component.</param>
        /// <param name="carriedSignals">
        /// Optional <see cref="Signals"/> this Component stores.
        /// </param>
        /// <param name="summingCount">
        /// Optional <see cref="Domains.SummingCount"/> for this Component.
        /// </param>
        public Component(
            Io io,
            ushort index,
            string name,
            Signals carriedSignals,
            uint summingCount)
            : base(
                index,
                io.Address.CreateNested(index, NetworkTypes.RoutingAssignerArgs.IoStyle.None),
                name)
        {
            // Signals are stored by reference, and the copy constructor shares them in the same
            // way.
            CarriedSignals = carriedSignals;
            // Zero is accepted.
            SummingCount = summingCount;
        }
        #endregion

        #region ICarriesSignals
        /// <summary>
        /// Gets the <see cref="Signals"/> associated with this instance.
        /// </summary>
        [DataMember(Order = 1)]
        public Signals CarriedSignals
        {
             get => m_carriedSignals;

            private set => m_carriedSignals = value;
        }
        #endregion

        #region ISumsSignals
        /// <summary>
        /// Gets the summing count of this <see cref="Component"/>.
        /// </summary>
        [DataMember(Order = 2)]
        public uint SummingCount
        {
            get => m_summingCount;

            private set => m_summingCount = value;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Changes the <see cref="Host"/> part on the base <see cref="Domain"/>'s <see cref="Domain.Address"/> to
        /// have the identity of the given addressed object.
        /// </summary>
        /// <param name="addressed">The IAddressed object to change the host's identity to.</param>
        internal override void AdjustParentAddress(IAddressed addressed)
        {
            // The index is kept while the host part is replaced, so the component keeps its slot
            // under the new parent.
            Address = addressed.Address.CreateNested(Index, NetworkTypes.RoutingAssignerArgs.IoStyle.None);
        }
        /// <summary>
        /// Gets the parts to populate <see cref="Domain.VerboseString"/> with.
        /// </summary>
        /// <returns>An <see cref="IEnumerable{T}"/> representing the parts to be returned
        /// by <see cref="Domain.VerboseString"/>.</returns>
        protected override IEnumerable<string> GetVerboseStringParts()
        {
            yield return "Signals: " + CarriedSignals;
            yield return "Summing: " + SummingCount;
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return Name + " " + Address;
        }

        /// <summary>
        /// Returns a new instance of the same type as this object, with the
        /// same state.
        /// </summary>
        /// <returns>
        /// A unique <see cref=" Component"/>.
        /// </returns>
        public override object DeepClone()
        {
            // The result is as deep as Domain's copy constructor; the component's own fields are
            // copied by value or shared by reference.
            return new Component(this);
        }

        /// <summary>
        /// Initialises a new instance of <see cref="Component"/> as a deep
        /// copy of the given <see cref="Component"/>.
        /// </summary>
        /// <param name="other">The <see cref="Component"/> to copy.</param>
        private Component(Component other)
            : base(other)
        {
            CarriedSignals = other.CarriedSignals;
            SummingCount = other.SummingCount;
        }
        #endregion
    }
}
