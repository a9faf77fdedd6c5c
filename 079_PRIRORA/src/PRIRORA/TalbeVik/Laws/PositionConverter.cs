namespace PRIRORA.TalbeVik.Laws {
    using System;
    using System.Diagnostics;

    using Severity;

    using UtilsLib;

    /// <summary> .
    /// Class to convert between the index of a fader, switch or other
    /// ScaleRange controller and the underlying value that it represents.
    /// </summary>
    public class PositionConverter : ILaw {

        /// <summary>
        /// Trace source for logging errors/information 
        /// </summary>
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("PositionConverter");

        /// <summary>
        /// Set only when acceleration values are given and the scale is linear; otherwise null, and
        /// both directions fall back to the plain linear or log maps.
        /// </summary>
        private readonly global::TalbeVik.LinearAccelerator accelerationLaw;

        private readonly double travelMin;

        private readonly double travelMax;

        private readonly double scaledMin;

        private readonly double scaledMax;

        private readonly NetworkTypes.ScaleType mappingScale;

        private readonly bool travelInverted;

        private readonly double minControlPosition;

        private readonly double maxControlPosition;

        private readonly double minActivePosition;

        private readonly double maxActivePosition;

        /// <summary> 
        /// Constructor for a linear or log scaling law with optional acceleration.
        /// <para>
        /// The control range can be between physical limits, or
        /// inset from the physical range - <example>_|-----|_ </example>
        /// </para><para> 
        /// The target range can be between limits or inset
        /// from the limits - e.g. <example> -inf ... min ... zero ... max ... inf </example>
        /// </para>
        /// </summary>
        /// <param name="prepareEventArgs">Parameters defining the travel properties</param>
        /// <param name="maxControlPosition">The max position of the control track (in pixels etc.)</param>
        /// <param name="minControlPosition">The min position of the control track (in pixels etc.)</param>
        /// <param name="controlEndZonePercentage">The size of the controls end zone as a percentage of the range</param>
        public PositionConverter(
            NetworkTypes.RealPrepareEventArgs prepareEventArgs,
            double maxControlPosition,
            double minControlPosition = 0,
            double controlEndZonePercentage = 0.25) {
            this.travelMin = prepareEventArgs.TravelMin;
            this.travelMax = prepareEventArgs.TravelMax;
            this.scaledMin = prepareEventArgs.ScaledMin;
            this.scaledMax = prepareEventArgs.ScaledMax;
            this.mappingScale = prepareEventArgs.MappingScale;
            this.travelInverted = prepareEventArgs.TravelInverted;
            this.minControlPosition = minControlPosition;
            this.maxControlPosition = maxControlPosition;

            // The end zone is a percentage of the control track, e.g. 0.25 of a 0..400 track gives
            // a 1 pixel dead zone at each inset end.
            var endOffsetFromZero = controlEndZonePercentage * (maxControlPosition - minControlPosition) / 100;
            // The bottom of the track is inset only when the scaled range starts above the travel
            // minimum, so the dead zone reads as the travel limit (e.g. -inf) rather than the
            // scaled minimum.
            this.minActivePosition = this.scaledMin > this.travelMin ? this.minControlPosition + endOffsetFromZero : this.minControlPosition;
            this.maxActivePosition = this.scaledMax < this.travelMax ? this.maxControlPosition - endOffsetFromZero : this.maxControlPosition;

            // Acceleration is built only for linear scales; a log scale that asks for it is logged
            // and mapped without it.
            if (!double.IsNaN(prepareEventArgs.AccelerateBelow) || !double.IsNaN(prepareEventArgs.AccelerateAbove))
                if (this.mappingScale == NetworkTypes.ScaleType.Linear) {
                    this.accelerationLaw = new global::TalbeVik.LinearAccelerator(
                        this.minControlPosition,
                        this.maxControlPosition,
                        this.scaledMin,
                        this.scaledMax,
                        prepareEventArgs.AccelerateBelow,
                        prepareEventArgs.AccelerateAbove);
                }
                else {
                    TraceSource.TraceEvent(TraceEventType.Error, 0, 
                        "Scale type {0} does not currently support acceleration", this.mappingScale);
                }

            // A log range must not contain zero, because the log and power maps divide by the
            // range ends and take their ratio. Note this check runs after the acceleration setup,
            // so the error trace there can come before this throw.
            if (this.mappingScale == NetworkTypes.ScaleType.Logarithmic && this.scaledMin <= 0 && this.scaledMax >= 0) {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "Logarithmic scaling cannot be used with value range which includes 0.0");
                TraceSource.TraceEvent(TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);
                throw new ArgumentOutOfRangeException("prepareEventArgs", prepareEventArgs, "Scaled Range for logarithmic function mustn't include 0.0");
            }
        }

        /// <summary> Utility method to calculate linear mapping for a range to a range </summary>
        /// <param name="x">value to be mapped</param>
        /// <param name="a">In-Range minimum</param>
        /// <param name="b">In-Range maximum</param>
        /// <param name="p">Out-Range minimum</param>
        /// <param name="q">Out-Range maximum</param>
        /// <returns>Mapped value</returns>
        private static double LinearMap(double x, double a, double b, double p, double q) {
            // When a equals b this divides by zero and gives NaN or infinity; FunctionToControl
            // guards its own call for an equal scaled range.
            var innerRange = (x - a) / (b - a);

            return p + innerRange * (q - p);
        }

        /// <summary> Utility method to calculate log mapping for a range to a range </summary>
        /// <param name="x">value to be mapped</param>
        /// <param name="a">In-Range minimum</param>
        /// <param name="b">In-Range maximum</param>
        /// <param name="p">Out-Range minimum</param>
        /// <param name="q">Out-Range maximum</param>
        /// <returns>Mapped value</returns>
        private static double ExponentialMap(double x, double a, double b, double p, double q) {
            // Geometric interpolation, e.g. x halfway between a and b with p=1 and q=100 gives
            // 1*100^0.5 = 10. p and q must share a sign and be non-zero for a real result.
            var innerRatio = (x - a) / (b - a);

            return p * Math.Pow(q / p, innerRatio);
        }

        /// <summary> Utility method to calculate log mapping for a range to a range </summary>
        /// <param name="x">value to be mapped</param>
        /// <param name="a">In-Range minimum</param>
        /// <param name="b">In-Range maximum</param>
        /// <param name="p">Out-Range minimum</param>
        /// <param name="q">Out-Range maximum</param>
        /// <returns>Mapped value</returns>
        private static double LogarithmicMap(double x, double a, double b, double p, double q) {
            // Inverse of ExponentialMap: the log of x/a in base b/a, e.g. x=10, a=1, b=100 gives
            // 0.5, then scaled onto p..q.
            var innerRatio = Math.Log(x / a, b / a);

            return p + innerRatio * (q - p);
        }

        /// <summary>
        /// Mirrors a position within the control track, e.g. 10 on a 0..400 track becomes 390;
        /// applying it twice returns the original value.
        /// </summary>
        private double ApplyInversion(double x) {
            return this.travelInverted ? this.minControlPosition + (this.maxControlPosition - x) : x;
        }

        /// <summary>
        /// Maps a control position to a value. Positions in an end zone, or exactly at either
        /// physical end, give the travel limits rather than the scaled limits.
        /// </summary>
        public double ControlToFunction(double controlPosition) {
            var screenPosition = this.ApplyInversion(controlPosition);

            var result =
                screenPosition < this.minActivePosition || screenPosition == this.minControlPosition
                    ? this.travelMin
                    : screenPosition > this.maxActivePosition || screenPosition == this.maxControlPosition
                        ? this.travelMax
                        : this.mappingScale == NetworkTypes.ScaleType.Logarithmic
                            ? ExponentialMap(
                                screenPosition,
                                this.minActivePosition,
                                this.maxActivePosition,
                                this.scaledMin,
                                this.scaledMax)
                            : this.accelerationLaw != null
                                ? this.accelerationLaw.GetOutputValue(screenPosition)
                                : LinearMap(
                                    screenPosition,
                                    this.minActivePosition,
                                    this.maxActivePosition,
                                    this.scaledMin,
                                    this.scaledMax);

            return result;
        }

        /// <summary>
        /// Maps a value to a control position, clamping values outside the scaled range to the
        /// physical track ends. Inversion is applied last so the maps always work in uninverted
        /// coordinates.
        /// </summary>
        public double FunctionToControl(double functionValue) {
            double result;

            if (functionValue < this.scaledMin)
                result = this.minControlPosition;
            else if (functionValue > this.scaledMax)
                result = this.maxControlPosition;
            else if (this.scaledMin == this.scaledMax)
                result = this.minControlPosition;
            else if (this.mappingScale == NetworkTypes.ScaleType.Logarithmic) {
                result = LogarithmicMap(functionValue, this.scaledMin, this.scaledMax, this.minActivePosition, this.maxActivePosition);
            }
            else if (this.accelerationLaw != null) {
                result = this.accelerationLaw.GetInputValue(functionValue);
            }
            else {
                result = LinearMap(functionValue, this.scaledMin, this.scaledMax, this.minActivePosition, this.maxActivePosition);
            }

            result = this.ApplyInversion(result);
            return result;
        }

        /// <summary>
        /// This law accepts every set of prepare arguments.
        /// </summary>
        public bool UseMe(NetworkTypes.PrepareEventArgs prepareEventArgs) {
            return true;
        }
    }
}
