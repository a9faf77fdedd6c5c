/*
 * Supplies the generic-function pieces for a meter index, a gain offset, achieved gain and
 * analogue gain, plus a bootstrap that registers commands. Calling SetValue on
 * MeterIndexGenericFunction passes the index to its MeterIndexAssignerFunction, which rebuilds
 * prepare data holding a single meter source. GainOffsetGenericFunction raises OffsetChanged after
 * each hardware update. An OffsetKnobGenericAssignerFunction that was passed such a source through
 * AttachSource copies that offset under a lock. It then shifts its prepare range, its outputs and
 * its linked input up by the offset, and subtracts the offset from values it assigns.
 * GenericControlBootstrap adds its command level to the SolraLor tree once imports are satisfied,
 * then places each imported command under that level.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;

using PRIRORA.CmdInterp;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.Diagnostics.Init;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.GenericControl.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Composition;

using PRIRORA.AssignerLib;

namespace SolraLor.GenericControl
{
    internal static class GenericFunctionExtensions
    {
        /// <summary>
        /// Returns false for a null function, a null GenericStorage or a NoGenericStorage, and true
        /// for any other storage object. For example, an AnalogueGainGenericFunction built with
        /// AutoSection.None gets NoGenericStorage and so reports false.
        /// </summary>
        public static bool HasGenericStorage(this GenericFunction genericFunction)
        {
            if (genericFunction == null)
                return false;

            switch (genericFunction.GenericStorage)
            {
                case null:
                case NoGenericStorage _:
                    return false;
                default:
                    return true;
            }
        }
    }

    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Mtr", Justification = "Standard acronym")]
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "mtr", Justification = "Standard acronym")]
    internal sealed class MeterIndexAssignerFunction : GenericAssignerFunction
    {
        private static readonly string[] keywords = new[]
        {
            /* 00 */ "Mtr",
            /* 01 */ "Meter",
        };
        /// <summary>
        /// Domain and channel are constants, so sources prepared by this assigner differ only in
        /// MtrIndex.
        /// </summary>
        private const MeterDomain MtrDomain = MeterDomain.AudioShape;
        private const short MtrChannel = 0;
        private int m_MtrIndex;
        private MeterOverloadDisplayMode m_OverloadDisplayMode;

        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Mtr", Justification = "Standard acronym")]
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "mtr", Justification = "Standard acronym")]
        public MeterIndexAssignerFunction(FunctionId functionId, GenericFunction genericFunction)
            : base(functionId, DisplayAs.NonSpecific, keywords, genericFunction, DisplayUnits.None)
        {
            // Input is marked valid when the assigner is constructed, before any index is set.
            SetInputValidity(InputValidity.Valid, true);
        }

        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Mtr", Justification = "Standard acronym")]
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "mtr", Justification = "Standard acronym")]
        public int MtrIndex
        {
            get
            {
                return m_MtrIndex;
            }
            set
            {
                // An equal value returns early, so repeating SetValue with the same index does not
                // start another prepare pass.
                if (m_MtrIndex == value)
                    return;

                m_MtrIndex = value;
                // Requests a new prepare pass. CollatePrepareData is where the current index is
                // read into the meter source.
                PrepareAgain();
            }
        }
        /// <summary>
        /// Sets ignoreAction to true and returns null, so no value flows back from this assigner to
        /// its function.
        /// </summary>
        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            // This is a write-only control parameter.
            ignoreAction = true;
            return null;
        }

        public MeterOverloadDisplayMode OverloadDisplayMode
        {
            get
            {
                return m_OverloadDisplayMode;
            }
            set
            {
                // Unlike MtrIndex, there is no equality check here, so every assignment calls
                // PrepareAgain, even when the mode is unchanged.
                m_OverloadDisplayMode = value;
                PrepareAgain();
            }
        }

        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Mtr", Justification = "Standard acronym")]
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "mtr", Justification = "Standard acronym")]
        private MeterPrepareEventArgs.SourceInfo CreateMtrSourceInfo()
        {
            // Builds one meter entry from the fixed domain, channel 0 and the current index with
            // format-unaware formatting. For example, index 5 gives (AudioShape, 0, 5).
            return new MeterPrepareEventArgs.SourceInfo(new MeterEntry(MtrDomain,
                                                                       MtrChannel,
                                                                       MtrIndex),
                                                        MeterSourceFormattingInfo.FormatUnawareFormattingInfo);
        }

        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Mtr", Justification = "Standard acronym")]
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "mtr", Justification = "Standard acronym")]
        protected override void CollatePrepareData()
        {
            // Prepare data is created on the first call and reused after that. The as-cast below
            // depends on the object being a MeterPrepareEventArgs.
            if (PrepareData == null)
                PrepareData = new MeterPrepareEventArgs();

            var mtrPrepareEvArgs = PrepareData as MeterPrepareEventArgs;
            // Clearing before adding keeps exactly one source in the list, however many times
            // preparation runs.
            mtrPrepareEvArgs.SourceInfoList.Clear();
            mtrPrepareEvArgs.SourceInfoList.Add(CreateMtrSourceInfo());
            mtrPrepareEvArgs.MeterOverloadDisplayMode = OverloadDisplayMode;
            // The base runs only after the source list and overload mode are filled in.
            base.CollatePrepareData();
        }
    }

    internal sealed class MeterIndexGenericFunction : ParameterControlIntRealGenericFunction
    {
        public MeterIndexGenericFunction(FunctionId functionId)
            : base(-1, int.MinValue, int.MaxValue)
        {
            // Uses NoGenericStorage, so HasGenericStorage reports false for this function.
            SetFunctions(new MeterIndexAssignerFunction(functionId, this),
                         new NoGenericStorage(this),
                         new NoGenericGrouping(this));
        }

        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Mtr", Justification = "Standard acronym")]
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "mtr", Justification = "Standard acronym")]
        public MeterIndexAssignerFunction MeterIndexAssigner
        {
            get
            {
                // Gives null if the installed assigner is not a MeterIndexAssignerFunction. The
                // constructor installs one.
                return GenericAssignerFunction as MeterIndexAssignerFunction;
            }
        }
        /// <summary>
        /// Empty override. Changing the index only updates the assigner's prepare data.
        /// </summary>
        protected override void UpdateHardware()
        {
            // No hardware update.
        }
        public override void SetValue(int value)
        {
            base.SetValue(value);

            // Runs after the base stores the value. The assigner's setter skips PrepareAgain when
            // the index is unchanged.
            MeterIndexAssigner.MtrIndex = value;
        }
    }

    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "controller is a naming abstraction.")]
    internal class MeterIndexController : ParameterController<int>
    {
        /// <summary>
        /// Thin int-typed wrapper that hands the meter-index function to
        /// ParameterController&lt;int&gt;.
        /// </summary>
        public MeterIndexController(MeterIndexGenericFunction function)
            : base(function)
        {
            // No-op
        }
    }

    /// <summary>
    /// Shifts knob values by an offset copied from an IOffsetsValue&lt;double&gt; source. Outputs
    /// and linked input values get the offset added, and assigned values have it removed. For
    /// example, with offset 6, a linked input of 10 reaches the base assigner as 4, and converting
    /// 4 for output gives 10 again.
    /// </summary>
    internal sealed class OffsetKnobGenericAssignerFunction : ActionLinkableKnobGenericAssignerFunction
    {
        private double m_Offset;
        /// <summary>
        /// Guards Offset against changes from the source's event handler while prepare, assign or
        /// output code reads it.
        /// </summary>
        private readonly object m_SyncRoot = new object();

        public OffsetKnobGenericAssignerFunction(FunctionId functionId, DisplayAs displayAs, string[] keywords, RealGenericFunction inputFunction,
                                      double stepSize)
            : base(functionId, displayAs, keywords, inputFunction, false, ScaleType.None, stepSize, DisplayUnits.None)
        {
        }
        public double Offset
        {
            get
            {
                return m_Offset;
            }
            // Private setter, so Offset changes only through OnSourceOffsetChanged.
            private set
            {
                m_Offset = value;
            }
        }
        public void AttachSource(IOffsetsValue<double> source)
        {
            // Calling this twice with the same source subscribes the handler twice, and each
            // change is then handled twice.
            source.OffsetChanged += OnSourceOffsetChanged;
        }

        private void OnSourceOffsetChanged(object sender, EventArgs e)
        {
            // The sender must itself be the offset source. GainOffsetGenericFunction raises the
            // event with itself as sender.
            var offsetsValueDoubleInstance = sender as IOffsetsValue<double>;
            PriroraAssert.Assert(offsetsValueDoubleInstance != null);
            // C# locks are reentrant on the same thread. So if these calls reach
            // CollatePrepareData or ConvertToOutput, their nested locks on m_SyncRoot do not
            // block.
            lock (m_SyncRoot)
            {
                Offset = offsetsValueDoubleInstance.Offset;
                PrepareAgainNoDisplay();
                GenericFunction.RefreshOutputs();
            }
        }

        protected override void CollatePrepareData()
        {
            // The base fills in the unshifted range first. For example, a scaled range of -10..10
            // with offset 3 becomes -7..13, and the travel limits move the same way.
            base.CollatePrepareData();

            var temporalPrepareData = PrepareData as RealPrepareEventArgs;

            // Prepare data that is not a RealPrepareEventArgs is left unshifted.
            if (temporalPrepareData == null)
                return;

            lock (m_SyncRoot)
            {
                temporalPrepareData.ScaledMax += Offset;
                temporalPrepareData.ScaledMin += Offset;
                temporalPrepareData.TravelMax += Offset;
                temporalPrepareData.TravelMin += Offset;
            }
        }

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue,
                                                      ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            lock (m_SyncRoot)
            {
                // Expects a real linked value. Removing the offset undoes the shift that
                // GetLinkedInputValue added.
                var realDisplayValue = new RealValueEventArgs((linkedRawInputVal as RealValueEventArgs).RealValue - Offset);
                return base.AssignerAction(currentDisplayValue, currentUngroupedValue, realDisplayValue, out ignoreAction);
            }
        }

        public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal,
                                                       ValueEventArgs currentVal)
        {
            lock (m_SyncRoot)
            {
                // Display and current values are both shifted, so output matches the shifted range
                // set in CollatePrepareData.
                var realDisplayVal = new RealValueEventArgs((currentDisplayVal as RealValueEventArgs).RealValue + Offset);
                var realCurrentVal = new RealValueEventArgs((currentVal as RealValueEventArgs).RealValue + Offset);
                return base.ConvertToOutput(realDisplayVal, currentUngroupedVal, realCurrentVal);
            }
        }

        protected override ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue,
                                                              ValueEventArgs inputFunctionNewDisplayValue,
                                                              ValueEventArgs inputFunctionNewUngroupedValue)
        {
            ValueEventArgs val = base.GetLinkedInputValue(inputFunctionPreviousDisplayValue, inputFunctionNewDisplayValue,
                                                          inputFunctionNewUngroupedValue);

            var realChannelValue = val as RealValueEventArgs;
            // A non-real value trips the assert and is returned unshifted.
            if (realChannelValue != null)
            {
                val = new RealValueEventArgs(realChannelValue.RealValue + Offset);
            }
            else
            {
                PriroraAssert.Assert(false);
            }

            return val;
        }

    }

    internal sealed class GainOffsetGenericFunction : GainParameterControlRealGenericFunction, IOffsetsValue<double>
    {
        public GainOffsetGenericFunction(FunctionId functionId)
            : base(0)
        {
            // Uses NoGenericStorage, so the offset value is not snapshot-stored through this
            // function.
            SetFunctions(new KnobGenericAssignerFunction(functionId, DisplayAs.LogarithmicDecibels, keywords, this),
                         new NoGenericStorage(this), new LinkToMasterSlaveGenericGrouping(this));
            GenericAssignerFunction.SetInputValidity(InputValidity.Valid, true);
        }

        protected override void UpdateHardware()
        {
            base.UpdateHardware();

            // Raised after the base update, so subscribers that read Offset get CurrentRealValue
            // at that point.
            OnOffsetChanged();
        }

        private static readonly string[] keywords = new[]
        {
            /* 00 */ "GnOf",
            /* 01 */ "Gain offset",
        };

        #region Implementation of IOffsetsValue<double>

        public double Offset
        {
            get
            {
                return CurrentRealValue.RealValue;
            }
        }

        public event EventHandler OffsetChanged;

        #endregion

        private void OnOffsetChanged()
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            EventHandler h = OffsetChanged;
            if (null != h)
                h(this, EventArgs.Empty);
        }
    }

    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Gn", Justification = "Standard acronym")]
    internal sealed class AchievedGainGenericFunction : GainParameterControlRealGenericFunction
    {
        private static readonly string[] keywords = new[]
        {
            /* 00 */ "AcGn",
            /* 01 */ "Achieved Gain",
        };

        public AchievedGainGenericFunction(FunctionId functionId)
            : base(GetInitialValue())
        {
            SetFunctions(new KnobGenericAssignerFunction(functionId, DisplayAs.LogarithmicDecibels, keywords, this),
                         new NoGenericStorage(this), new LinkToMasterSlaveGenericGrouping(this));
        }

        internal static bool IsOnConsole
        {
            get
            {
                // True when either flag is set, so PretendOnAConsole alone also selects the
                // console initial value.
                return ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole;
            }
        }

        private static double GetInitialValue()
        {
            // Gives 0 off a console and 100 on one, and this becomes the value passed to the base
            // constructor.
            if (!IsOnConsole)
                return 0;

            return 100;
        }
    }

    internal sealed class AnalogueGainGenericFunction : GainParameterControlRealGenericFunction
    {
        private static readonly string[] keywords = new[]
        {
            /* 00 */ "Gain",
            /* 01 */ "Analogue Gain",
        };
        /// <summary>
        /// Step size handed to the offset knob assigner.
        /// </summary>
        private const double StepSize = 0.5;

        public AnalogueGainGenericFunction(FunctionId functionId, AutoSection capability)
            : base(0)
        {
            // The offset assigner shifts this gain by whatever source is later attached through
            // AttachSource.
            SetFunctions(new OffsetKnobGenericAssignerFunction(functionId, DisplayAs.LogarithmicDecibels, keywords, this, StepSize),
                         InflateStorage(capability),
                         CreateGrouping());
        }

        private GenericStorage InflateStorage(AutoSection capability)
        {
            // AutoSection.None means no storage. Any other capability gets offset-aware snapshot
            // storage for that section.
            if (capability == AutoSection.None)
                return new NoGenericStorage(this);

            return new OffsetRealSnapshotStorageGenericStorage(this, capability, false);
        }

        private LinkToMasterSlaveGenericGrouping CreateGrouping()
        {
            return new LinkToMasterSlaveGenericGrouping(this);
        }
    }

    /// <summary>
    /// A shared creation policy gives one bootstrap instance per composition container.
    /// </summary>
    [Export(typeof(IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class GenericControlBootstrap : InitComponentImporter<ICommand>, IServerBootstrapComponent
    {
        private readonly CmdLevel m_GenericControlCmdLevel = new CmdLevel("GenericControl",
                                                                               "Commands related to SolraLor.GenericControl.");
        private GenericControlBootstrap()
        {
            TraceConstruction();
        }

        public void TraceConstruction()
        {
            this.TraceConstructionExtension();
        }

        /// <summary>
        /// The GenericControl level is added to the SolraLor command tree first, and every imported
        /// command is then placed under it.
        /// </summary>
        protected override void HandleImportsSatisfied()
        {
            base.HandleImportsSatisfied();
            SolraLorCmdLevel.AddCmd(m_GenericControlCmdLevel);

            // Each imported command's Cmd is read here and added under the GenericControl level.
            foreach (ICommand cmd in Components)
            {
                m_GenericControlCmdLevel.AddCmd(cmd.Cmd);
            }
        }
    }

    internal abstract class CommandBase : ICommand
    {
        protected CommandBase()
        {
        }

        #region ICommand Members

        /// <summary>
        /// Explicit interface implementation, so Cmd is reached only through an ICommand reference,
        /// and this getter throws NotSupportedException.
        /// </summary>
        CmdBase ICommand.Cmd
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        #endregion
    }
}
