namespace PRIRORA.SolraLor.GenericControl
{
    using GenericFunctionLib;
    using NetworkTypes;
    using PRIRORA.TempestUtils;

    /// <summary>
    ///     Provides the achieved gain function, whose default value depends on whether it runs on a console.
    /// </summary>
    internal sealed class AchievedGainFunction : GainParameterControlRealGenericFunction
    {
        /// <summary>
        ///     The default value used when running on a console.
        /// </summary>
        private const double consoleDefaultValue = 100.0;

        /// <summary>
        ///     Initializes a new instance of the <see cref="AchievedGainFunction" /> class.
        /// </summary>
        /// <param name="id">The identifier to use in VDAC contexts.</param>
        public AchievedGainFunction(FunctionId id)
            : base(GetDefaultValue())
        {
            // Like the gain offset, this value is not stored and takes part in master/slave
            // grouping.
            this.SetFunctions(
                new KnobGenericAssignerFunction(id, DisplayAs.Gn, categorySet, this, false),
                new NoGenericStorage(this),
                new LinkToMasterSlaveGenericGrouping(this));
        }

        /// <summary>
        ///     Will be used to refer to the knob, and to describe the function type.
        /// </summary>
        private static readonly string[] categorySet = new[] { "AcGn", "Achieved Gain" };

        /// <summary>
        ///     Gets a value indicating whether the process is, or pretends to be, running on a console.
        /// </summary>
        /// <value><c>true</c> if running on a console; otherwise, <c>false</c>.</value>
        internal static bool IsOnConsole =>
            ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole;

        /// <summary>
        ///     Allows application of offset to default value due to the environment.
        /// </summary>
        /// <returns>The default value for initialising the data contents.</returns>
        private static double GetDefaultValue()
        {
            // Evaluated once, during construction through the base constructor, so a later change
            // of the console flags does not move the default.
            return IsOnConsole ? consoleDefaultValue : 0.0;
        }
    }
}
