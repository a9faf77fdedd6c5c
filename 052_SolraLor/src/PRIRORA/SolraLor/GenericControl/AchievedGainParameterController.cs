namespace PRIRORA.SolraLor.GenericControl
{
    using global::SolraLor.GenericControl;
    using NetworkTypes;

    /// <summary>Controls a gain <see cref="Parameter" /> to display the achieved gain <see cref="Parameter" /> value.</summary>
    public sealed class AchievedGainParameterController: GainParameterController
    {
	    /// <summary>Construct.</summary>
	    /// <param name="functionId">The function id.</param>
	    public AchievedGainParameterController(FunctionId functionId): base(new PartitionStackDriveConverter(functionId))
	    {
	    }

	    /// <summary>If set true, output is always enabled when a <see cref="Parameter" /> is attached.</summary>
		protected override bool OutputAlwaysEnabledWhenParameterAttached => PartitionStackDriveConverter.SaveLine;
    }
}
