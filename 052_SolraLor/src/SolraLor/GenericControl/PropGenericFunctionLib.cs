/*
 * Provides meter display functions. MeterGenericFunction holds an int that picks which output the
 * meter shows, and forwards each set value to its MeterGenericAssignerFunction as NextOutput. The
 * assigner rebuilds its prepare data whenever NextOutput or the overload mode changes. Each
 * rebuild puts exactly one meter source into the data: client domain, base index 0, and the
 * current NextOutput. The assigner ignores every input action, so the meter only displays and
 * never feeds values back. MeterParameterController is a thin int controller over a
 * MeterGenericFunction.
 */
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    internal sealed class MeterGenericAssignerFunction : GenericAssignerFunction
    {
        // ReSharper disable once InconsistentNaming
        private const MeterDomain DEFAULTMeterDomain = MeterDomain.ClientDomain;
        // ReSharper disable once InconsistentNaming
        private const short DEFAULTBaseIndex = 0;
        // ReSharper disable once InconsistentNaming
        private static readonly string[] DEFAULTMeterPropStore = { "Mtr", "Meter" };

        /// <summary>
        /// This is copied into the prepare data on each collation.
        /// </summary>
        private MeterOverloadDisplayMode _meterOverloadDisplayMode;
        /// <summary>
        /// The output index used for the single MeterEntry built in GetSourceInfo.
        /// </summary>
        private int _nextOutput;

        public MeterGenericAssignerFunction(FunctionId id, GenericFunction enclosing)
            : base(id, DisplayAs.Indicator4Message, DEFAULTMeterPropStore, enclosing, DisplayUnits.NineIndicator)
        {
            SetInputValidity(InputValidity.MandatoryInput, true);
        }

        /// <summary>
        /// The output to respond to
        /// </summary>
        public int NextOutput
        {
            get { return _nextOutput; }
            set
            {
                // Setting the same value again skips the prepare, so repeated SetValue calls with
                // one index stay cheap.
                if (_nextOutput == value)
                {
                    return;
                }
                _nextOutput = value;
                PrepareAgain();
            }
        }

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue,
                                                      ValueEventArgs currentUngroupedValue,
                                                      ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            // Every input is ignored and no value is produced, so control moves never change the
            // meter.
            ignoreAction = true;
            return null;
        }

        public MeterOverloadDisplayMode MeterOverloadDisplayMode
        {
            get { return _meterOverloadDisplayMode; }
            set
            {
                // Unlike NextOutput, this prepares again even when the mode is unchanged.
                _meterOverloadDisplayMode = value;
                PrepareAgain();
            }
        }

        private MeterPrepareEventArgs.SourceInfo GetSourceInfo()
        {
            return new MeterPrepareEventArgs.SourceInfo(
                new MeterEntry(DEFAULTMeterDomain, DEFAULTBaseIndex, NextOutput),
                MeterSourceFormattingInfo.FormatUnawareFormattingInfo);
        }
        protected override void CollatePrepareData()
        {
            // PrepareData is created lazily on first collation and then reused.
            if (PrepareData == null)
            {
                PrepareData = new MeterPrepareEventArgs();
            }
            var prepareData = PrepareData as MeterPrepareEventArgs;
            // The list is cleared before adding, so it always holds a single source. For example,
            // after NextOutput changes from 2 to 5 it holds only output 5.
            prepareData.SourceInfoList.Clear();
            prepareData.SourceInfoList.Add(GetSourceInfo());
            prepareData.MeterOverloadDisplayMode = _meterOverloadDisplayMode;
            // The base runs last, after the meter fields are filled in.
            base.CollatePrepareData();
        }
    }

    internal sealed class MeterGenericFunction : ParameterControlIntRealGenericFunction
    {
        public MeterGenericFunction(FunctionId id)
            : base(-1, int.MinValue, int.MaxValue)
        {
            SetFunctions(new MeterGenericAssignerFunction(id, this),
                         new NoGenericStorage(this),
                         new NoGenericGrouping(this));
        }

        public MeterGenericAssignerFunction MeterFunction 
        {
            get
            {
                // This is null when the assigner is some other type.
                return GenericAssignerFunction as MeterGenericAssignerFunction;
            }
        }
        /// <summary>
        /// The value only selects a meter source, so there is no hardware to drive.
        /// </summary>
        protected override void UpdateHardware()
        {
        }

        public override void SetValue(int value)
        {
            // For example, SetValue(3) stores 3 and then sets NextOutput to 3, which prepares the
            // meter for output 3. Calling SetValue(3) again does not prepare again.
            base.SetValue(value);
            MeterFunction.NextOutput = value;
        }
    }

    internal class MeterParameterController : ParameterController<int>
    {
        public MeterParameterController(MeterGenericFunction controlFunction) : base(controlFunction)
        {
        }
    }
}
