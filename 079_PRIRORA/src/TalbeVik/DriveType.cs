/*
 * Maps an input range onto an output range with a piecewise curve and inverts that mapping. The
 * constructor builds up to three regions in input order: an optional quadratic over the lowest
 * quarter of the input range, a linear middle part, and an optional quadratic over the highest
 * quarter. Each quadratic meets the linear part with equal value and slope where they join.
 * UpdateOutline evaluates the region holding an input, and ProcessTemplate solves the region
 * holding an output for its input.
 */
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalbeVik
{
    /// <summary>
    /// DriveType
    /// Linear Interpolating and Reverse Linear Interpolating Class with Quadratic bounds regions
    /// ex. (MinInputVoltage, MaxInputVoltage, MinOutputVoltage, MaxOutputVoltage, 1.25, 1.0)
    /// ex rev: ProcessTemplate(1.125)
    /// </summary>
    class DriveType
    {
        #region Variable Definition

        /// <summary>
        /// One piece of the curve: output = A2*x*x + A1*x + A0 over inputs MinInput..MaxInput, with
        /// its end outputs kept for the reverse lookup. A2 is 0 for the linear piece.
        /// </summary>
        private class MappingRegion
        {
            private double minOutput;
            private double maxOutput;
            private double minInput;
            private double maxInput;
            private double a0;
            private double a1;
            private double a2;

            public MappingRegion()
            {
            }

            public double MinOutput
            {
                get { return minOutput; }
                set { minOutput = value; }
            }

            public double MaxOutput
            {
                get { return maxOutput; }
                set { maxOutput = value; }
            }

            public double MinInput
            {
                get { return minInput; }
                set { minInput = value; }
            }

            public double MaxInput
            {
                get { return maxInput; }
                set { maxInput = value; }
            }

            public double A0
            {
                get { return a0; }
                set { a0 = value; }
            }

            public double A1
            {
                get { return a1; }
                set { a1 = value; }
            }

            public double A2
            {
                get { return a2; }
                set { a2 = value; }
            }
        }

        /// <summary>
        /// With both quadratic regions present, the linear part covers the middle half of the input
        /// range.
        /// </summary>
        private const double quadraticRegionFraction = 0.25;        // fraction of input range
        private double minInput;
        private double maxInput;
        private double minOutput;
        private double maxOutput;
        /// <summary>
        /// Filled lower, linear, upper, so at a shared boundary the first-match lookups pick the
        /// earlier piece, and both pieces give the same value there.
        /// </summary>
        private readonly List<MappingRegion> regions;

        #endregion Variable Definition

        #region Constructors

        /// <summary>
        /// Sets up the linear mapping and the optional quadratic regions at its ends.
        /// </summary>
        /// <param name="minInput">Lowest input value</param>
        /// <param name="maxInput">Highest input value</param>
        /// <param name="minOutput">Output at the lowest input</param>
        /// <param name="maxOutput">Output at the highest input</param>
        /// <param name="lowerQuadOutput">Output where the lower quadratic region ends, NaN for none</param>
        /// <param name="upperQuadOutput">Output where the upper quadratic region begins, NaN for none</param>
        public DriveType(double minInput, double maxInput, double minOutput, double maxOutput, double lowerQuadOutput = Double.NaN, double upperQuadOutput = Double.NaN)
        {
            this.MinInput = minInput;
            this.MaxInput = maxInput;
            this.MinOutput = minOutput;
            this.MaxOutput = maxOutput;

            double inputRange = this.MaxInput - this.MinInput;
            bool hasLowerQuad = !Double.IsNaN(lowerQuadOutput);
            bool hasUpperQuad = !Double.IsNaN(upperQuadOutput);

            double MinQuadInput, MaxQuadInput;
            double MinQuadOutput, MaxQuadOutput;

            // Without a lower quadratic the linear part starts at (MinInput, MinOutput); with one
            // it starts a quarter of the way in, at lowerQuadOutput.
            if(hasLowerQuad)
            {
                MinQuadInput = this.MinInput + (inputRange * quadraticRegionFraction);
                MinQuadOutput = lowerQuadOutput;
            }
            else
            {
                MinQuadInput = this.MinInput;
                MinQuadOutput = this.MinOutput;
            }

            if(hasUpperQuad)
            {
                MaxQuadInput = this.MaxInput - (inputRange * quadraticRegionFraction);
                MaxQuadOutput = upperQuadOutput;
            }
            else
            {
                MaxQuadInput = this.MaxInput;
                MaxQuadOutput = this.MaxOutput;
            }

            // Slope of the linear part, also passed to the quadratic builders so they match it at
            // the join. Example: inputs 0..4, outputs 0..7, lowerQuadOutput 1, no upper: the line
            // runs from (1, 1) to (4, 7), slope 2.
            double Dbdx = (MaxQuadOutput - MinQuadOutput) / (MaxQuadInput - MinQuadInput);

            regions = new List<MappingRegion>();
            if(hasLowerQuad)
            {
                // In that example the lower region covers x 0..1, outputs 0..1, and comes out as y
                // = x*x.
                regions.Add(CreateLowerRegion(this.MinInput, this.MinInput + (inputRange * quadraticRegionFraction), this.MinOutput, lowerQuadOutput, Dbdx));
            }
            // Line through (MinQuadInput, MinQuadOutput) with slope Dbdx; in the example A0 = 1 -
            // 2*1 = -1, A1 = 2.
            regions.Add(new MappingRegion()
            {
                MinInput = MinQuadInput,
                MaxInput = MaxQuadInput,
                MinOutput = MinQuadOutput,
                MaxOutput = MaxQuadOutput,
                A0 = MinQuadOutput - (Dbdx * MinQuadInput),
                A1 = Dbdx,
                A2 = 0.0
            });
            if(hasUpperQuad)
            {
                // Example: inputs 0..4, outputs 0..7, upperQuadOutput 6, no lower: slope 6/3 = 2,
                // and this region over x 3..4 becomes y = -x*x + 8x - 9.
                regions.Add(CreateUpperRegion(this.MaxInput - (inputRange * quadraticRegionFraction), this.MaxInput, upperQuadOutput, this.MaxOutput, Dbdx));
            }
        }

        #endregion Constructors

        #region Properties

        public double MinInput
        {
            get { return minInput; }
            private set { minInput = value; }
        }

        public double MaxInput
        {
            get { return maxInput; }
            private set { maxInput = value; }
        }

        public double MinOutput
        {
            get { return minOutput; }
            private set { minOutput = value; }
        }

        public double MaxOutput
        {
            get { return maxOutput; }
            private set { maxOutput = value; }
        }

        #endregion Properties

        #region Private Methods

        /// <summary>
        /// Uses y = y0 + slope*u + EE*u*u with u = x - x0, so the curve leaves (x0, y0) at the
        /// linear slope and EE makes it reach y1 at x1; JJ and II expand it to coefficients in x.
        /// With x0 3, x1 4, y0 6, y1 7, slope 2: EE = -1, JJ = 8, II = -9.
        /// </summary>
        private static MappingRegion CreateUpperRegion(double x0, double x1, double y0, double y1, double slope)
        {
            double WW = x1 - x0;
            double HH = (y1 - y0) / WW - slope;
            double EE = HH / WW;
            double JJ = slope - (2 * x0 * EE);
            double II = y0 - x0 * (JJ + x0 * EE);
            return new MappingRegion()
            {
                MinInput = x0,
                MaxInput = x1,
                MinOutput = y0,
                MaxOutput = y1,
                A0 = II,
                A1 = JJ,
                A2 = EE
            };
        }

        /// <summary>
        /// Uses y = y0 + GG*u + FF*u*u with u = x - x0, chosen to reach y1 at x1 with the linear
        /// slope there; JJ and II expand it to coefficients in x. With x0 0, x1 1, y0 0, y1 1,
        /// slope 2: GG = 0, FF = 1, giving y = x*x.
        /// </summary>
        private static MappingRegion CreateLowerRegion(double x0, double x1, double y0, double y1, double slope)
        {
            double WW = x1 - x0;
            double HH = y1 - y0;
            double GG = (2 * HH / WW) - slope;
            double FF = (slope - (HH / WW)) / WW;
            double JJ = GG - (2 * x0 * FF);
            double II = y0 - x0 * (GG - x0 * FF);
            return new MappingRegion()
            {
                MinInput = x0,
                MaxInput = x1,
                MinOutput = y0,
                MaxOutput = y1,
                A0 = II,
                A1 = JJ,
                A2 = FF
            };
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Maps an input value to its output value.
        /// </summary>
        /// <param name="x">Input value</param>
        /// <returns>Output value</returns>
        public double UpdateOutline(double x)
        {
            PriroraAssert.Assert(this.MinInput <= x);
            PriroraAssert.Assert(x <= this.MaxInput);

            // In the lower example, x 0.5 falls in the lower region and yields 0.25.
            MappingRegion region = regions.FirstOrDefault(r => x >= r.MinInput && x <= r.MaxInput);
            double Y;

            if(null == region)
            {
                PriroraAssert.Assert(false, "LinearAccelerator.GetOutputValue: Error setting up mapping regions");
                Y = this.MinOutput;
            }
            else
            {
                // Quadratic Y = A2 * x * x + A1 * x + A0;
                Y = region.A2 * x * x + region.A1 * x + region.A0;
            }

            // Overshoot of under 0.0001 past either bound is snapped onto it; larger excursions
            // are returned unchanged.
            if(Y > this.MaxOutput && Y - this.MaxOutput < 0.0001)
            {
                Y = this.MaxOutput;
            }

            if(Y < this.MinOutput && this.MinOutput - Y < 0.0001)
            {
                Y = this.MinOutput;
            }

            return Y;
        }

        /// <summary>
        /// Maps an output value back to its input value.
        /// </summary>
        /// <param name="y">Output value</param>
        /// <returns>Input value</returns>
        public double ProcessTemplate(double y)
        {
            PriroraAssert.Assert(this.MinOutput <= y);
            PriroraAssert.Assert(y <= this.MaxOutput);

            // Chosen by the output span stored for each region, not by input.
            MappingRegion region = regions.FirstOrDefault(r => y >= r.MinOutput && y <= r.MaxOutput);
            double X;

            if(null == region)
            {
                PriroraAssert.Assert(false, "LinearAccelerator.GetInputValue: Error setting up mapping regions");
                X = this.MinInput;
            }
            else
            {
                // The linear region stores A2 as exactly 0, so it is inverted as x = (y - A0) /
                // A1.
                if(region.A2.Equals(0.0))
                {
                    X = (y - region.A0) / region.A1;
                }
                else
                {
                    // Quadratic formula on A2*x*x + A1*x + (A0 - y) = 0 with the +sqrt root. Lower
                    // example: y 0.25 gives sqrt(1) / 2 = 0.5. Upper example: y 6 gives (-8 + 2) /
                    // -2 = 3.
                    X = ((0.0 - region.A1) + Math.Sqrt((region.A1 * region.A1) - 4.0 * region.A2 * (region.A0 - y))) / (2.0 * region.A2);
                }
            }

            // Same 0.0001 snapping as the forward mapping, on the input bounds.
            if(X > this.MaxInput && X - this.MaxInput < 0.0001)
            {
                X = this.MaxInput;
            }

            if(X < this.MinInput && this.MinInput - X < 0.0001)
            {
                X = this.MinInput;
            }

            return X;
        }

        #endregion Public Methods
    }
}
