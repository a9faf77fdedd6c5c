using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.UtilsLib;
using JetBrains.Annotations;

namespace PRIRORA.SolraLor.GenericControl.GenericFunctions
{
	/// <summary>
	/// Gain function whose limits track its decibel range, its pad state and its master/slave
	/// grouping.
	/// </summary>
	public class FloatGainParameterControlRealGenericFunction
		: RealGenericFunction, IParameterControllerFunction<float>, IParameterControllerFunction, ICanRequestAutoNullAsSlave
	{
		// Top of the range (or offset).
		private const float minRangeDb = -100, maxRangeDb = 100;

		protected const float DefaultValue = 0;

		private Action<float>? updateHardwareHandler;

		/// <summary>
		/// When this is null, the limits fall back to the built-in -100..100 dB.
		/// </summary>
		private IDecibelRange? gainRange;
		[CanBeNull]
		private IProvidesPadStatus? padStatusProvider;
		private bool        autoNullToCancelMasterChanges;

		private ParameterController? parameterController;

		/// <summary>
		///     <para>Creates a float gain parameter</para>
		/// </summary>
		protected FloatGainParameterControlRealGenericFunction( float defaultValue = DefaultValue )
			// Start with the builtin minimum and maximum limits, in decibels.
			: base( new RealValueEventArgs( defaultValue ), minRangeDb, maxRangeDb, double.NaN, double.NaN, false )
		{
		}

		[CanBeNull]
		public IProvidesPadStatus? PadStatusProvider
		{
			internal get => padStatusProvider;
			set => padStatusProvider = value;
		}

		public bool AutoNullToCancelMasterChanges
		{
			get => autoNullToCancelMasterChanges;
			set => autoNullToCancelMasterChanges = value;
		}

		// IParameterControllerFunction<...> stuff:
		public GenericFunction GenericFunction => this;

		ParameterController? IParameterControllerFunction.ParameterController
		{
			get => parameterController;
			set => parameterController = value;
		}

		float IParameterControllerFunction<float>.CurrentValue => (float)CurrentRealValue.RealValue;

		void IParameterControllerFunction<float>.SetValue( float value )
			=> SetValue( new RealValueEventArgs( value ) );

		void IParameterControllerFunction<float>.SetUpdateHardwareHandler( [NotNull] Action<float> updateHardware )
			=> updateHardwareHandler = updateHardware;

		/// <summary>
		/// The underlying <see cref="IDecibelRange"/> for this function. This also defines
		/// the current gain range for this function.
		///
		/// NOTE that setting this automatically recalculates the minimum and maximum limits
		/// on this function, grouped according to how grouping is set on this function.
		/// </summary>
		[CanBeNull]
		public IDecibelRange GainRange
		{
			get => gainRange;

			internal set
			{
				// Unhook from the old range before replacing it, so its changes no longer reach
				// this function.
				if( gainRange is object )
					gainRange.RangeChanged -= OnRangeChange;

				gainRange = value;

				if( gainRange is object )
					gainRange.RangeChanged += OnRangeChange;

				// Limits are recomputed at once on every assignment, including null.
				UpdateMinMax();
			}
		}

		/// <summary>
		/// Returns 0 unless a pad provider exists and its pad is enabled. forceGetting skips that
		/// check, and then the provider must be non-null.
		/// </summary>
		private double GetPadOffset( bool forceGetting = false )
		{
			bool rejectPad = !forceGetting && ( padStatusProvider is null || !padStatusProvider.IsPadEnabled );

			return rejectPad ? 0 : padStatusProvider!.PadAmount;
		}

		[SuppressMessage( "ReSharper", "UnusedParameter.Local" )]
		private void OnRangeChange( [NotNull] object s, [NotNull] EventArgs e )
		{
			UpdateMinMax();
		}

		private void UpdateMinMax()
		{
			// This cast assumes the attached controller is a FloatGainParameterController. With
			// none attached, the following IsApplyingGainRange access fails.
			var @this = (FloatGainParameterController)( (IParameterControllerFunction)this ).ParameterController;

			// IsApplyingGainRange is held true while limits are regrouped. The finally block always clears
			// it, even when the update throws.
			@this.IsApplyingGainRange = true;

			try
			{
				switch( GenericGrouping )
				{
					// Masters are refreshed first, so a slave's range change also widens or
					// narrows the master's limits.
					case MasterSlaveGenericGrouping masterSlave:
						foreach( var functionToUpdate in masterSlave.GetMasterFunctions()
						   .OfType<FloatGainParameterControlRealGenericFunction>() )
							functionToUpdate.RefreshGroupedMinMaxFromSlaveGainRanges();

						break;
				}

				var range = GainRange;

				if( range is object )
					SetGroupedMinMax( range.LowerLimitDecibels, range.UpperLimitDecibels );
				else
					// If there is no range, then that means min/max can be free.
					// Make this function's, min/max to the builtin limits.
					SetGroupedMinMax( minRangeDb, maxRangeDb );
			}
			finally
			{
				@this.IsApplyingGainRange = false;
			}
		}

		/// <summary>
		/// Refreshes MinMax based upon Slaves Minimum and Maximums.
		///
		/// Precondition:
		///		Our GenericAssignerFunction.Regularity specifies MASTER.
		/// Nothing is done unless our GenericGrouping is a MasterSlaveGenericGrouping.
		/// </summary>
		public void RefreshGroupedMinMaxFromSlaveGainRanges()
		{
			// Only valid on a master. The assert checks the assigner's regularity.
			PriroraAssert.Assert( GenericAssignerFunction.Regularity.IsMasterRegularity() );

			if( GenericGrouping is MasterSlaveGenericGrouping msGrouping )
			{
				var lowest = float.MaxValue;
				var highest = float.MinValue;
				// NOTE this function might also be a slave (PadStatusProvider is not null in this case),
				// therefore we must take our own pad into account when grouping.
				var amThePadder = padStatusProvider is object && padStatusProvider.IsPadEnabled;

				foreach( var slave in msGrouping.GetSlaveFunctions( ) .OfType<FloatGainParameterControlRealGenericFunction>() )
				{
					// Slaves without a range are skipped and add nothing to the limits.
					var range = slave.GainRange;
					var slavePadder = slave.PadStatusProvider is object && slave.PadStatusProvider.IsPadEnabled;
					var slavePad = slave.PadStatusProvider is object && slave.PadStatusProvider.IsAutoPadEnabled;

					if( range != null )
					{
						// The slave's range is offset by the pad difference between this
						// function and the slave, so that both are grouped at the same level.
						double padOffset = 0;

						// Example: if this master has a -20 dB pad and the slave is unpadded, a
						// slave range of -60..0 becomes 20 + (-60)..20 + 0, which is -40..20.
						if( amThePadder )
						{
							if( ! slavePadder )
								// Only this function is padded, so go the opposite vector.
								padOffset = -GetPadOffset( true );
						}
						else
						{
							// If the slave is auto-padded, its pad is ignored and the offset stays
							// 0.
							if( ! slavePad )
								// Go the same vector as the slave's pad, unless it is auto-padded.
								padOffset = slave.GetPadOffset();
						}

						var min = padOffset + range.LowerLimitDecibels;
						var max = padOffset + range.UpperLimitDecibels;

						// The range is narrowed to float here. The result is the union of all
						// slave ranges.
						if( min < lowest )
							lowest = (float)min;

						if( max > highest )
							highest = (float)max;
					}
				}

				// If none, then we should make our range limits useable,
				// otherwise they'd stay at the unusable initial extremes.
				if( lowest.Equals( float.MaxValue ) || highest.Equals( float.MinValue ) )
				{
					lowest = minRangeDb;
					highest = maxRangeDb;
				}

				// With no usable slave ranges, the sentinels above still hold and the limits reset
				// to -100..100 dB.
				SetGroupedMinMax( lowest, highest );
			}
		}

		/// <summary>
		/// The handler is read once into a local. If no handler is set, nothing happens.
		/// </summary>
		protected override void UpdateHardware()
		{
			var hardwareHandler = updateHardwareHandler;

			if( hardwareHandler is object )
				hardwareHandler( (float)CurrentRealValue.RealValue );
		}
	}
}
