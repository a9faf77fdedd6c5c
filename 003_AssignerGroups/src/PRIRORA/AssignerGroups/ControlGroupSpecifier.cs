/*
 * Holds a regularity, regular and index triple, builds ControlGroupIds from it by adding a name,
 * and compares instances by value. Equals and GetHashCode use the same three fields, so equal
 * specifiers hash the same and can serve as dictionary keys.
 */
using System;
using System.Globalization;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    public class ControlGroupSpecifier
    {
        public ControlGroupSpecifier(AssignerRegularity regularity, Int32 regular, Int32 index)
        {
            regularity_ = regularity;
            regular_ = regular;
            index_ = index;
        }

        public AssignerRegularity Regularity => regularity_;

        public Int32 Regular => regular_;

        public Int32 Index => index_;

        public ControlGroupId ToControlGroupId(String controlGroupName) =>
            new ControlGroupId(controlGroupName, Regularity, Regular, Index);

        /// <summary>
        /// The specifier's own index is replaced by groupIndex, while regularity and regular are
        /// kept.
        /// </summary>
        public ControlGroupId ToControlGroupId(String controlGroupName, Int32 groupIndex) =>
            new ControlGroupId(controlGroupName, Regularity, Regular, groupIndex);

        public bool Equals(ControlGroupSpecifier other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            // An exact type match is required, so an instance of a derived type never equals a
            // base instance.
            if (other.GetType() != GetType()) return false;
            return Regularity == other.Regularity &&
                   Regular == other.Regular &&
                   Index == other.Index;
        }

        public override bool Equals(Object obj) => Equals(obj as ControlGroupSpecifier);

        /// <summary>
        /// The enum is converted to its numeric value and combined with XOR. For example, values 1,
        /// 2 and 3 give 1^2^3 = 0. Swapping regular and index gives the same hash.
        /// </summary>
        public override Int32 GetHashCode() =>
            Convert.ToInt32(Regularity, CultureInfo.InvariantCulture) ^ Regular ^ Index;

        private readonly AssignerRegularity regularity_;
        private readonly Int32 regular_;
        private readonly Int32 index_;
    }
}
