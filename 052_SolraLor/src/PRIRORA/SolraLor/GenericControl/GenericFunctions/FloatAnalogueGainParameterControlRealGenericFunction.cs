/*
 * Builds a gain function that starts at 0 and whose assigner is a gain-offset knob displaying the
 * value as gain. Legends fall back to the shared pair when none are passed. The grouping comes
 * from the caller's factory, or is none. Storage depends on the auto section.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using JetBrains.Annotations;

namespace PRIRORA.SolraLor.GenericControl.GenericFunctions
{
	public sealed class FloatAnalogueGainParameterControlRealGenericFunction
		: FloatGainParameterControlRealGenericFunction
	{
		/// <summary>
		/// Passed to the knob assigner as its conversion argument.
		/// </summary>
		private const double              conversion               = 0.5;

		private static readonly string[] displayLegends = { "Gain", "Analogue Gain" };

		public FloatAnalogueGainParameterControlRealGenericFunction( FunctionId functionId,
		                                                             AutoSection autoSection      = AutoSection.NotSet,
		                                                             [CanBeNull] string[]? functionLegends = null,
		                                                             [CanBeNull] Func<RealGenericFunction, GenericGrouping>?
			                                                             groupingFactory = null )
			: base( 0 )
		{
			global::SolraLor.GenericControl.GainOffsetKnobAssignerFunction analogueGain =
				new global::SolraLor.GenericControl.GainOffsetKnobAssignerFunction( functionId, DisplayAs.DisplayAsGain,
					functionLegends ?? displayLegends, this, conversion );

			// The factory is called with this instance, so the grouping it builds can refer back
			// to this function.
			SetFunctions( analogueGain, CreateStorage( autoSection ),
				groupingFactory is object ? groupingFactory( this ) : new NoGenericGrouping( this ) );
		}

		private GenericStorage CreateStorage( AutoSection value )
		{
			// NotSet, which is the constructor's default, means nothing is stored; any other
			// section gets an offset snapshot storage.
			if( value == AutoSection.NotSet )
				return new NoGenericStorage( this );

			return new OffsetRealSnapshotStorageGenericStorage( this, value, false );
		}
	}
}
