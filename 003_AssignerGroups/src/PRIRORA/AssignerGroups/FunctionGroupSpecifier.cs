/*
 * Holds a regularity, regular and index triple and turns it into FunctionGroupId values for any
 * group name, optionally swapping in a different index. Equality and hashing use only these three
 * values plus the exact runtime type.
 */
using System;
using System.Globalization;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    public class FunctionGroupSpecifier : IConvertsToFunctionGroupId
    {
        private readonly AssignerRegularity regularityValue;
        private readonly int regularValue;
        private readonly int indexValue;

        public FunctionGroupSpecifier(AssignerRegularity regularity, int regular, int index)
        {
            regularityValue = regularity;
            regularValue = regular;
            indexValue = index;
        }

        public AssignerRegularity Regularity => regularityValue;

        public int Regular => regularValue;

        public int Index => indexValue;

        public FunctionGroupId ToFunctionGroupId(string functionGroupName)
        {
            return new FunctionGroupId(functionGroupName, Regularity, Regular, Index);
        }

        /// <summary>
        /// Keeps the stored regularity and regular but uses groupIndex in place of the stored
        /// Index.
        /// </summary>
        public FunctionGroupId ToFunctionGroupId(string functionGroupName, int groupIndex)
        {
            return new FunctionGroupId(functionGroupName, Regularity, Regular, groupIndex);
        }


        public bool Equals(FunctionGroupSpecifier other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Exact runtime types must match, so a subclass instance never equals a base instance
            // holding the same values.
            if (other.GetType() != GetType()) return false;
            return Regularity == other.Regularity && Regular == other.Regular && Index == other.Index;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FunctionGroupSpecifier);
        }

        public override int GetHashCode()
        {
            // XOR of the enum's integer value, Regular and Index. For example, Regular 2 and Index
            // 3 contribute 2^3 = 1, so swapping the two values gives the same hash, though Equals
            // still tells them apart.
            return unchecked(Convert.ToInt32(Regularity, CultureInfo.InvariantCulture) ^ Regular ^ Index);
        }
    }
}
