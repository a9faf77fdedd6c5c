/*
 * Copies selected prepare settings from an event onto an assigner function, then calls
 * PrepareAgain once.
 */
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.NetworkTypes;

// ReSharper disable once CheckNamespace

namespace PRIRORA.AssignerLib
{
	public static class HelperFunctions
	{

		public static void PassOnPrepareData(
			PrepareEventArgs e,
			[NotNull] AssignerFunction func,
			bool passOnLegends = false,
			bool passOnBaseColour = true,
			bool passOnOutputValidity = true,
			bool passOnInputValidity = true
		) {
				if (passOnInputValidity) {
					// Setters pass propagate false so the function is told of the changes once, by
					// PrepareAgain at the end.
					func.SetInputValidity(e.InputValid, propagate: false);
				}
				if (passOnOutputValidity) {
					func.SetOutputValidity(e.OutputValid, propagate: false);
				}
				// Display units are copied whatever the flags say.
				func.SetDisplayUnits(e.DisplayUnits, false);
				if (passOnBaseColour) {
					func.SetBaseColour(e.BaseColour, false);
				}
				if (passOnLegends) {
					// Null legends stay null instead of becoming an empty array.
					func.ReplaceLegends(e.Legends == null ? null : e.Legends.ToArray(), false);
				}
				// now tell the parent that we changed
				func.PrepareAgain();
			}


	}
}
