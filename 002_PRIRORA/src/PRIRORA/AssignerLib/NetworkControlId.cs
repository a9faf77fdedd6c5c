/*
 * Adds the control's location, which defaults to Here, to a ControlId and includes that location
 * in its text, equality and hashing.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public class NetworkControlId : ControlId
    {
        private readonly AssignerControlLocation location;
        public NetworkControlId(string name, AssignerRegularity regularity, int regular, int index, AssignerControlLocation location = AssignerControlLocation.Here) :
            base(name, regularity, regular, index) { this.location = location; }

        public NetworkControlId(ControlId controlId, AssignerControlLocation location = AssignerControlLocation.Here) : base(controlId) { this.location = location; }
        public AssignerControlLocation Location { get { return location; } }

        public override string ToString() { return base.ToString() + " " + Location; }
        public bool Equals(NetworkControlId other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // An exact type match is required, so this never equals an instance of a subclass.
            if (other.GetType() != GetType()) return false;
            return base.Equals(other) && location == other.Location;
        }
        /// <summary>
        /// A plain ControlId turns into null through the as cast, so the comparison returns false.
        /// </summary>
        public override bool Equals(object obj) { return Equals(obj as NetworkControlId); }
        /// <summary>
        /// The hash combines the base hash with the location using XOR.
        /// </summary>
        public override int GetHashCode() { return base.GetHashCode() ^ Location.GetHashCode(); }
    }
}
