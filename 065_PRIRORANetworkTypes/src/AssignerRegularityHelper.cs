namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Text for an <see cref="AssignerRegularity"/> in trace and diagnostic strings.
    /// </summary>
    public static class AssignerRegularityHelper
    {
        /// <summary>
        /// The regularity's member name, e.g. "PerChan".
        /// </summary>
        public static string Label(AssignerRegularity regularity)
        {
            return regularity.ToString();
        }

        /// <summary>
        /// The lowest regular of a regularity: regulars count from 0 (they index arrays sized
        /// Max + 1, as in PathLabelsMonitor).
        /// </summary>
        public static int Min(this AssignerRegularity regularity)
        {
            return 0;
        }

        /// <summary>
        /// The highest regular of a regularity. 065 holds no count of regulars per regularity, so
        /// each is bounded only by the int a <see cref="FunctionId"/> carries its regular in.
        /// </summary>
        public static int Max(AssignerRegularity regularity)
        {
            return int.MaxValue;
        }

        /// <summary>
        /// True for the master regularities, the Per...Master members (PerMaster, PerDspMaster, ...).
        /// </summary>
        public static bool IsMasterRegularity(this AssignerRegularity regularity)
        {
            return regularity.ToString().EndsWith("Master");
        }
    }
}
