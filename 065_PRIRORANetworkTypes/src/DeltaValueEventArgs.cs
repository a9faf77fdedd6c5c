namespace PRIRORA.NetworkTypes
{
    using System;
    using System.Runtime.Serialization;
    using ProtoBuf;
    using UtilsLib;

    /// <summary>
    /// A relative step tagged with its source scale: the nominal full-scale delta and the smallest
    /// step the source sends.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class DeltaValueEventArgs : ValueEventArgs
    {
        #region Fields

        [ProtoMember(1)]
        [DataMember]
        private readonly int m_deltaValue;

        [DataMember]
        [ProtoMember(2)]
        private readonly int m_nominalFullScaleDeltaValue;

        [ProtoMember(3)]
        [DataMember]
        private readonly int m_minDeltaValue;

        #endregion Fields

        #region Constructors and Destructor

        /// <summary>
        /// Used by serialisation. The constructor assertions do not run and all fields stay 0 until
        /// deserialised.
        /// </summary>
        public DeltaValueEventArgs()
        {
        }

        public DeltaValueEventArgs(int deltaValue, int nominalFullScaleDelta, int minDeltaValue)
        {
            PriroraAssert.Assert(nominalFullScaleDelta > 0, "DeltaAssignerArgs: nominalFullScaleDelta <= 0");
            PriroraAssert.Assert(minDeltaValue > 0, "DeltaAssignerArgs: minDeltaValue <= 0");
            // The delta must be 0 or at least one minimum step in magnitude. With min 5, the
            // values 0, 5 and -7 pass and 3 fails.
            PriroraAssert.Assert(deltaValue == 0 || Math.Abs(deltaValue) >= minDeltaValue, "DeltaAssignerArgs: invalid deltaValue");

            m_deltaValue = deltaValue;
            m_nominalFullScaleDeltaValue = nominalFullScaleDelta;
            m_minDeltaValue = minDeltaValue;
        }

        public DeltaValueEventArgs(int deltaValue, int nominalFullScaleDelta, int minDeltaValue, short surfaceId) : this(deltaValue, nominalFullScaleDelta, minDeltaValue)
        {
            SurfaceId = surfaceId;
        }

        #endregion Constructors and Destructor

        #region Access functions

        public int DeltaValue => m_deltaValue;

        public int NominalFullScaleDeltaValue => m_nominalFullScaleDeltaValue;

        public int MinDeltaValue => m_minDeltaValue;

        #endregion Access functions

        #region Calculate the delta to send

        public double GetDeltaFraction()
        {
            // Fraction of full scale, e.g. a delta of 5 with a full scale of 100 gives 0.05.
            return ((double)DeltaValue) / NominalFullScaleDeltaValue;
        }

        /// <summary>
        /// Calculates a real-value delta for a given target scale, attempting to do anti-aliasing of steps
        /// if the target scale is far coarser than the source scale.
        /// </summary>
        public double GetAntiAliasedScaledDelta(int targetNominalFullScaleDelta, int targetMinDelta)
        {
            PriroraAssert.Assert(targetNominalFullScaleDelta > 0);
            PriroraAssert.Assert(targetMinDelta > 0);

            // The delta is counted in source minimum steps. The ratio is target steps per full
            // scale divided by source steps per full scale.
            double normalisedDelta = DeltaValue / ((double)MinDeltaValue);
            double sourceRatio = NominalFullScaleDeltaValue / ((double)MinDeltaValue);
            double ratio = (targetNominalFullScaleDelta / ((double)targetMinDelta)) / sourceRatio;

            PriroraAssert.Assert(ratio > 0);

            double finalRatio;
            // Example with ratio > 1: source 100/1 and target 1000/1 give a ratio of 10, so each
            // source step yields 10 target steps. Ratios from 1 to just under 1.5 round to 1.
            if (ratio > 1)
            {
                // For now, extremely simplistically handle the case where we are coarsening; we add up all
                // steps between us and the next step.
                finalRatio = Math.Round(ratio);
            }
            else
            {
                // Also, for now, extremely simplistically handle the case where we are outputting
                // a coarser delta than the smallest amount we've been called with.
                // Here we round off the number of times we call back with that amount.
                finalRatio = 1 / Math.Round(1 / ratio);
            }

            // The result is in target units and may be fractional. Source 1000/1 and target 300/1
            // with a delta of 2 give 0.667.
            return normalisedDelta * finalRatio * targetMinDelta;
        }

        /// <summary>
        ///   Same as GetAntiAliasedScaledDelta, but returns the proportion of the value that would have been
        ///   truncated away, and does so as an out parameter.
        /// </summary>
        public int GetAntiAliasedScaledDelta(int targetNominalFullScaleDelta, int targetMinDelta, out double deltaRemainder)
        {
            double scaledDeltaFraction = GetAntiAliasedScaledDelta(targetNominalFullScaleDelta, targetMinDelta);

            try
            {
                // The tiny scale factor lifts values such as 2.9999999999 to 3 before truncation,
                // so float error does not drop a whole step. Truncation goes toward zero, so 2.5
                // gives 2 with remainder 0.5, and -2.5 gives -2 with remainder -0.5.
                double roundedDelta = Math.Truncate(scaledDeltaFraction / targetMinDelta * 1.0000000001) * targetMinDelta;
                deltaRemainder = scaledDeltaFraction - roundedDelta;

                // Convert.ToInt32 throws OverflowException outside the int range. That case
                // asserts and reports 0 with no remainder.
                return Convert.ToInt32(roundedDelta);
            }
            catch (OverflowException)
            {
                PriroraAssert.Assert(false, "GetAntiAliasedScaledDelta: OverflowException converting delta " + scaledDeltaFraction);
                deltaRemainder = 0;

                return 0;
            }
        }

        /// <summary>
        ///   Same as GetAntiAliasedScaledDelta, but returns the proportion of the value that would have been
        ///   truncated away, and does so as an "in, out" reference parameter.
        /// </summary>
        public int GetAntiAliasedScaledDeltaAndAccumulate(int targetNominalFullScaleDelta, int targetMinDelta, ref double pendingScaledDeltaFraction)
        {
            // Despite its name, this holds the whole-step integer result. The remainder holds the
            // truncated fraction.
            double scaledDeltaFraction = GetAntiAliasedScaledDelta(targetNominalFullScaleDelta, targetMinDelta, out var remainder);

            pendingScaledDeltaFraction += remainder;

            // When the accumulated remainder reaches a full target step, that step is released
            // now. With a remainder of 1/3 per call, the third call adds one extra step.
            double roundedDelta = Math.Truncate(pendingScaledDeltaFraction / targetMinDelta * 1.0000000001) * targetMinDelta;
            int adjustedDelta = Convert.ToInt32(scaledDeltaFraction) + Convert.ToInt32(roundedDelta);

            // Only the released whole steps are removed. This leaves the pending value below one
            // target step in magnitude, with its sign kept.
            pendingScaledDeltaFraction -= Convert.ToInt32(roundedDelta);

            return adjustedDelta;
        }

        #endregion Calculate the delta to send

        public override string ToString()
        {
            return base.ToString() + $"{DeltaValue} (full {NominalFullScaleDeltaValue}, min {MinDeltaValue})";
        }

        public bool Equals(DeltaValueEventArgs other)
        {
            if (other == null)
                return false;
            // Exact type match, so a derived type with equal fields is not equal.
            if (other.GetType() != GetType())
                return false;

            return m_deltaValue.Equals(other.DeltaValue) && m_nominalFullScaleDeltaValue.Equals(other.NominalFullScaleDeltaValue)
                   && m_minDeltaValue.Equals(other.MinDeltaValue);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, this))
                return true;

            return Equals(obj as DeltaValueEventArgs);
        }

        public override int GetHashCode()
        {
            // XOR of the three fields. Equal objects always hash equal, but swapped field values
            // collide.
            return m_deltaValue ^ m_nominalFullScaleDeltaValue ^ m_minDeltaValue;
        }
    }
}
