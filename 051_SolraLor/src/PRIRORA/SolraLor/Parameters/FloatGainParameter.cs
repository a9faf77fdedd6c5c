/*
 * Two parameter types, one holding a float and one holding a double, that carry an IDecibelRange
 * and are shown as gain. The range is assigned only in the constructors. A DeepClone copy refers
 * to the same range object as its source, so a range change is seen by both. Only the float
 * variant exposes an event for reporting whether a controller is applying the gain range.
 */
using System;
using System.Runtime.Serialization;
using System.Linq;

namespace PRIRORA.SolraLor.Parameters
{
    /// <summary>
    /// Used as a base class for all gain-type Parameters.
    /// </summary>
    [DataContract]
    public class FloatGainParameter : Parameter<float>
    {
        /// <summary>
        /// The display mode is set here, after the base constructor has stored the name and setter.
        /// </summary>
        public FloatGainParameter( string name, ISetsValue valueSetter, IDecibelRange gainRange )
            : base( name, valueSetter )
        {
            Range = gainRange;
            DisplayAs = NetworkTypes.DisplayAs.DisplayAsGain;
        }

        // Used by DeepClone:
        protected FloatGainParameter( FloatGainParameter other ) : base( other )
        {
            // Copies the reference, so the clone and its source share one range instance.
            Range = other.Range;
        }

        public event EventHandler<IsApplyingGainRangeEventArgs> ControllerIsApplyingGainRange;

        public void ReportControllerIsApplyingGainRange(bool isApplyingGainRange)
        {
            // Reads the delegate into a local first, so an unsubscribe between the null check and
            // the call cannot leave a null to invoke.
            EventHandler<IsApplyingGainRangeEventArgs> eventHandler = ControllerIsApplyingGainRange;
            if (eventHandler != null)
            {
                eventHandler(this, new IsApplyingGainRangeEventArgs { IsApplyingGainRange = isApplyingGainRange });
            }
        }

        /// <summary>
        /// The setter is private, so the range stays fixed once the constructor has set it.
        /// </summary>
        public IDecibelRange Range
        {
            get { return m_range; }
            private set { m_range = value; }
        }

        public override object DeepClone()
        {
            return new FloatGainParameter(this);
        }

        private IDecibelRange m_range;
    }

    /// <summary>
    /// A parameter that represents an amount of gain from a gain structure.
    /// </summary>
    [DataContract]
    public sealed class GainParameter : Parameter<double>
    {
        public GainParameter(string name, ISetsValue valueSetter, IDecibelRange gainRange )
            : base( name, valueSetter )
        {
            Range = gainRange;
            DisplayAs = NetworkTypes.DisplayAs.DisplayAsGain;
        }

        // Used by DeepClone
        private GainParameter(GainParameter other) : base(other)
        {
            // The range reference is shared here in the same way as in FloatGainParameter.
            Range = other.Range;
        }

        public IDecibelRange Range
        {
            get { return m_range; }
            private set { m_range = value; }
        }

        public override object DeepClone()
        {
            return new GainParameter(this);
        }

        #region Fields

        private IDecibelRange m_range;

        #endregion
    }
}
