/*
 * Picks a law for a prepare event. It returns null unless the args are RealPrepareEventArgs, then
 * tries in order: a forced PositionConverter, the caller's preferred law if it accepts the args,
 * FaderGainLaw for gain faders, and otherwise PositionConverter.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.Laws
{
	public static class LawBuilder
	{
		public static ILaw MakeMeALaw(PrepareEventArgs prepareEventArgs, double maxControlPosition, double minControlPosition = 0.0, double controlEndZonePercentage = 0.25, bool usePositionConverter = false, ILaw preferredLaw = null)
		{
			RealPrepareEventArgs realPrepareEventArgs = prepareEventArgs as RealPrepareEventArgs;
			if (realPrepareEventArgs == null)
			{
				return null;
			}
			if (usePositionConverter)
			{
				return new PositionConverter(realPrepareEventArgs, maxControlPosition, minControlPosition, controlEndZonePercentage);
			}
			// The preferred law is returned as it is, so it keeps the control range it was built
			// with; maxControlPosition and minControlPosition are ignored on this path.
			if (preferredLaw != null && preferredLaw.UseMe(realPrepareEventArgs))
			{
				return preferredLaw;
			}
			if (FaderGainLaw.UseMe(realPrepareEventArgs))
			{
				return new FaderGainLaw(realPrepareEventArgs, maxControlPosition, minControlPosition);
			}
			return new PositionConverter(realPrepareEventArgs, maxControlPosition, minControlPosition, controlEndZonePercentage);
		}
	}
}
