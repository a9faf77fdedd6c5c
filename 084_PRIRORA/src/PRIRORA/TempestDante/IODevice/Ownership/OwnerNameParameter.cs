using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;

namespace PRIRORA.TempestDante.IODevice.Ownership
{
    /// <summary>A parameter holding an owner name.</summary>
    public sealed class OwnerNameParameter : Parameter<string>
    {
        /// <summary>
        /// Runs once before first use, so the type is registered as known before any instance is
        /// created.
        /// </summary>
        static OwnerNameParameter()
        {
            AddKnownTypes(typeof(OwnerNameParameter));
        }

        /// <summary>
        ///     Constructs a new public IO device parameter with the specified name and value setter object.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="valueSetter">The value setter object.</param>
        public OwnerNameParameter(string name, ISetsValue valueSetter)
            : base(name, valueSetter)
        {
            // Owner names are shown as plain text.
            DisplayAs = DisplayAs.DisplayAsString;
        }

        /// <summary>Clones a parameter object.</summary>
        /// <param name="other">Another device parameter object.</param>
        public OwnerNameParameter(Parameter<string> other)
            : base(other)
        {
        }

        /// <summary>
        ///     Clones this object.
        /// </summary>
        /// <returns>The clone.</returns>
        public override object DeepClone()
        {
            // The clone goes through the copy constructor, so it keeps this subtype.
            return new OwnerNameParameter(this);
        }
    }
}
