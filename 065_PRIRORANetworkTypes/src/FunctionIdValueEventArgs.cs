/*
 * Wraps a FunctionId as a serialisable value. It defaults to a shared not-set id, formats a
 * display string, and delegates equality to FunctionId.
 */
namespace PRIRORA.NetworkTypes
{
    using System;
    using System.Runtime.Serialization;
    using ProtoBuf;

    [DataContract]
    [ProtoContract]
    public class FunctionIdValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// A single instance, with an empty name, NotSet regularity and zeros, is shared by every
        /// default-constructed object.
        /// </summary>
        private static readonly FunctionId s_notSetFunctionId = new FunctionId(string.Empty, AssignerRegularity.NotSet, 0, 0);

        public FunctionIdValueEventArgs()
        {
            FunctionId = s_notSetFunctionId;
        }

        public FunctionIdValueEventArgs(FunctionId functionId)
        {
            FunctionId = functionId;
        }

        /// <summary>
        /// Builds the FunctionId from its parts and reuses the single-argument constructor.
        /// </summary>
        public FunctionIdValueEventArgs(string functionName, AssignerRegularity regularity, int regular, int index)
            : this(new FunctionId(functionName, regularity, regular, index))
        {
        }

        [DataMember]
        [ProtoMember(1)]
        public FunctionId FunctionId { get; private set; }

        public override string ToString()
        {
            return base.ToString() + FunctionId;
        }

        public override string ToDisplayString()
        {
            var descr = FunctionId;
            // Regular and index are zero-padded to three digits. For example, name Gain, regular 5
            // and index 12 give 'Gain' followed by the regularity label, then 005 012.
            return string.Format("'{0}' {1} {2:000} {3:000}", descr.Name, AssignerRegularityHelper.Label(descr.Regularity), descr.Regular, descr.Index);
        }

        public bool Equals(FunctionIdValueEventArgs other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            if (other.GetType() != GetType())
                return false;

            // Both equality and the hash come from FunctionId itself.
            return FunctionId.Equals(other.FunctionId);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FunctionIdValueEventArgs);
        }

        public override int GetHashCode()
        {
            return FunctionId.GetHashCode();
        }
    }
}
