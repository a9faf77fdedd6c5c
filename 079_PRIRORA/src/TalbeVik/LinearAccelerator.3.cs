/*
 * Maps an input range onto an output range through regions, each the polynomial A2·x² + A1·x + A0
 * over its own input interval. The constructor builds a straight middle region and, when
 * startOutput or endOutput is given, a quadratic region over the first or last quarter of the
 * input range that meets the line with the same value and slope. GetOutputValue evaluates the
 * region holding an input, and GetInputValue solves that polynomial backwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace TalbeVik
{
  internal class LinearAccelerator
  {
    /// <summary>
    /// Share of the input range taken by each optional curved region; with inputs 0 to 100, the
    /// start region spans 0 to 25 and the end region 75 to 100.
    /// </summary>
    private const double TransitionFraction = 0.25;
    private double minInput;
    private double maxInput;
    private double minOutput;
    private double maxOutput;
    private readonly List<MappingRegion> regions;
    /// <summary>
    /// NaN for startOutput or endOutput means that end has no curved region, so the line runs to
    /// that corner of the range.
    /// </summary>
    public LinearAccelerator(
        double minInput,
        double maxInput,
        double minOutput,
        double maxOutput,
        double startOutput = double.NaN,
        double endOutput = Double.NaN
    )
    {
      this.MinInput = minInput;
      this.MaxInput = maxInput;
      this.MinOutput = minOutput;
      this.MaxOutput = maxOutput;
      double inputRange = this.MaxInput - this.MinInput;
      bool hasStartRegion = !double.IsNaN(startOutput);
      bool hasEndRegion = !Double.IsNaN(endOutput);
      // These are the ends of the straight middle region: the inner edge of a curved region when
      // one exists, otherwise the range corners.
      double input1 = hasStartRegion ?
          this.MinInput + inputRange * LinearAccelerator.TransitionFraction : this.MinInput;
      double output1 = hasStartRegion ? startOutput : this.MinOutput;
      double input3 = hasEndRegion ? this.MaxInput - inputRange * LinearAccelerator.TransitionFraction : this.MaxInput;
      double output3 = hasEndRegion ? endOutput : this.MaxOutput;
      // Slope of the middle line, also handed to the curved regions so their slope matches it at
      // the joins; with ranges 0 to 100 and startOutput 40 it is (100 - 40) / (100 - 25) = 0.8.
      double num = (output3 - output1) / (input3 - input1);
      this.regions = new List<MappingRegion>();
      // Regions go in input order (start, middle, end), and the lookups take the first region that
      // matches.
      if (hasStartRegion)
        this.regions.Add(LinearAccelerator.CreateStartRegion(this.MinInput, this.MinInput + inputRange * LinearAccelerator.TransitionFraction,
            this.MinOutput, startOutput, num));
      this.regions.Add(new MappingRegion()
      {
        MinInput = input1,
        MaxInput = input3,
        MinOutput = output1,
        MaxOutput = output3,
        A0 = output1 - num * input1,
        A1 = num,
        A2 = 0.0
      });
      if (hasEndRegion)
        this.regions.Add(LinearAccelerator.CreateEndRegion(this.MaxInput - inputRange * LinearAccelerator.TransitionFraction, this.MaxInput,
            endOutput, this.MaxOutput, num));
    }
    public double MinInput
    {
      get
      {
        return this.minInput;
      }

      private set
      {
        this.minInput = value;
      }
    }

    public double MaxInput
    {
      get
      {
        return this.maxInput;
      }

      private set
      {
        this.maxInput = value;
      }
    }

    public double MinOutput
    {
      get
      {
        return this.minOutput;
      }

      private set
      {
        this.minOutput = value;
      }
    }

    public double MaxOutput
    {
      get
      {
        return this.maxOutput;
      }

      private set
      {
        this.maxOutput = value;
      }
    }
    /// <summary>
    /// One piece of the mapping: its coefficients, the input interval it covers, and the output
    /// interval used to find it on reverse lookup.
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

      public double MinOutput
      {
        get
        {
          return this.minOutput;
        }

        set
        {
          this.minOutput = value;
        }
      }

      public double MaxOutput
      {
        get
        {
          return this.maxOutput;
        }

        set
        {
          this.maxOutput = value;
        }
      }

      public double MinInput
      {
        get
        {
          return this.minInput;
        }

        set
        {
          this.minInput = value;
        }
      }

      public double MaxInput
      {
        get
        {
          return this.maxInput;
        }

        set
        {
          this.maxInput = value;
        }
      }

      public double A0
      {
        get
        {
          return this.a0;
        }

        set
        {
          this.a0 = value;
        }
      }

      public double A1
      {
        get
        {
          return this.a1;
        }

        set
        {
          this.a1 = value;
        }
      }

      public double A2
      {
        get
        {
          return this.a2;
        }

        set
        {
          this.a2 = value;
        }
      }
    }

    /// <summary>
    /// In local terms t = x - inputStart this curve is outputStart + slope·t + num2·t², leaving the
    /// start with the line's slope and reaching outputEnd at t = num1; num3 and num4 re-expand it
    /// in x.
    /// </summary>
    private static MappingRegion CreateEndRegion(double inputStart, double inputEnd, double outputStart, double outputEnd, double slope)
    {
      double num1 = inputEnd - inputStart;
      double num2 = ((outputEnd - outputStart) / num1 - slope) / num1;
      double num3 = slope - 2.0 * inputStart * num2;
      double num4 = outputStart - inputStart * (num3 + inputStart * num2);
      return new MappingRegion() { MinInput = inputStart, MaxInput = inputEnd, MinOutput = outputStart, MaxOutput = outputEnd, A0 = num4, A1 = num3, A2 = num2 };
    }
    /// <summary>
    /// With inputs 0 to 25, outputs 0 to 40 and slope 0.8, num3 = 3.2 - 0.8 = 2.4 and num4 = (0.8 -
    /// 1.6) / 25 = -0.032, so 2.4·25 - 0.032·625 = 40 and the slope at input 25 is 2.4 - 1.6 = 0.8.
    /// </summary>
    private static MappingRegion CreateStartRegion(double inputStart, double inputEnd, double outputStart, double outputEnd, double slope)
    {
      double num1 = inputEnd - inputStart;
      double num2 = outputEnd - outputStart;
      double num3 = 2.0 * num2 / num1 - slope;
      double num4 = (slope - num2 / num1) / num1;
      double num5 = num3 - 2.0 * inputStart * num4;
      double num6 = outputStart - inputStart * (num3 - inputStart * num4);
      return new MappingRegion()
      {
        MinInput = inputStart,
        MaxInput = inputEnd,
        MinOutput = outputStart,
        MaxOutput = outputEnd,
        A0 = num6,
        A1 = num5,
        A2 = num4
      };
    }
    public double GetOutputValue(double input)
    {
      PriroraAssert.Assert((this.MinInput <= input));
      PriroraAssert.Assert((input <= this.MaxInput));
      // At a shared boundary the earlier region is taken; both neighbours give the same value
      // there.
      MappingRegion region = this.regions.FirstOrDefault((r => input >= r.MinInput && input <= r.MaxInput));
      double num;
      if (region == null)
      {
        PriroraAssert.Assert(false, "LinearAccelerator.GetOutputValue: Error setting up mapping regions");
        num = this.MinOutput;
      }
      else
        num = region.A2 * input * input + region.A1 * input + region.A0;
      // Results overshooting a bound by less than 0.0001 are snapped onto it to absorb rounding;
      // larger overshoots are returned unchanged.
      if (num > this.MaxOutput && num - this.MaxOutput < 0.0001)
        num = this.MaxOutput;
      if (num < this.MinOutput && this.MinOutput - num < 0.0001)
        num = this.MinOutput;
      return num;
    }
    public double GetInputValue(double output)
    {
      PriroraAssert.Assert((this.MinOutput <= output));
      PriroraAssert.Assert((output <= this.MaxOutput));
      MappingRegion region = this.regions.FirstOrDefault((r => output >= r.MinOutput && output <= r.MaxOutput));
      // A linear region is solved directly; a quadratic one takes the root of A2·x² + A1·x + (A0 -
      // output) = 0 with the plus sign before the square root.
      double num;
      if (region == null)
      {
        PriroraAssert.Assert(false, "LinearAccelerator.GetInputValue: Error setting up mapping regions");
        num = this.MinInput;
      }
      else
        num = region.A2.Equals(0.0) ? (output - region.A0) / region.A1 : (-region.A1 + Math.Sqrt(region.A1 * region.A1 - 4.0 * region.A2 * (region.A0 - output))) / (2.0 * region.A2);
      if (num > this.MaxInput && num - this.MaxInput < 0.0001)
        num = this.MaxInput;
      if (num < this.MinInput && this.MinInput - num < 0.0001)
        num = this.MinInput;
      return num;
    }
  }
}
