/*
 * Turns a meter's prepare data into bars for display, each bar holding a label and the meter
 * entries it shows. ProcessPrepareData checks the data type. It then either gives each source its
 * own bar or, when sources outnumber bars, splits them by Z position into a main and a secondary
 * set and groups each set by position into one, two, four or six bars. The grouping methods build
 * new SingleMeterBarInfo objects and fill them through their MeterEntries lists. Neither output is
 * left null: an empty list is returned when nothing was built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DisplayUtils
{
	public static class MeterFormatConverter
	{
		//
		// Summary:
		//     Type of bar information for multi-components.
		public class SingleMeterBarInfo
		{
			//
			// Summary:
			//     MultiComponent bar label.
			private string name;

			//
			// Summary:
			//     Meter entries monitored by SingleBarInformation.
			private readonly List<MeterEntry> meterEntries = new List<MeterEntry>();

			//
			// Summary:
			//     Standard contructor
			public SingleMeterBarInfo()
			{
			}

			//
			// Summary:
			//     Gets bar label.
			public string Label
			{
				get
				{
					return name;
				}
				set
				{
					name = value;
				}
			}

			//
			// Summary:
			//     Gets the MeterEntry List of the bar.
			public List<MeterEntry> MeterEntries
			{
				// There is no setter and the same list comes back each time, so the grouping
				// methods fill a bar by adding to it directly.
				get
				{
					return meterEntries;
				}
			}
		}

		/// <summary>
		/// Example: 10 sources, maxDisplayBars 6 and maxSecondaryDisplayBars 2 send sources with
		/// ZPos above 0 to the secondary set and the rest to the main set, each grouped to fit its
		/// own limit.
		/// </summary>
		public static void ProcessPrepareData(PrepareEventArgs prepareEventArgs, int maxDisplayBars, int maxSecondaryDisplayBars,
			out List<SingleMeterBarInfo> displayBars, out List<SingleMeterBarInfo> secondaryDisplayBars)
		{
			// Starting from null lets the closing checks replace any output that no branch
			// produced with an empty list.
			displayBars = secondaryDisplayBars = null;
			MeterPrepareEventArgs meterPrepareEventArgs = prepareEventArgs as MeterPrepareEventArgs;
			if (meterPrepareEventArgs == null)
			{
				// If the assert returns, both outputs end up as empty lists.
				PriroraAssert.Assert(false, "MeterFormatConverter.ProcessPrepareData given invalid prepare data of type " + prepareEventArgs.GetType());
			}
			else
			{
				List<MeterPrepareEventArgs.SourceInfo> sourceInfo = meterPrepareEventArgs.SourceInfoList;
				// When every source fits, the secondary list stays empty even if secondary bars
				// are allowed.
				if (sourceInfo.Count <= maxDisplayBars)
					displayBars = OneBarPerSource(sourceInfo);
				else if (maxSecondaryDisplayBars > 0)
				{
					List<MeterPrepareEventArgs.SourceInfo> displaySourceInfo = new List<MeterPrepareEventArgs.SourceInfo>();
					List<MeterPrepareEventArgs.SourceInfo> secondarySourceInfo = new List<MeterPrepareEventArgs.SourceInfo>();
					foreach (MeterPrepareEventArgs.SourceInfo s in sourceInfo)
					{
						// Only a ZPos above 0 goes to the secondary set, so ZPos 0 stays on the
						// main display.
						if (s.FormattingInfo.ZPos > 0f)
							secondarySourceInfo.Add(s);
						else
							displaySourceInfo.Add(s);
					}

					displayBars = GroupSourceInfo(displaySourceInfo, maxDisplayBars, false);
					// includeHandle true gives these bars their alternate labels ("T", "Lt", "Ltf"
					// and so on) and rules out the six-bar layout, so at most four secondary bars
					// are built.
					secondaryDisplayBars = GroupSourceInfo(secondarySourceInfo, maxSecondaryDisplayBars, true);
				}
				else
					displayBars = GroupSourceInfo(sourceInfo, maxDisplayBars, false);
			}

			if (displayBars == null)
				displayBars = new List<SingleMeterBarInfo>();
			if (secondaryDisplayBars == null)
				secondaryDisplayBars = new List<SingleMeterBarInfo>();
		}

		/// <summary>
		/// Passing 0 secondary bars makes overflowing sources group onto the main bars, and the
		/// second output is discarded.
		/// </summary>
		public static List<SingleMeterBarInfo> ProcessPrepareData(int maxDisplayBars, PrepareEventArgs prepareEventArgs)
		{
			List<SingleMeterBarInfo> displayBars, unused;
			MeterFormatConverter.ProcessPrepareData(prepareEventArgs, maxDisplayBars, 0, out displayBars, out unused);
			return displayBars;
		}

		/// <summary>
		/// Picks the largest layout the limit allows: 5 gives four bars, 3 gives two, and 0 or 1
		/// gives one. With includeHandle set, a limit of 6 or more also gives four bars.
		/// </summary>
		private static List<SingleMeterBarInfo> GroupSourceInfo(List<MeterPrepareEventArgs.SourceInfo> sourceInfo, int maxDisplayBars, bool includeHandle = false)
		{
			List<SingleMeterBarInfo> returnValue;
			if (sourceInfo.Count <= maxDisplayBars)
				returnValue = OneBarPerSource(sourceInfo);
			else if (maxDisplayBars >= 6 && !includeHandle)
				returnValue = GroupIntoSixBars(sourceInfo);
			else if (maxDisplayBars >= 4)
				returnValue = GroupIntoFourBars(sourceInfo, includeHandle);
			else if (maxDisplayBars >= 2)
				returnValue = GroupIntoTwoBars(sourceInfo, includeHandle);
			else
				returnValue = GroupIntoOneBar(sourceInfo, includeHandle);
			return returnValue;
		}

		private static List<SingleMeterBarInfo> OneBarPerSource(List<MeterPrepareEventArgs.SourceInfo> sourceInfo)
		{
			List<SingleMeterBarInfo> returnValue = new List<SingleMeterBarInfo>();
			foreach (MeterPrepareEventArgs.SourceInfo si in sourceInfo)
			{
				SingleMeterBarInfo smbi = new SingleMeterBarInfo { Label = si.FormattingInfo.Label };
				smbi.MeterEntries.Add(si.MeterEntry);
				returnValue.Add(smbi);
			}
			return returnValue;
		}

		// maxDisplayBars < 2
		private static List<SingleMeterBarInfo> GroupIntoOneBar(List<MeterPrepareEventArgs.SourceInfo> sourceInfo, bool includeHandle = false)
		{
			// An empty source list still yields one bar, with no entries.
			SingleMeterBarInfo smbi = new SingleMeterBarInfo { Label = includeHandle ? "T" : String.Empty };
			foreach (MeterPrepareEventArgs.SourceInfo si in sourceInfo) { smbi.MeterEntries.Add(si.MeterEntry); }
			return new List<SingleMeterBarInfo> { smbi };
		}

		// maxDisplayBars 2 or 3
		private static List<SingleMeterBarInfo> GroupIntoTwoBars(List<MeterPrepareEventArgs.SourceInfo> sourceInfo, bool includeHandle = false)
		{
			List<SingleMeterBarInfo> retVal = new List<SingleMeterBarInfo>();
			SingleMeterBarInfo left = new SingleMeterBarInfo { Label = includeHandle ? "Lt" : "L" };
			retVal.Add(left);
			SingleMeterBarInfo right = new SingleMeterBarInfo { Label = includeHandle ? "Rt" : "R" };
			retVal.Add(right);
			foreach (MeterPrepareEventArgs.SourceInfo si in sourceInfo)
			{
				// An XPos of exactly 0 passes both tests, so a centred source is added to both the
				// left and the right bar.
				if (si.FormattingInfo.XPos <= 0f) { left.MeterEntries.Add(si.MeterEntry); }
				if (si.FormattingInfo.XPos >= 0f) { right.MeterEntries.Add(si.MeterEntry); }
			}

			return retVal;
		}

		// maxDisplayBars >= 4
		private static List<SingleMeterBarInfo> GroupIntoFourBars(List<MeterPrepareEventArgs.SourceInfo> sourceInfo, bool includeHandle = false)
		{
			List<SingleMeterBarInfo> retVal = new List<SingleMeterBarInfo>();
			SingleMeterBarInfo leftTopFront = new SingleMeterBarInfo { Label = includeHandle ? "Ltf" : "L" };
			retVal.Add(leftTopFront);
			SingleMeterBarInfo rightTopFront = new SingleMeterBarInfo { Label = includeHandle ? "Rtf" : "R" };
			retVal.Add(rightTopFront);
			SingleMeterBarInfo leftTopRear = new SingleMeterBarInfo { Label = includeHandle ? "Ltr" : "Ls" };
			retVal.Add(leftTopRear);
			SingleMeterBarInfo rightTopRear = new SingleMeterBarInfo { Label = includeHandle ? "Rtr" : "Rs" };
			retVal.Add(rightTopRear);
			foreach (MeterPrepareEventArgs.SourceInfo si in sourceInfo)
			{
				MeterSourceFormattingInfo fi = si.FormattingInfo;
				// Only a YPos of exactly 0 counts as front, and any other value goes to the rear
				// pair. All four bars are returned even when some stay empty.
				bool isTopHalf = fi.YPos == 0f;
				if (fi.XPos <= 0f) { (isTopHalf ? leftTopFront : leftTopRear).MeterEntries.Add(si.MeterEntry); }
				if (fi.XPos >= 0f) { (isTopHalf ? rightTopFront : rightTopRear).MeterEntries.Add(si.MeterEntry); }
			}

			return retVal;
		}

		// maxDisplayBars >= 6
		private static List<SingleMeterBarInfo> GroupIntoSixBars(List<MeterPrepareEventArgs.SourceInfo> sourceInfo)
		{
			List<SingleMeterBarInfo> retVal = new List<SingleMeterBarInfo>();
			SingleMeterBarInfo left = new SingleMeterBarInfo { Label = "L" };
			retVal.Add(left);
			SingleMeterBarInfo right = new SingleMeterBarInfo { Label = "R" };
			retVal.Add(right);
			SingleMeterBarInfo center = new SingleMeterBarInfo { Label = "C" };
			retVal.Add(center);
			SingleMeterBarInfo lfe = new SingleMeterBarInfo { Label = "LF" };
			retVal.Add(lfe);
			SingleMeterBarInfo leftRear = new SingleMeterBarInfo { Label = "Ls" };
			retVal.Add(leftRear);
			SingleMeterBarInfo rightRear = new SingleMeterBarInfo { Label = "Rs" };
			retVal.Add(rightRear);
			foreach (MeterPrepareEventArgs.SourceInfo si in sourceInfo)
			{
				MeterSourceFormattingInfo fi = si.FormattingInfo;
				// Component types other than Sub (LFE) and Xyz are dropped and reach no bar.
				if (fi.ComponentType == FormatComponentType.Sub) { lfe.MeterEntries.Add(si.MeterEntry); }
				else if (fi.ComponentType == FormatComponentType.Xyz)
				{
					// Here the front split is strict, so XPos 0 reaches only the centre bar.
					// Behind, XPos 0 goes to both rear bars.
					if (fi.YPos == 0f)
					{
						if (fi.XPos < 0f) { left.MeterEntries.Add(si.MeterEntry); }
						else if (fi.XPos > 0f) { right.MeterEntries.Add(si.MeterEntry); }
						else { center.MeterEntries.Add(si.MeterEntry); }
					}
					else
					{
						if (fi.XPos <= 0f) { leftRear.MeterEntries.Add(si.MeterEntry); }
						if (fi.XPos >= 0f) { rightRear.MeterEntries.Add(si.MeterEntry); }
					}
				}
			}

			return retVal;
		}
	}
}
