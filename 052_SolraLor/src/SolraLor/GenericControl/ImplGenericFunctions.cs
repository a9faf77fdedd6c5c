/*
 * Defines two gain functions and a MEF bootstrap that registers a command level. The achieved gain
 * function uses a plain knob assigner, keeps no storage and links through master/slave grouping.
 * Its starting value is 100 on a console, real or pretended, and 0 elsewhere. The analogue gain
 * function uses an offset knob assigner and gets storage only when a handler section is given. The
 * bootstrap is one shared part. Once its imports are satisfied, it hangs a GenericControl level
 * under the SolraLor level and fills it with the Cmd of each imported command.
 */
using System.ComponentModel.Composition;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.GenericControl.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Composition;

namespace SolraLor.GenericControl
{
    internal sealed class AchievedGainGenericFunction : GainParameterControlRealGenericFunction
    {
        // ReSharper disable once InconsistentNaming
        private static readonly string[] DEFAULTGainPropStore = { "AcGn", "Achieved Gain" };

        public AchievedGainGenericFunction(FunctionId id)
            : base(GetInitialGain())
        {
            // The same knob arguments appear in GainOffsetGenericFunction. Grouping is
            // master/slave, and NoGenericStorage means this value is never saved.
            SetFunctions(new KnobGenericAssignerFunction(id, DisplayAs.ThreeDigits, DEFAULTGainPropStore, this, false, ScaleType.NoScale, double.NaN, double.NaN, 1, DisplayUnits.NineIndicator, KnobGenericAssignerFunction.LinkBehaviour.RelativeLink, false),
            new NoGenericStorage(this),
            new LinkToMasterSlaveGenericGrouping(this));
        }

        internal static bool IsOnConsole
        {
            get
            {
                return ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole;
            }
        }

        /// <summary>
        /// This is static because it runs inside the base constructor call, before the instance
        /// exists. For example, with PretendOnAConsole set off a console it returns 100.
        /// </summary>
        private static double GetInitialGain()
        {
            if (!IsOnConsole)
            {
                return 0;
            }
            return 100;
        }
    }

    internal sealed class AnalogueGainGenericFunction : GainParameterControlRealGenericFunction
    {
        /// <summary>
        /// This value is the initialValue argument of OffsetKnobGenericAssignerFunction, which
        /// hands it on to its base.
        /// </summary>
        private const double DefaultGainAdjustment = 0.5;
        // ReSharper disable once InconsistentNaming
        private static readonly string[] DEFAULTGainPropStore = { "Gain", "Analogue Gain" };

        public AnalogueGainGenericFunction(FunctionId id, AutoSection handler)
            : base(0)
        {
            SetFunctions(new OffsetKnobGenericAssignerFunction(id, DisplayAs.ThreeDigits, DEFAULTGainPropStore, this, DefaultGainAdjustment),
                         CreateStorage(handler), CreateGrouping());
        }

        /// <summary>
        /// AutoSection.None means no saved state, so it uses NoGenericStorage. Any other section
        /// gets offset-aware snapshot storage for those event types.
        /// </summary>
        private GenericStorage CreateStorage(AutoSection eventTypes)
        {
            if (eventTypes == AutoSection.None)
            {
                return new NoGenericStorage(this);
            }
            return new OffsetRealSnapshotStorageGenericStorage(this, eventTypes, false);
        }

        private LinkToMasterSlaveGenericGrouping CreateGrouping()
        {
            return new LinkToMasterSlaveGenericGrouping(this);
        }
    }

    [Export(typeof(IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class GenericControlCmdLevelBootstrap : InitComponentImporter<ICommand>
        , IServerBootstrapComponent
    {
        /// <summary>
        /// This level is created with the instance and added once to the SolraLor level in
        /// HandleImportsSatisfied. Imported commands hang off it.
        /// </summary>
        private readonly PRIRORA.CmdInterp.CmdLevel _parameter = new PRIRORA.CmdInterp.CmdLevel("GenericControl", "Commands related to SolraLor.GenericControl.");

        /// <summary>
        /// The constructor is private, yet MEF can still construct it through the Export. The
        /// Shared policy gives one instance per container.
        /// </summary>
        private GenericControlCmdLevelBootstrap()
        {
            TraceConstruction();
        }

        public void TraceConstruction()
        {
            this.TraceConstructionExtension();
        }

        /// <summary>
        /// The level is attached to the SolraLor level before imported commands are added. Commands
        /// are appended in import order, and a command whose Cmd throws stops the rest from being
        /// added.
        /// </summary>
        protected override void HandleImportsSatisfied()
        {
            // The base handler runs first and then the level is attached. Components is read only
            // after that, in the loop below.
            base.HandleImportsSatisfied();
            PRIRORA.SolraLor.Diagnostics.Init.SolraLorCmdLevel.AddCmd(_parameter);
            foreach(var command in Components)
            {
                _parameter.AddCmd(command.Cmd);
            }
        }
    }
}
