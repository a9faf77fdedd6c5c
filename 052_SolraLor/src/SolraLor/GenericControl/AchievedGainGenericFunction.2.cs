/*
 * Creates the gain parameter function behind the achieved gain. Its starting value is 100 when the
 * process runs on a console, or is told to act as if it does, and 0 otherwise. The function uses a
 * linear knob assigner that has no fixed limits. It keeps no snapshot storage and joins
 * master/slave link grouping.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    ///     Generic function that represents the achieved gain.
    /// </summary>
    internal sealed class AchievedGainGenericFunction : GainParameterControlRealGenericFunction
    {
        /// <summary>
        /// These are the short and long names that the knob assigner shows.
        /// </summary>
        private static readonly string[] FunctionNames = { "AcGn", "Achieved Gain" };

        /// <summary>
        ///     Initialises the class for use.
        /// </summary>
        /// <param name="id">The ID to use for this function.</param>
        public AchievedGainGenericFunction( FunctionId id )
            : base( GetInitialValue() )
        {
            // Assigner, storage and grouping are passed together. With NoGenericStorage,
            // HasGenericStorage returns false for this function.
            SetFunctions(
                new KnobGenericAssignerFunction(
                    id,
                    DisplayAs.Volts,
                    FunctionNames,
                    this,
                    false,
                    ScaleType.Linear,
                    double.NaN,
                    double.NaN,
                    1.0d,
                    DisplayUnits.Native,
                    KnobGenericAssignerFunction.LinkBehaviour.Callback,
                    false ),
                new NoGenericStorage( this ),
                new LinkToMasterSlaveGenericGrouping( this ) );

        }

        /// <summary>
        /// Either flag is enough to count as running on a console.
        /// </summary>
        internal static bool IsOnConsole
        {
            get { return
                ProcessUtil.IsOnAConsole ||
                ProcessUtil.PretendOnAConsole; }
        }

        /// <summary>
        /// This must be static because it is evaluated inside the base constructor call, before the
        /// instance exists.
        /// </summary>
        private static double GetInitialValue()
        {
            // For example, a process that is not on a console and not pretending starts at 0.0.
            if( !IsOnConsole )
                return 0.0;
            return 100.0;
        }
    }
}
