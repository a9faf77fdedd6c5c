/*
 * Maps an input range onto an output range with a piecewise curve. The curve has an optional
 * parabola over the lowest quarter of the input, a straight line in the middle, and an optional
 * parabola over the highest quarter. The constructor builds the pieces once into an ordered list.
 * GetOutputValue evaluates the piece that holds an input, and GetInputValue inverts the piece that
 * holds an output. Each parabola is fitted so its slope equals the line's slope where they join.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace TalbeVik
{
   internal class LinearAccelerator
   {
      #region Constants for Mapping Curves
      /// <summary>
      /// Each curve spans this share of the input range, so with both curves the line covers the
      /// middle half.
      /// </summary>
      private const double _constPercentRegion = 0.25;  //25% of full range used for each acceleration curve


      #endregion

      #region Constructors
      /// <summary>
      /// For Linear Visual Indicator, with additional parameters defining transitions from linear to ease-in/ease-out 
      /// acceleration curve.  This is per UL60601 spec which says slow down value changes at low values and at high
      /// </summary>
      public LinearAccelerator(double minInput, double maxInput, double minOutput, double maxOutput, double curveDownStart = Double.NaN,
         double curveUpEnd = Double.NaN)
      {
         MinInput = minInput;
         MaxInput = maxInput;
         MinOutput = minOutput;
         MaxOutput = maxOutput;

         double regionSize = MaxInput - MinInput;

         bool useBottomCurve = (!double.IsNaN(curveDownStart));
         bool useTopCurve = (!double.IsNaN(curveUpEnd));

         // Without a curve the line reaches the range edge itself; input 0..100 with both curves
         // gives line input 25..75.
         double xMid = useBottomCurve ? MinInput + regionSize * _constPercentRegion : MinInput;
         double xMid2 = useTopCurve ? MaxInput - regionSize * _constPercentRegion : MaxInput;

         double yMid = useBottomCurve ? curveDownStart : MinOutput;
         double yMid2 = useTopCurve ? curveUpEnd : MaxOutput;

         // Example: outputs 0..100 with curveDownStart 20 and curveUpEnd 80 give m = (80 - 20) /
         // (75 - 25) = 1.2.
         double m = (yMid2 - yMid) / (xMid2 - xMid);     // Linear curve slope

         _mappings = new List<Mapping>();

         if (useBottomCurve)
         {
            // Added before the line because lookups take the first mapping whose range contains
            // the value, and neighbours share their boundary point.
            _mappings.Add(CreateBottomCurveMapping(MinInput, MinInput + regionSize * _constPercentRegion, MinOutput, curveDownStart, m));
         }

         _mappings.Add(
            new Mapping
               {
                  MinInput = xMid,
                  MaxInput = xMid2,
                  MinOutput = yMid,
                  MaxOutput = yMid2,
                  A0 = yMid - m * xMid,
                  A1 = m,
                  A2 = 0.0
               });

         if (useTopCurve)
         {
            _mappings.Add(CreateTopCurveMapping(MaxInput - regionSize * _constPercentRegion, MaxInput, curveUpEnd, MaxOutput, m));
         }
      }
      #endregion



      #region Properties
      public double MinInput { get; private set; }
      public double MaxInput { get; private set; }
      public double MinOutput { get; private set; }
      public double MaxOutput { get; private set; }
      #endregion

      #region Private Static Methods
      /// <summary>
      /// Fits f = startY + slope*t + a2*t^2, with t = x - startX, so the curve leaves the line with
      /// its slope and ends at (endX, endY); then expands it into absolute coefficients. Example
      /// 75..100, 80..100, slope 1.2: a2 = (0.8 - 1.2) / 25 = -0.016, so the slope falls to 0.4 at
      /// the top.
      /// </summary>
      private static Mapping CreateTopCurveMapping(double startX, double endX, double startY, double endY, double slope)
      {
         double deltaX = endX - startX;
         //the equation for m(x) is mx = 2 * a2 * x + a1.  The df/dx of the parabola
         double a2 = ((endY - startY) / deltaX - slope) / deltaX;
         double a1 = slope - 2 * startX * a2;
         double a0 = startY - (startX * (a1 + startX * a2));

         return new Mapping
            {
               MinInput = startX,
               MaxInput = endX,
               MinOutput = startY,
               MaxOutput = endY,
               A0 = a0,
               A1 = a1,
               A2 = a2
            };
      }

      /// <summary>
      /// The parabola ends with the line's slope at endX, so its start slope a1 is 2*deltaY/deltaX
      /// - slope; local a0 holds the expanded x coefficient and a the constant, stored crosswise
      /// into A1 and A0. Example 0..25, 0..20, slope 1.2: a1 = 0.4, a2 = 0.016, f(25) = 10 + 10 =
      /// 20.
      /// </summary>
      private static Mapping CreateBottomCurveMapping(double startX, double endX, double startY, double endY, double slope)
      {
         double deltaX = endX - startX;
         //the equation for m(x) is mx = 2 * a2 * x + a1.  The df/dx of the parabola
         double deltaY = endY - startY;
         double a1 = (2 * deltaY) / deltaX - slope;
         double a2 = (slope - deltaY / deltaX) / deltaX;
         double a0 = a1 - 2 * startX * a2;
         double a = startY - startX * (a1 - startX * a2);

         return new Mapping
            {
               MinInput = startX,
               MaxInput = endX,
               MinOutput = startY,
               MaxOutput = endY,
               A0 = a,
               A1 = a0,
               A2 = a2
            };
      }
      #endregion



      #region Public Methods
      public double GetOutputValue(double input)
      {
         PriroraAssert.Assert(MinInput <= input);
         PriroraAssert.Assert(input <= MaxInput);

         // At a shared boundary the earlier piece wins; adjoining pieces give the same value
         // there.
         Mapping mapping = _mappings.FirstOrDefault(mp => input >= mp.MinInput && input <= mp.MaxInput);

         double value;

         // No piece matches only for inputs outside every range, such as NaN; if the assert
         // returns, MinOutput is used.
         if (null == mapping)
         {
            PriroraAssert.Assert(false, "LinearAccelerator.GetOutputValue: Error setting up mapping regions");
            value = MinOutput;
         }
         else
         {
            value = mapping.A2 * input * input + mapping.A1 * input + mapping.A0;
         }

         //round to min and max if the last bit was left off
         if ((value > MaxOutput) && ((value - MaxOutput) < 0.0001))
            value = MaxOutput;
         // Values within 0.0001 beyond a bound are snapped onto it; larger excursions are returned
         // unchanged.
         if ((value < MinOutput) && ((MinOutput - value) < 0.0001))
            value = MinOutput;

         return value;
      }

      public double GetInputValue(double output)
      {
         PriroraAssert.Assert(MinOutput <= output);
         PriroraAssert.Assert(output <= MaxOutput);

         Mapping mapping = _mappings.FirstOrDefault(mp => output >= mp.MinOutput && output <= mp.MaxOutput);

         double value;

         if (null == mapping)
         {
            PriroraAssert.Assert(false, "LinearAccelerator.GetInputValue: Error setting up mapping regions");
            value = MinInput;
         }
         else
         {
            // Zero A2 marks the straight piece, inverted directly. Otherwise the "+" root is
            // taken, which lies on the side of the vertex where the curve rises for either sign of
            // A2. Example: output 20 on the bottom curve (A2 0.016, A1 0.4, A0 0) gives (-0.4 +
            // 1.2) / 0.032 = 25.
            value = (mapping.A2.Equals(0))
                ? (output - mapping.A0) / mapping.A1
                : (-mapping.A1 + Math.Sqrt(mapping.A1 * mapping.A1 - 4 * mapping.A2 * (mapping.A0 - output))) / (2 * mapping.A2);
         }

         //round to min and max if the last bit was left off
         if ((value > MaxInput) && ((value - MaxInput) < 0.0001))
            value = MaxInput;
         if ((value < MinInput) && ((MinInput - value) < 0.0001))
            value = MinInput;

         return value;
      }
      #endregion

      #region Private Data Fields

      /// <summary>
      /// One piece: output = A2*x^2 + A1*x + A0 for x in MinInput..MaxInput; the output bounds
      /// serve the reverse lookup.
      /// </summary>
      private class Mapping
      {        
            public double MinOutput { get; set; }
            public double MaxOutput { get; set; }
            public double MinInput { get; set; }
            public double MaxInput { get; set; }
            public double A0 { get; set; }
            public double A1 { get; set; }
            public double A2 { get; set; }
        }

      /// <summary>
      /// Ordered bottom curve, line, top curve, since lookups take the first match.
      /// </summary>
      private readonly List<Mapping> _mappings;
        #endregion

    }
}
