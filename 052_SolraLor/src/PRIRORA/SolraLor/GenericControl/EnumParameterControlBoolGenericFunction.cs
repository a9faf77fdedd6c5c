namespace PRIRORA.SolraLor.GenericControl
{
	using GenericFunctionLib;
	using NetworkTypes;
	using System;

	/// <summary>A <see cref="BoolGenericFunction" /> that controls an enum parameter through a bool to enum converter.</summary>
	/// <typeparam name="TEnum">The enum type.</typeparam>
	public abstract class EnumParameterControlBoolGenericFunction<TEnum>: BoolGenericFunction, IParameterControllerFunction<TEnum>, IParameterControllerFunction where TEnum: struct
	{
		/// <summary>The default grouping when none is specified.</summary>
		public const string DefaultGrouping = "None";
		/// <summary>
		/// Every bool/enum conversion goes through this converter; it must be non-null before base
		/// runs, because the base call already uses it.
		/// </summary>
		private readonly IConvertsBoolToEnum<TEnum> converter;
		private Action<TEnum> updateHardwareHandler;
		private ParameterController parameterController;

		/// <summary>Construct.</summary>
		/// <param name="functionId">The function Id.</param>
		/// <param name="legends">The initial legends.</param>
		/// <param name="autoSection">The automation section used for storage when <paramref name="buildStorage" /> is null.</param>
		/// <param name="converter">Converts between the bool value and the enum value.</param>
		/// <param name="defaultValue">The initial value.</param>
		/// <param name="buildStorage">The storage builder method.</param>
		/// <param name="buildGrouping">The grouping builder method.</param>
		protected EnumParameterControlBoolGenericFunction(FunctionId functionId, string[] legends, AutoSection autoSection, IConvertsBoolToEnum<TEnum> converter, TEnum defaultValue, Func<BoolGenericFunction, GenericStorage> buildStorage = null, Func<BoolGenericFunction, GenericGrouping> buildGrouping = null)
			: base(new BoolValueEventArgs(converter.ToBool(defaultValue)), false)
		{
			this.converter = converter;
			var ac = CreateAssignerFunction(functionId, legends);
			// A given builder replaces the autoSection-based storage, so autoSection is then
			// unused.
			var s = buildStorage != null ? buildStorage(this) : StorageHelper.BuildStorage(this, autoSection, false);
			var g = buildGrouping != null ? buildGrouping(this) : CreateGrouping();
			SetFunctions(ac, s, g);
		}

		private GenericAssignerFunction CreateAssignerFunction(FunctionId functionId, string[] legends)
		{
			// The attribute on the concrete subclass decides whether the switch can take part in
			// action linking.
			if (!ActionLinkableAttribute.Check(this))
			{
				return new SwitchGenericAssignerFunction(functionId, legends, this);
			}
			return new ActionLinkableSwitchGenericAssignerFunction(functionId, legends, this);
		}

		/// <summary>Get the grouping for our function.</summary>
		private GenericGrouping CreateGrouping()
		{
			// The grouping name comes from an attribute on the subclass; any name other than the
			// four listed throws while constructing.
			switch (GroupingAttribute.Check(this, DefaultGrouping))
			{
			case DefaultGrouping:
				return new NoGenericGrouping(this);
			case "Relative":
				return new BoolRelativeMasterSlaveGenericGrouping(this);
			case "LinkTo":
				return new LinkToMasterSlaveGenericGrouping(this);
			case "MasterSetsSlaves":
				return new MasterSetsSlavesMasterSlaveGenericGrouping(this, true, false);
			default:
				throw new NotSupportedException("Unsupported or invalid grouping specified");
			}
		}

		GenericFunction IParameterControllerFunction.GenericFunction
		{
			get
			{
				return this;
			}
		}

		/// <summary>Gets the controller's update hardware handler.</summary>
		protected Action<TEnum> UpdateHardwareHandler
		{
			get
			{
				return updateHardwareHandler;
			}
			private set
			{
				updateHardwareHandler = value;
			}
		}

		ParameterController IParameterControllerFunction.ParameterController
		{
			get
			{
				return parameterController;
			}
			set
			{
				parameterController = value;
			}
		}

		TEnum IParameterControllerFunction<TEnum>.CurrentValue
		{
			get
			{
				return ToEnum(CurrentBoolValue.BoolValue);
			}
		}

		void IParameterControllerFunction<TEnum>.SetValue(TEnum value)
		{
			// Unlike the domain name update, this SetValue passes true.
			SetValue(BoolValueEventArgs.GetBoolValueEventArgs(ToBool(value)), true, default(FunctionNewValueOrigin));
		}

		void IParameterControllerFunction<TEnum>.SetUpdateHardwareHandler(Action<TEnum> updateHardwareHandler)
		{
			UpdateHardwareHandler = updateHardwareHandler;
		}

		/// <summary>Convert an enumeration value to a boolean value.</summary>
		/// <param name="value">The enum value.</param>
		/// <returns>The corresponding boolean value.</returns>
		protected bool ToBool(TEnum value)
		{
			return converter.ToBool(value);
		}

		/// <summary>Convert a boolean value to an enumeration value.</summary>
		/// <param name="status">The bool value.</param>
		/// <returns>The corresponding enum value.</returns>
		protected TEnum ToEnum(bool status)
		{
			return converter.ToEnum(status);
		}

		/// <summary>Passes the current value to the update hardware handler.</summary>
		protected override void UpdateHardware()
		{
			// Copies the handler into a local so it cannot become null between the check and the
			// call; with no handler set, hardware updates are dropped.
			var handler = UpdateHardwareHandler;
			if (handler != null)
			{
				handler(ToEnum(CurrentBoolValue.BoolValue));
			}
		}
	}
}
