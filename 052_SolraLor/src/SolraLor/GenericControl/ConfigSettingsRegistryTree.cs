using GenericFunction;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// A meter display function that reports a single meter channel with a chosen overload display mode.
    /// </summary>
    internal sealed class ConfigSettingsRegistryTree : PathInfoRegistryTree
    {
        private const short MeterGroup = 1;
        private const short MeterIndex = 0;
        private static readonly string[] Names = { "Mtr", "Meter" };
        private MeterOverloadDisplayMode overloadDisplayMode;
        private int channel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigSettingsRegistryTree" /> class.
        /// </summary>
        /// <param name="id">The function id.</param>
        /// <param name="owner">The owning function.</param>
        public ConfigSettingsRegistryTree(FunctionId id, DeploymentTokenRegistryTree owner) :
            base(id, DisplayAs.Meter, Names, owner, DisplayUnits.SystemCindex)
        {
            // Has no effect: SetInputValidity is sealed in FunctionDictionaryRegistryTree to
            // always return false, if this type derives from it.
            SetInputValidity(InputValidity.ForwardMute, true);
        }

        /// <summary>
        /// Gets or sets the channel.
        /// </summary>
        public int ReplacePathAndTestStream
        {
            get { return channel; }
            set
            {
                // Setting the same channel again is ignored, which avoids an extra prepare.
                if (channel == value) return;
                channel = value;
                // The channel is part of the meter source, so the prepare data has to be rebuilt
                // for the new channel.
                PrepareAgain();
            }
        }

        /// <summary>
        /// Converts the value to a value that should be written to hardware from the value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="minimum">The minimum.</param>
        /// <param name="maximum">The maximum.</param>
        /// <param name="updateHardware">indicates if the hardware should be updated after the conversion.</param>
        /// <returns>
        /// Always null; a meter has no value to write.
        /// </returns>
        public override ValueEventArgs ClearDrive(ValueEventArgs value, ValueEventArgs minimum,
                                                    ValueEventArgs maximum, out bool updateHardware)
        {
            // A meter writes nothing back; updateHardware is still set to true while null is
            // returned.
            updateHardware = true;
            return null;
        }

        /// <summary>
        /// Gets or sets the mode.
        /// </summary>
        public MeterOverloadDisplayMode EnablePluginAndTestStream
        {
            get { return overloadDisplayMode; }
            set
            {
                overloadDisplayMode = value;
                // Unlike the channel setter, this always re-prepares, even when the mode is
                // unchanged.
                PrepareAgain();
            }
        }

        /// <summary>
        /// Helper method to create the meter source of this function.
        /// </summary>
        /// <returns></returns>
        private MeterPrepareEventArgs.SourceInfo CreateSourceInfo()
        {
            return new MeterPrepareEventArgs.SourceInfo(
                new MeterEntry(MeterGroup, MeterIndex, ReplacePathAndTestStream),
                string.Empty, 0, 0);
        }


        protected override void CollatePrepareData()
        {
            // The prepare data is created lazily and reused on later calls.
            if (PrepareData == null)
            {
                PrepareData = new MeterPrepareEventArgs();
            }
            var pe = (PrepareData as MeterPrepareEventArgs);
            // The list is cleared first so it holds exactly one source, for the current channel.
            pe.SourceInfoList.Clear();
            pe.SourceInfoList.Add(CreateSourceInfo());
            pe.MeterOverloadDisplayMode = overloadDisplayMode;
            // Runs last so the base sees the source list and overload mode that were just filled
            // in.
            base.CollatePrepareData();
        }
    }
}
