/*
 * Extends ControlId with a placement location that defaults to above the spreadsheet and takes
 * part in equality, hashing and the string form.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public class NetworkControlId : ControlId
    {
        private readonly AssignerControlLocation location;

        public NetworkControlId(string name, AssignerRegularity regularity, int regular, int index,
            AssignerControlLocation location = AssignerControlLocation.AboveSpreadsheet)
            : base(name, regularity, regular, index)
        {
            this.location = location;
        }

        public NetworkControlId(ControlId controlId, AssignerControlLocation location = AssignerControlLocation.AboveSpreadsheet)
            : base(controlId)
        {
            this.location = location;
        }

        public AssignerControlLocation Location
        {
            get { return location; }
        }

        public override string ToString()
        {
            return base.ToString() + " " + Location;
        }

        /// <summary>
        /// Equal only for the exact same runtime type, equal base ControlId parts and equal
        /// location, so this method never reports a plain ControlId as equal.
        /// </summary>
        public bool Equals(NetworkControlId other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            if (other.GetType() != GetType()) return false;
            return base.Equals(other) && location == other.Location;
        }

        public override bool Equals(object other)
        {
            return Equals(other as NetworkControlId);
        }

        public override int GetHashCode()
        {
            // XOR of the base hash and the location hash keeps objects that compare equal at the
            // same hash.
            return base.GetHashCode() ^ Location.GetHashCode();
        }
    }
}
