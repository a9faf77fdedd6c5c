/*
 * Holds a decibel range as nominal upper and lower bounds plus a shared shift, and reports each
 * change through RangeChanged. The readable limits are always the nominal bound plus the shift, so
 * moving the shift moves both limits together. The single-value setters raise the event on every
 * assignment, while SetUpperAndLower and Configure stay silent when nothing differs.
 */
using System;

namespace PRIRORA.SolraLor.Parameters {
    public class DecibelRange : IDecibelRange {
        #region Attributes

        private double m_nominalUpperBound;
        private double m_nominalLowerBound;

        /// <summary>
        /// Added to both nominal bounds by the getters and stored apart from them, so changing it
        /// leaves the nominal bounds as they were.
        /// </summary>
        private double m_cumulativeShift;

        #endregion

        #region Constructors

        public DecibelRange() {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Double.Epsilon is the smallest positive double, so in practice this is an exact-equality
        /// test.
        /// </summary>
        private static bool doubleEquals(double a, double b) {
            return Math.Abs(a - b) <= Double.Epsilon;
        }

        #endregion

        private void onChanged() {
            if (RangeChanged != null) {
                RangeChanged(this, EventArgs.Empty);
            }
        }

        #region Events

        public event EventHandler RangeChanged;

        #endregion

        #region Properties
        public double LowerLimitDecibels {
            get { return m_nominalLowerBound + m_cumulativeShift; }
            // Stores the nominal bound, not the shifted limit: with a shift of 6, assigning -54
            // reads back as -48. The event fires even when the value is unchanged.
            set {
                m_nominalLowerBound = value;
                onChanged();
            }
        }

        public double UpperLimitDecibels {
            get { return m_nominalUpperBound + m_cumulativeShift; }
            set {
                m_nominalUpperBound = value;
                onChanged();
            }
        }

        public double CumulativeShift {
            get { return m_cumulativeShift; }
            set {
                m_cumulativeShift = value;
                onChanged();
            }
        }

        public void SetUpperAndLower(double upper, double lower) {
            // Returns early so that writing back the same bounds raises no RangeChanged event.
            if (doubleEquals(m_nominalUpperBound, upper) && doubleEquals(m_nominalLowerBound, lower)) {
                return;
            }
            m_nominalUpperBound = upper;
            m_nominalLowerBound = lower;
            onChanged();
        }

        public void Configure(double upper, double lower, double shift) {
            // The event fires once for the whole update, not once per field.
            if (doubleEquals(m_nominalUpperBound, upper) && doubleEquals(m_nominalLowerBound, lower) && doubleEquals(m_cumulativeShift, shift)) {
                return;
            }
            m_nominalUpperBound = upper;
            m_nominalLowerBound = lower;
            m_cumulativeShift = shift;
            onChanged();
        }

        #endregion
    }
}
