using System;
using System.Diagnostics;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.Severity;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.TempestDante.IODevice.Control
{
    /// <summary>
    ///     Performs a reset operation on a gain compensation parameter based on information from a sibling perk.
    /// </summary>
    /// <remarks>A generic type to help with type reconstruction during deserialization since gain compensation parameters are derived from generics too.</remarks>
    /// <typeparam name="TParameterId">The type of a compenstion control parameter id (e.g. PreampParamId, ChannelConfigParamId etc.).</typeparam>
    public sealed class ResetGainCompensationDeviceParameter<TParameterId> : ResetGainCompensationDeviceParameter where TParameterId : struct
    {
        //A sibling specification identifying the parameters involved in resetting the compensated gain parameter, and the default offset value.
        private readonly ISpecifiesGainCompensationConfiguration<TParameterId> _gainCompensationResetSpecification;
        
        /// <summary>
        /// The specification supplies both parameter ids and the default offset; it is not checked
        /// for null here, so a null one fails when the macro fires.
        /// </summary>
        public ResetGainCompensationDeviceParameter(ParameterContext context, ISpecifiesGainCompensationConfiguration<TParameterId> gainCompensationResetSpecification) : base(context)
        {
            _gainCompensationResetSpecification = gainCompensationResetSpecification;
            Name = context.Name;
        }

        /// <summary>
        /// Null when the host does not expose parameters keyed by this id type; both lookups below
        /// then yield null.
        /// </summary>
        private IHostsAccessibleDeviceParameters<TParameterId> AccessibleHost => Host as IHostsAccessibleDeviceParameters<TParameterId>;

        protected override DecibelValueDeviceParameter CompensatedGainParameter
        {
            get
            {
                var host = AccessibleHost;
                // Yields null if the parameter found is not a decibel parameter.
                return host?.ParametersById[_gainCompensationResetSpecification.CompensatedGainParameterId] as DecibelValueDeviceParameter;
            }
        }

        protected override DecibelValueDeviceParameter CompensationPointParameter
        {
            get
            {
                var host = AccessibleHost;
                return host?.ParametersById[_gainCompensationResetSpecification.CompensationPointParameterId] as DecibelValueDeviceParameter;
            }
        }

        /// <summary>
        /// Subtracted from the current compensated gain when the macro fires.
        /// </summary>
        protected override float DefaultOffset => _gainCompensationResetSpecification.DefaultNullOffset;
    }
    
    /// <summary>
    ///     Performs a reset operation on a gain compensation parameter based on information from a sibling perk.
    /// </summary>
    public abstract class ResetGainCompensationDeviceParameter : MacroDeviceParameter
    {
        //Provides debug/release traces.
        protected static readonly TraceSource s_traceSource = new SeverityTraceSource( "TempestDante.IODevice.Control.ResetGainCompensationDeviceParameter" , SourceLevels.Information );
        
        protected abstract DecibelValueDeviceParameter CompensatedGainParameter { get; }
        
        protected abstract DecibelValueDeviceParameter CompensationPointParameter { get; }

        protected abstract float DefaultOffset { get; }
        
        protected ResetGainCompensationDeviceParameter(ParameterContext context) : base(context)
        {
        }

        /// <summary>
        ///     The new compensation value is calculated/measured as the current gain parameter value modified by some predefined offset.
        /// </summary>
        protected sealed override void Fire()
        {
            var compensatedGain = CompensatedGainParameter;
            if (compensatedGain == null)
            {
                s_traceSource.TraceEvent(TraceEventType.Error, 0 , "Compensated gain parameter is unavailable for {0}." , this);
                return;
            }
            var point = CompensationPointParameter;
            if (point == null)
            {
                s_traceSource.TraceEvent( TraceEventType.Error , 0 , "Compensation point parameter is unavailable for {0}." , this );
                return;
            }

            // For example a gain of 12 dB with an offset of 2 gives a compensation point of 10 dB.
            var newCompensationValue = compensatedGain.FormattedValue - DefaultOffset;
            
            var range = point.Range;
            
            // Clamped to the point's decibel limits when it has a range, so a value of 30 against
            // limits of -10 to 20 becomes 20; with no range the value is sent unchanged.
            var clampedCompensationValue = range != null
                ? RangeLimitHelper.RangeLimit<float>(newCompensationValue, (float)range.LowerLimitDecibels, (float)range.UpperLimitDecibels)
                : newCompensationValue;

            s_traceSource.TraceEvent(TraceEventType.Information, 0, "Recalibrating gain compensation for {0} to {1}.",
                point, clampedCompensationValue);

            point.RequestSet(clampedCompensationValue);
        }
    }
}
