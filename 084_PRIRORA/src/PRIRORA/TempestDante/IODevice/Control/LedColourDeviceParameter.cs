/*
 * Enum parameter for LedColourType that publishes an EnumParameter of that type under its name.
 * The nested Factory builds one from a context and ignores any behaviours.
 */
using JetBrains.Annotations;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.IODevice.Construction;

namespace PRIRORA.TempestDante.IODevice.Control
{
	public sealed class LedColourDeviceParameter : EnumDeviceParameter<LedColourType>
	{
		/// <summary>
		/// Internal, so code outside the assembly creates instances through Factory.
		/// </summary>
		internal LedColourDeviceParameter([NotNull] ParameterContext c)
			: base(c)
		{ }

		public override void BuildNetParameter()
		{
			NetParameter = new EnumParameter<LedColourType>(Name, this);
		}

		public sealed class Factory : EnumParameterFactory<LedColourType>
		{
			protected override DeviceParameter Build(ParameterContext context, [CanBeNull] object[] behaviours)
			{
				return new LedColourDeviceParameter(context);
			}
		}
	}
}
