namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Routing helpers for solo, AFL and PFL buses.
    /// </summary>
    public static class SoloFeedHelpers
    {
        /// <summary>
        /// Given a the value of target solo bus (1/2) and regularity, which source should be
        /// routed the an alt outs (solo 1/2 / afl 1/2/pfl 1/2)
        /// </summary>
        /// <param name="soloBusToFeed">1 or 2</param>
        /// <param name="soloBusRegularity">Set to either perSoloBus/perAflBus/perPflBus to use the other parameter to setermine routing -  otherwise returns [false] </param>
        /// <param name="soloBusRegular">[1][2] Bus to seend to the outs</param>
        /// <returns>True if the switch is to be applied</returns>
        public static bool FeedsSoloBus(this SoloBusToFeed soloBusToFeed, AssignerRegularity soloBusRegularity, int soloBusRegular)
        {
            bool result = false;

            // Off returns true no matter what the regularity is.
            if (soloBusToFeed == SoloBusToFeed.Off)
            {
                result = true;
            }
            else if (soloBusRegularity == AssignerRegularity.PerSoloBus)
            {
                // A match needs both the bus type and the bus number to agree. For example,
                // SoloBus2 with PerSoloBus and 2 gives true, but with 1 gives false.
                result =
                    (soloBusToFeed == SoloBusToFeed.SoloBus1 && soloBusRegular == 1)
                    || (soloBusToFeed == SoloBusToFeed.SoloBus2 && soloBusRegular == 2);
            }
            else if (soloBusRegularity == AssignerRegularity.PerAflBus)
            {
                result =
                    (soloBusToFeed == SoloBusToFeed.AflBus1 && soloBusRegular == 1)
                    || (soloBusToFeed == SoloBusToFeed.AflBus2 && soloBusRegular == 2);
            }
            else if (soloBusRegularity == AssignerRegularity.PerPflBus)
            {
                result =
                    (soloBusToFeed == SoloBusToFeed.PflBus1 && soloBusRegular == 1)
                    || (soloBusToFeed == SoloBusToFeed.PflBus2 && soloBusRegular == 2);
            }
            // Any other regularity falls through to false.
            return result;
        }

        /// <summary>
        /// Gets the solo feed point (Before/After (Fader,Simple EQ,Dyn) Level relative to the bus fader.
        /// For now we only have the two cases; before fade (pre-filter) and after (post filters)
        /// Used to coalesce data regarding where the solo points are when how they should behave when adjusted
        /// </summary>
        public static BusFeedRelativeToFader SoloFeedPointRelativeToFader(this PathMainSoloFeedPoint pathMainSoloFeedPoint)
        {
            switch (pathMainSoloFeedPoint)
            {
                // Only PreFader counts as before the fader; PreToneTbInject is treated as after
                // it.
                case PathMainSoloFeedPoint.PreFader:
                    return BusFeedRelativeToFader.BeforeFader;
                case PathMainSoloFeedPoint.PostAll:
                case PathMainSoloFeedPoint.PreToneTbInject:
                    return BusFeedRelativeToFader.AfterFader;
                // The bus default is not resolved here, so the caller has to look it up.
                case PathMainSoloFeedPoint.UseBusDefault:
                    return BusFeedRelativeToFader.Unknown;
                default:
                    return BusFeedRelativeToFader.Unknown;
            }
        }
    }
}
