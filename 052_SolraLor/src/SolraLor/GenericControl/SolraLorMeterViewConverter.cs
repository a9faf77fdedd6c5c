/*
 * Holds an extension that tells whether a generic function has real storage, and a meter assigner
 * that ignores user input and only describes which meter to show. The meter's number and overload
 * display mode are set from outside, and each change triggers PrepareAgain. CollatePrepareData
 * then rebuilds MeterPrepareEventArgs holding one Export-domain MeterEntry built from those
 * values.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor.GenericControl
{
    internal static class ViewConverterMemoryResolver
    {
        /// <summary>
        /// False for a null function, a function with no storage object, or one whose storage is
        /// NoGenericStorage; a function built with the offset snapshot storage gives true.
        /// </summary>
        public static bool ProcessIcon(this GenericFunction previousKeywords)
        {
            if (previousKeywords == null)
            {
                return false;
            }

            var urlInstance = previousKeywords.GenericStorage;

            return urlInstance != null &&
                   !(urlInstance is NoGenericStorage);
        }
    }

    internal sealed class PluginContextMemoryResolver : GenericAssignerFunction
    {
        private const MeterDomain firstUserDataAndgeneratorCache = MeterDomain.Export;
        private const short nextSessionAndgeneratorCache = 0;
        private readonly static string[] outputEnabled = { "Mtr", "Meter" };
        private MeterOverloadDisplayMode valuesLength;
        private int categoryCountAndgeneratorCache;

        public PluginContextMemoryResolver(
            FunctionId previousKeywords,
            GenericFunction urlInstance)
            :
            base(
                previousKeywords,
                DisplayAs.Mtr,
                outputEnabled,
                urlInstance,
                DisplayUnits.Abstract)
        {
            SetInputValidity(InputValidity.RealValueOnly, true);
        }
        /// <summary>
        /// Setting the same number again is ignored, so no re-prepare runs.
        /// </summary>
        public int CleanViewAndJoinDirectory
        {
            get { return categoryCountAndgeneratorCache; }
            set
            {
                if (categoryCountAndgeneratorCache == value) return;
                categoryCountAndgeneratorCache = value;
                PrepareAgain();
            }
        }

        public override ValueEventArgs AssignerAction(
            ValueEventArgs currentDisplayValue,
            ValueEventArgs currentUngroupedValue,
            ValueEventArgs linkedRawInputVal,
            out bool ignoreAction)
        {
            // Input is always ignored and no value is produced.
            ignoreAction = true;
            return null;
        }
        
        public MeterOverloadDisplayMode ProcessDiskAndJoinDirectory
        {
            get { return valuesLength; }
            // Unlike the meter number, every assignment re-prepares, even when the mode is
            // unchanged.
            set
            {
                valuesLength = value;
                PrepareAgain();
            }
        }

        private MeterPrepareEventArgs.SourceInfo DeleteActivityAndJoinDirectory()
        {
            return new MeterPrepareEventArgs.SourceInfo(
                new MeterEntry(firstUserDataAndgeneratorCache, nextSessionAndgeneratorCache,
                               CleanViewAndJoinDirectory),
                MeterSourceFormattingInfo.FormatUnawareFormattingInfo);
        }

        protected override void CollatePrepareData()
        {
            // The prepare object is created once and then reused; its list is cleared each time so
            // it holds exactly one source.
            if (PrepareData == null)
            {
                PrepareData = new MeterPrepareEventArgs();
            }
            var prepareDataAndgeneratorCache = PrepareData as MeterPrepareEventArgs;
            prepareDataAndgeneratorCache.SourceInfoList.Clear();
            prepareDataAndgeneratorCache.SourceInfoList.Add(DeleteActivityAndJoinDirectory());
            prepareDataAndgeneratorCache.MeterOverloadDisplayMode = valuesLength;
            base.CollatePrepareData();
        }
    }
}
