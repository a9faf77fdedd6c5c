/*
 * Adapts an enum-valued generic function so that a parameter controller can drive it as a bool.
 * The constructor installs an assigner, storage and a grouping together. Subclasses supply ToBool
 * and ToEnum, which convert between the two types for CurrentValue, SetValue and the hardware
 * handler. UpdateHardware passes the current value, converted to bool, to the one handler
 * registered through SetUpdateHardwareHandler, and does nothing until a handler is set.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using JetBrains.Annotations;

namespace PRIRORA.SolraLor.GenericControl.GenericFunctions
{
	public abstract class BoolParameterControlEnumGenericFunction<TEnum> : EnumGenericFunction<TEnum>,
	                                                                       IParameterControllerFunction<bool>,
	                                                                       IParameterControllerFunction
		where TEnum : struct
	{
		public const string DefaultGrouping = "None";

		private Action<bool>?                 updateHardwareHandler;
		private ParameterController?          parameterController;

		protected BoolParameterControlEnumGenericFunction(FunctionId functionId, [NotNull] string[] legends,
		                                                  AutoSection autoSection,
		                                                  EnumValueEventArgs<TEnum> initValue)
			: base( initValue )
		{
			GenericAssignerFunction? genericAssignerFunction;

			// Types marked action-linkable get the action-linkable assigner, and all others get
			// the plain enum assigner.
			if( !ActionLinkableAttribute.Check( this ) )
				genericAssignerFunction = new EnumGenericAssignerFunction<TEnum>( functionId, legends, this );
			else
				genericAssignerFunction = new ActionLinkableEnumGenericAssignerFunction<TEnum>( functionId, legends,
					this );

			SetFunctions( genericAssignerFunction, StorageHelper.BuildStorage( this, autoSection, false ),
				CreateGrouping() );
		}

		[ SuppressMessage( "ReSharper", "AssignNullToNotNullAttribute" ) ]
		private GenericGrouping CreateGrouping()
		{
			// The default "None" gives no grouping, while "MasterSetsSlaves" and "LinkTo" build
			// master/slave groupings.
			switch( GroupingAttribute.Check( this, DefaultGrouping ) )
			{
				case DefaultGrouping:
					return new NoGenericGrouping( this );
				case "MasterSetsSlaves":
					return new MasterSetsSlavesMasterSlaveGenericGrouping( this, true );
				case "LinkTo":
					return new LinkToMasterSlaveGenericGrouping( this );
				default:
					// Any other name makes the constructor fail, because CreateGrouping runs
					// inside it.
					throw new InvalidOperationException( "Unsupported or invalid grouping method specified" );
			}
		}

		protected abstract bool ToBool( TEnum value );

		protected abstract TEnum ToEnum( bool status );

		// IParameterControllerFunction<...> stuff:
		public GenericFunction GenericFunction => this;

		ParameterController? IParameterControllerFunction.ParameterController
		{
			get => parameterController;
			set => parameterController = value;
		}

		bool IParameterControllerFunction<bool>.CurrentValue => ToBool( CurrentEnumValue.EnumValue );

		/// <summary>
		/// This goes the other way from CurrentValue: ToEnum maps the controller's bool to an enum
		/// value, which is then set.
		/// </summary>
		[ SuppressMessage( "ReSharper", "AssignNullToNotNullAttribute" ) ]
		[ SuppressMessage( "Microsoft.Design", "CA1062" ) ]
		void IParameterControllerFunction<bool>.SetValue( bool value )
			=> SetValue( new EnumValueEventArgs<TEnum>( ToEnum( value ) ) );

		/// <summary>
		/// Each call replaces the earlier handler, so only one handler is held at a time.
		/// </summary>
		void IParameterControllerFunction<bool>.SetUpdateHardwareHandler( Action<bool> updateHardwareHandler )
			=> this.updateHardwareHandler = updateHardwareHandler;

		protected override void UpdateHardware()
		{
			// Copied to a local, so the null check and the call use the same delegate.
			var hardwareHandler = this.updateHardwareHandler;

			if( hardwareHandler is object )
				hardwareHandler( ToBool( CurrentEnumValue.EnumValue ) );
		}
	}
}
