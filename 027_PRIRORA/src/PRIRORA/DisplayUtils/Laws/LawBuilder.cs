using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Constants;

namespace PRIRORA.DisplayUtils.Laws
{
	public static class LawBuilder
	{
		/// <summary>
		/// Returns null for non-real prepare events. The choice order is: a forced
		/// PositionConverter, then a still-compatible preferred law, then the fader curve, then a
		/// PositionConverter.
		/// </summary>
		public static ILaw MakeMeALaw(PrepareEventArgs prepareEventArgs, double maxControlPosition, 
            double minControlPosition = 0.0,
            double controlEndZonePercentage = 0.25, 
            bool usePositionConverter = false, 
            ILaw preferredLaw = null)
		{
            // make sure the prepare event is a real prepare event (not an integer or an enum prepare event)
            RealPrepareEventArgs realPrepareEventArgs = prepareEventArgs as RealPrepareEventArgs;
            if (realPrepareEventArgs == null)
                return null;

            // is there a reason to request that a particular one be used?
            if (usePositionConverter)
                return new PositionConverter(realPrepareEventArgs, maxControlPosition, minControlPosition, controlEndZonePercentage);

            // if they provide a preferred law, try it so that the menu need not be replaced (to update the positions).
            if (preferredLaw != null && preferredLaw.UseMe(realPrepareEventArgs))
                return preferredLaw;

            // is the displayed value being powered by a standard log-pot fader response?
            if (FaderGainLaw.UseMe(realPrepareEventArgs))
                return new FaderGainLaw(realPrepareEventArgs, maxControlPosition, minControlPosition);

            // no, so resort to a standard position converter
            return new PositionConverter(realPrepareEventArgs, maxControlPosition, minControlPosition, controlEndZonePercentage);
		}
	}
}
