/*
 * Lets a parameter controller drive an enum-valued generic function directly with values of TEnum.
 * The constructor chooses an assigner by the action-linkable attribute, builds storage and picks a
 * grouping by name. It then hands all three to SetFunctions in one call. CurrentValue and SetValue
 * pass the enum through unchanged. UpdateHardware forwards the current value to the handler set by
 * SetUpdateHardwareHandler.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using JetBrains.Annotations;

namespace PRIRORA.SolraLor.GenericControl.GenericFunctions
{
	public class EnumParameterControlEnumGenericFunction<TEnum> : EnumGenericFunction<TEnum>,
	                                                              IParameterControllerFunction<TEnum>,
	                                                              IParameterControllerFunction
		where TEnum : struct
	{
		/// <summary>
		/// Passed to GroupingAttribute.Check as the fallback name, and it selects no grouping.
		/// </summary>
		public const string DefaultGrouping = "None";

		private Action<TEnum>?                updateHardwareHandler;
		private ParameterController?          parameterController;

		public EnumParameterControlEnumGenericFunction( FunctionId functionId, [NotNull] string[] legends,
		                                                AutoSection autoSection,
		                                                EnumValueEventArgs<TEnum> initValue )
			: base( initValue )
		{
			GenericAssignerFunction?         genericAssignerFunction;

			// The attribute on this type decides between the action-linkable assigner and the
			// plain enum assigner.
			if( !ActionLinkableAttribute.Check( this ) )
				genericAssignerFunction = new EnumGenericAssignerFunction<TEnum>( functionId, legends, this );
			else
				genericAssignerFunction = new ActionLinkableEnumGenericAssignerFunction<TEnum>( functionId, legends,
					this );

			GenericStorage       genericStorage      = StorageHelper.BuildStorage( this, autoSection, false );
			GenericGrouping genericGrouping;

			// As in the bool variant, an unknown grouping name fails construction instead of leaving
			// the function without assigner, storage or grouping.
			switch( GroupingAttribute.Check( this, DefaultGrouping ) )
			{
				case DefaultGrouping:
					genericGrouping = new NoGenericGrouping( this );

					break;
				case "MasterSetsSlaves":
					genericGrouping = new MasterSetsSlavesMasterSlaveGenericGrouping( this, true );

					break;
				case "LinkTo":
					genericGrouping = new LinkToMasterSlaveGenericGrouping( this );
					break;
				default:
					// Unlike the bool variant, which throws InvalidOperationException, an unknown
					// name here throws NotSupportedException.
					throw new NotSupportedException( "Unsupported or invalid grouping specified" );
			}

			// The assigner, storage and grouping are installed only once all three exist.
			SetFunctions( genericAssignerFunction, genericStorage, genericGrouping );
		}

		// IParameterControllerFunction<...> stuff:
		public GenericFunction GenericFunction => this;

		ParameterController? IParameterControllerFunction.ParameterController
		{
			get => parameterController;
			set => parameterController = value;
		}

		TEnum IParameterControllerFunction<TEnum>.CurrentValue => CurrentEnumValue.EnumValue;

		void IParameterControllerFunction<TEnum>.SetValue( TEnum value )
			=> SetValue( new EnumValueEventArgs<TEnum>( value ) );

		/// <summary>
		/// Each call replaces the earlier handler, so only one handler is held at a time.
		/// </summary>
		void IParameterControllerFunction<TEnum>.SetUpdateHardwareHandler( Action<TEnum> updateHardwareHandler )
			=> this.updateHardwareHandler = updateHardwareHandler;

		protected override void UpdateHardware()
		{
			// Read once into a local, so the check and the call see the same delegate.
			var updateHardware = updateHardwareHandler;

			if( updateHardware is object )
				updateHardware( CurrentEnumValue.EnumValue );
		}
	}
}
