/*
 * Describes real-valued controls. RealPrepareEventArgs carries the travel range, scaling,
 * acceleration thresholds and related flags; RestrictedRealPrepareEventArgs adds a set of
 * permitted values; RealValueEventArgs carries the current number. RealValueEventArgs refuses NaN
 * at construction and shows two decimals with its own infinity symbols. Its value equality needs
 * the exact runtime type.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Globalization;
using ProtoBuf;
using PRIRORA.UtilsLib;
// ReSharper disable CheckNamespace
namespace PRIRORA.NetworkTypes
// ReSharper restore CheckNamespace
{
    [ProtoContract, ProtoInclude(100, typeof(RestrictedRealPrepareEventArgs)), ProtoInclude(101, typeof(DelayedValueRealPrepareEventArgs)), DataContract]
    public class RealPrepareEventArgs : PrepareEventArgs
    {
        public RealPrepareEventArgs()
        {
            // The travel and scaled ranges start at zero, the multiplier at 1 and the acceleration
            // thresholds at NaN; TopDownVerticalTravel is not set here and stays false.
            TravelMin = 0.0;
            TravelMax = 0.0;
            TravelMultiplier = 1.0;
            MappingScale = ScaleType.Linear;
            AccelerateBelow = Double.NaN;
            AccelerateAbove = Double.NaN;
            TravelInverted = false;
            ScaledMin = 0.0;
            ScaledMax = 0.0;
            InfiniteRotation = false;
        }

        [ProtoMember(1), DataMember]
        public double TravelMin { get; set; }

        [ProtoMember(2), DataMember]
        public double TravelMax { get; set; }

        [ProtoMember(3), DataMember]
        public bool TravelInverted { get; set; }

        [ProtoMember(4), DataMember]
        public ScaleType MappingScale { get; set; }

        [ProtoMember(5), DataMember]
        public double AccelerateBelow { get; set; }

        [ProtoMember(6), DataMember]
        public double AccelerateAbove { get; set; }

        [ProtoMember(7), DataMember]
        public double TravelMultiplier { get; set; }

        [ProtoMember(8), DataMember]
        public double ScaledMin { get; set; }

        [ProtoMember(9), DataMember]
        public double ScaledMax { get; set; }

        [ProtoMember(10), DataMember]
        public bool InfiniteRotation { get; set; }

        [ProtoMember(11), DataMember]
        public bool TopDownVerticalTravel { get; set; }

        public override string ToString()
        {
            // Only the travel range goes into this text; the other settings are left out.
            return base.ToString() + " Min=" + TravelMin + " Max=" + TravelMax;
        }
    }

    [ProtoContract, DataContract]
    public class RestrictedRealPrepareEventArgs : RealPrepareEventArgs
    {

        public RestrictedRealPrepareEventArgs()
        {
            // Starts with an empty set; the public setter can still replace it with null.
            ValidValues = new HashSet<double>();
        }

        [ProtoMember(1), DataMember]
        public HashSet<double> ValidValues { get; set; }
    }

    /// <summary>
    /// Tags 100 and 101 let the display and input subclasses travel under this contract.
    /// </summary>
    [ProtoContract, ProtoInclude(100, typeof(DisplayRealValueEventArgs)), ProtoInclude(101, typeof(InputRealValueEventArgs)), DataContract]
    public class RealValueEventArgs : ValueEventArgs
    {
        [ProtoMember(1), DataMember]
        public readonly Double RealValue;

        /// <summary>
        /// Leaves RealValue at 0; serializers use this path, so the NaN check in the other
        /// constructor does not run for them.
        /// </summary>
        public RealValueEventArgs() { /* Required by ProtoBuf.Net */ }

        public RealValueEventArgs(Double realValue) // non symmetric nan doesn't work for protobuf
        {
            PriroraAssert.Assert(!Double.IsNaN(realValue), "realValue should always be a valid number (or infinity)");
            RealValue = realValue;
        }

        public RealValueEventArgs(Double realValue, short surfaceId)
            : this(realValue)
        {
            // SurfaceId is declared on the base class; this overload runs the NaN check first
            // through this(realValue).
            SurfaceId = surfaceId;
        }

        /// <summary>
        /// Convert.ToInt32 rounds to the nearest integer, with ties going to even, so 2.5 gives 2
        /// and 3.5 gives 4; infinities and values outside the int range throw OverflowException.
        /// </summary>
        public int RealValueAsInt { get { return Convert.ToInt32(RealValue); } }

        public override string ToString()
        {
            return base.ToString() + " " + RealValue;
        }

        public override string ToDisplayString()
        {
            // A fresh NumberFormatInfo has invariant settings, so 1234.567 shows as "1234.57" on
            // any machine; only the infinity symbols are replaced.
            var numFormat = new NumberFormatInfo { NegativeInfinitySymbol = "-\x221E", PositiveInfinitySymbol = "\x221E" };
            return RealValue.ToString("F2", numFormat);
        }

        public bool Equals(RealValueEventArgs other)
        {
            if (other == null)
                return false;
            if (other.GetType() != GetType())
                return false;
            // double.Equals is used rather than ==; the two differ only for NaN, which the
            // constructor keeps out.
            return RealValue.Equals(other.RealValue);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, this))
                return true;
            return Equals(obj as RealValueEventArgs);
        }

        public override int GetHashCode()
        {
            // Uses the double's own hash, which agrees with Equals for every value, infinity
            // included.
            return RealValue.GetHashCode();
        }
    }
}
