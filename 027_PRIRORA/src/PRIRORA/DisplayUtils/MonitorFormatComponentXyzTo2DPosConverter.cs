using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{
	/// <summary>
	/// Converter class for converting x, y, z mutli-component coordinates into current 2D mutli component format.
	/// </summary>
	public class MonitorFormatComponentXyzTo2DPosConverter
	{
		/// <summary>
		/// Subtracting the -1 mid value and dividing by 2 maps x from -1..1 onto 0..1.
		/// </summary>
		const double TwoSideOuterDimHalf = 1.0; // size of whole ellipse is 2 by 2
		const double TwoSideMidDimHalf = -1.0;
		const double TwoSideHeightNumerator = 2.0;
		const double TwoSideHeightDenominator = 1.0;

		const double SixHeightNumerator = 1.0;
		const double SixHeightDenominator = 1.0;

		readonly double outerDimFactor;
		readonly double offsetY;
		readonly double offsetX;
		readonly double sectionHeightFactor;

		/// <summary>
		/// Standard constructor
		/// </summary>
		/// <param name="zCollapseXFactor">
		/// Scale applied, together with Z, to the X display position.
		/// </param>
		/// <param name="zCollapseYFactor">Scale applied, together with Z, to the Y display position.</param>
		/// <param name="zCollapseXOffset">
		/// Offset applied, together with Z, to the X display position.
		/// Defaults to half of (1 - zCollapseXFactor) when not specified.
		/// </param>
		/// <param name="zCollapseYOffset">See comments for zCollapseXOffset</param>
		public MonitorFormatComponentXyzTo2DPosConverter(double zCollapseXFactor, double zCollapseYFactor, double? zCollapseXOffset = null, double? zCollapseYOffset = null)
		{
			outerDimFactor = zCollapseXFactor;
			sectionHeightFactor = zCollapseYFactor;
			// Default offset centres the scaled area; for example a factor of 0.6 gives (1 - 0.6)
			// * 0.5 = 0.2.
			offsetX = (zCollapseXOffset == null) ? (TwoSideOuterDimHalf - zCollapseXFactor) * 0.5 : zCollapseXOffset.Value;
			offsetY = (zCollapseYOffset == null) ? (TwoSideOuterDimHalf - zCollapseYFactor) * 0.5 : zCollapseYOffset.Value;
		}


		public static readonly double[] Default2DPosition = { 0.5, 0.5 };

		/// <summary>
		/// Converts a given x, y, z position to a 2D display position.
		/// A Z value of zero returns the plain x, y mapping; otherwise Z scales
		/// the position and offsets.
		/// 
		/// Parameters:
		///   x:
		///     The x coordinate of the multi-component to display.
		/// 
		///   y:
		///     The y coordinate of the multi-component to display.
		/// 
		///   z:
		///     The z coordinate of the multi-component to display.
		/// 
		/// Returns:
		///     The x,y coordinates ready for display contained
		///     within a 2-element double []
		/// </summary>
		public double[] Get2DPosition(double x, double y, double z)
		{
			double xDisplay = ((x - TwoSideMidDimHalf) / TwoSideHeightNumerator);
			double baseHeight = ((y - 0.0 /* FormatBase = (x,0,0) */) / TwoSideHeightDenominator);
			double effectiveHeight = ((z - 0.0 /* FormatBase = (x,0,0) */) / SixHeightDenominator);

			// The exact-zero check keeps ground-level sources unscaled; the scaling below would
			// give a zero point for them.
			if (effectiveHeight.Equals(0.0)) return new double[] { xDisplay, baseHeight };

			// Scale and offset both grow with Z. For example x=1, y=0.5, z=1, factors 0.6 and
			// offsets 0.2 give (0.2+0.6, 0.2+0.3) = (0.8, 0.5).
			double xScaleFactor = (effectiveHeight * outerDimFactor);
			double yScaleFactor = (effectiveHeight * sectionHeightFactor);
			double xOffset = (effectiveHeight * offsetX);
			double yOffset = (effectiveHeight * offsetY);

			double[] point = { ((xOffset) + (xDisplay * xScaleFactor)), ((yOffset) + ((baseHeight) * yScaleFactor)) };
			return point;
		}
	}
}
