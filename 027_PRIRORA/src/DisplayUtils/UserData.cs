namespace DisplayUtils
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Linq;
  using System.Text;
  using System.Text.RegularExpressions;

  using PRIRORA.DisplayUtils;
  using PRIRORA.NetworkTypes;
  using PRIRORA.NetworkTypes.Constants;
  using PRIRORA.Severity;

  /// <summary>A class to convert the UserData parameters of RealValueEventArgs into an equivalent value.</summary>
  internal static class RealValueEventArgsParseHelper
  {
    static SeverityTraceSource displayHelperTrace = new SeverityTraceSource("RealValueEventArgsParseHelper", true);

    /// <summary>Use travelPath and DisplayAs to populate the RealValueEvent object with a suitable RealValue</summary>
    /// <param name="travelPath">The incoming text that represents the value.</param>
    /// <param name="position">Supplies the DisplayAs, DisplayUnits, TravelMin/Max and ScaledMin/Max values.</param>
    /// <param name="prediction">Is the newly constructed RealValueEventArgs object.</param>
    /// <returns>True if all goes well, or false on error.</returns>
    internal static bool TryParseRealValue(this String travelPath, RealPrepareEventArgs position, out RealValueEventArgs prediction)
    {
      // Callers see null whenever this method returns false.
      prediction = null;
      double? bits = null;
      // Only frequency parsing changes this; "10k" yields 10 × 1e3 = 10000.
      double adjust = 1.0; // Multiplier applied to the parsed number.

      switch (position.DisplayAs)
      {
        case DisplayAs.Pan:
          {
            if (!TryParsePercentage(travelPath, -1.0, 1.0, out bits)) return false;
            break;
          }

        case DisplayAs.FrontRear:
          {
            if (!TryParsePercentage(travelPath, 0.0, 1.0, out bits)) return false;
            break;
          }

        case DisplayAs.Ratio:
          {
            if (!TryParseRatio(travelPath, out bits)) return false;
            break;
          }

        case DisplayAs.Frequency:
          {
            if (!travelPath.TryParseFrequency(position, out bits, ref adjust)) return false;
            break;
          }

        case DisplayAs.Decibels:
          {
            // "Off" on a decibel control maps to -10000, far below the -85 threshold that the
            // display treats as "Off".
            if (string.Equals(travelPath, "Off", StringComparison.OrdinalIgnoreCase))
            {
              bits = -10000;
            }

            break;
          }
      }

      // Infinity text is only tried when no DisplayAs-specific parser produced a value.
      if (!bits.HasValue)
      {
        bool pseudoInfinite = position.DisplayAs == DisplayAs.CompressorRatio;
        if (double.IsPositiveInfinity(position.TravelMax) || (pseudoInfinite && position.TravelMax > 1e11))
        {
          bits = ParseInfinity(double.PositiveInfinity, travelPath);
          if (pseudoInfinite && bits.HasValue)
          {
            bits = 1e12;
          }
        }

        // The lower limit is only tried when the upper limit did not already match.
        if (!bits.HasValue && (double.IsNegativeInfinity(position.TravelMin) || (pseudoInfinite && position.TravelMin < -1e11)))
        {
          bits = ParseInfinity(double.NegativeInfinity, travelPath);
          if (pseudoInfinite && bits.HasValue)
          {
            bits = -1e12;
          }
        }
      }

      if (!bits.HasValue)
      {
        // Keeps digits, the culture's decimal separator and minus signs only, so "-3.5 dB" becomes
        // "-3.5"; an empty or badly formed remainder throws FormatException.
        string userDataScalar = Regex.Replace(travelPath,     // strip out anything that is not part of a number
                                              "[^" + Regex.Escape(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator) + "0-9-]",
                                              string.Empty);
        try
        {
          bits = Convert.ToDouble(userDataScalar) * adjust;
        }
        catch (FormatException)
        {
          return false;
        }
      }

      double factory;
      // The parsed display value is converted back to the device value for the current
      // DisplayUnits; a failed conversion leaves prediction null.
      if (bits.HasValue && DisplayAsUnitsConverterExtensions.GetFunctionValue(position.DisplayAs, bits.Value, position.DisplayUnits, out factory))
      {
        prediction = new RealValueEventArgs(factory);
      }

      return !(prediction == null);
    }

    /// <summary>Helper method to recognise text at +/-Infinity</summary>
    /// <param name="incoming">An incoming double value</param>
    /// <param name="optionsPosition">The incoming text</param>
    /// <returns>The incoming value if the text starts with its name; otherwise null.</returns>
    static double? ParseInfinity(Double incoming, String optionsPosition)
    {
      // Relies on the current culture's infinity symbol, which is "Infinity" or "-Infinity" in
      // invariant culture.
      String named = incoming.ToString(); // "Infinity" or "-Infinity";
      if (optionsPosition.StartsWith(named, StringComparison.InvariantCultureIgnoreCase))
      {
        return incoming; // No conversion required
      }

      return null;
    }

    static bool TryParsePercentage(string to, double valMin, double valMax, out double? value)
    {
      value = null;
      // Only the part before '/' is read, so "L30/70R" parses as 30.
      int messageStart = to.IndexOf('/');
      var withoutSuffix = messageStart == -1 ? to : to.Substring(0, messageStart);

      // Minus signs are dropped here as well, so only the magnitude counts.
      string removeSquiggles = Regex.Replace(withoutSuffix, "[^.0-9]", string.Empty);

      try
      {
        double packets = double.Parse(removeSquiggles);
        // Runs from valMax at 0% down to valMin at 100%. For Pan (-1..1), 30 gives 1 + (-2 × 0.3)
        // = 0.4.
        value = valMax + ((valMin - valMax) * (packets / 100.0));
      }
      catch (FormatException)
      {
        return false;
      }

      return true;
    }

    static bool TryParseRatio(string model, out double? value)
    {
      value = null;
      int colonSeparator = model.IndexOf(':');
      // Returning true with a null value lets the caller fall back to plain numeric parsing.
      if (colonSeparator == -1)
      {
        return true;
      }

      string leftValue = model.Substring(0, colonSeparator);
      string rightValue = model.Remove(0, colonSeparator + 1);
      try
      {
        double left = double.Parse(leftValue);
        double right = double.Parse(rightValue);
        // Inverse of RatioDisplayString. "30:70" gives 100 × 70 / 100 = 70; "0:0" divides by zero
        // and gives NaN rather than an exception.
        value = 100.0 * right / (left + right);
      }
      catch (FormatException)
      {
        return false;
      }

      return true;
    }

    /// <summary>Deal with "Off" and with values given in kHz</summary>
    /// <param name="travelPath">The incoming text</param>
    /// <param name="position">Limits on the RealValueEventArgs value used to determine if Off values can be mapped to +/- Infinity</param>
    /// <param name="prediction">Resultant value, or null if the text still has to be parsed as a number</param>
    /// <param name="adjust">Multiplier to apply to the parsed number.</param>
    /// <returns>False if "Off" cannot be mapped to a value.</returns>
    static bool TryParseFrequency(this string travelPath, RealPrepareEventArgs position, out double? prediction, ref double adjust)
    {
      // Off
      if (string.Equals(travelPath, "Off", StringComparison.OrdinalIgnoreCase))
      {
        // "Off" maps to whichever travel limit lies outside the scaled range, with the lower end
        // tried first.
        if (position.TravelMin < position.ScaledMin)
        {
          prediction = position.TravelMin;
        }
        else
        {
          if (position.TravelMax > position.ScaledMax)
          {
            prediction = position.TravelMax;
          }
          else
          {
            prediction = null;
            return false; // Range error.
          }
        }
      }
      else
      {
        // Any 'k' anywhere in the text, in either case, scales the number by 1000.
        if (travelPath.ToLower().Contains("k"))
        {
          adjust = 1e3;
        }

        prediction = null;
      }

      return true;
    }
  }

  /// <summary>
  ///   <para>This class maps between device values and display values.</para>
  ///   <para>A piecewise quadratic function interpolates between the points. The lower and upper quarters of the input range may bend towards
  /// the given middle values; the rest is linear. The inverse is solved directly from the quadratic.</para>
  /// </summary>
  internal class PiecewiseAudioFormatConversion
  {
    /// <summary>The part of the input range taken by each curved end.</summary>
    const double middle_c = 0.25;

    /// <summary>Each variant is a quadratic equation for one part of the input range.</summary>
    readonly List<Variant> functionVar;

    /// <summary>Minimum input value</summary>
    double minInput = 0;

    /// <summary>Maximum input value</summary>
    double maxInput = 0;

    /// <summary>Minimum output value</summary>
    double minOutput = 0;

    /// <summary>Maximum output value</summary>
    double maxOutput = 0;

    /// <summary>Initializes a new instance of the <see cref="PiecewiseAudioFormatConversion"/> class.</summary>
    public PiecewiseAudioFormatConversion(double inDown, double inUp, double outDown, double outUp, double mid_down = double.NaN, double mid_up = double.NaN)
    {
      // The four limits are set before the curve segments are built, because the segments read
      // them.
      MinInput = inDown;
      MaxInput = inUp;
      MinOutput = outDown;
      MaxOutput = outUp;

      double inRange = MaxInput - MinInput;

      bool userInputLow = double.IsNaN(mid_down) == false;
      bool userInputHigh = double.IsNaN(mid_up) == false;

      double extendedMin;
      double extendedMax;
      double extendedOutMin;

      if (userInputLow)
      {
        // A curved lower end takes the first quarter of the input range and must reach mid_down
        // where it ends. With input 0..100 it ends at 25.
        extendedMin = MinInput + (inRange * middle_c);
        extendedOutMin = mid_down;
      }
      else
      {
        extendedMin = MinInput;
        extendedOutMin = MinOutput;
      }

      double extendedOutMax;
      if (userInputHigh)
      {
        extendedMax = MaxInput - (inRange * middle_c);
        extendedOutMax = mid_up;
      }
      else
      {
        extendedMax = MaxInput;
        extendedOutMax = MaxOutput;
      }

      // Both curved ends meet the linear middle with this slope, so the whole curve has no
      // corners.
      double extendedSlope = (extendedOutMax - extendedOutMin) / (extendedMax - extendedMin);

      this.functionVar = new List<Variant>();

      if (userInputLow)
      {
        // The order is lower, middle, upper. ToOutput and ToInput take the first segment
        // containing the value, so a shared boundary belongs to the earlier segment.
        this.functionVar.Add(LowerVariant(MinInput, MinInput + (inRange * middle_c), MinOutput, mid_down, extendedSlope));
      }

      this.functionVar.Add(new Variant()
      {
        MinInput = extendedMin,
        MaxInput = extendedMax,
        MinOutput = extendedOutMin,
        MaxOutput = extendedOutMax,
        A0 = extendedOutMin - (extendedSlope * extendedMin),
        A1 = extendedSlope,
        A2 = 0
      });

      if (userInputHigh)
      {
        this.functionVar.Add(UpperVariant(MaxInput - (inRange * middle_c), MaxInput, mid_up, MaxOutput, extendedSlope));
      }
    }

    public Double MinInput
    {
      get { return minInput; }
      private set
      {
        minInput = value;
      }
    }

    public Double MaxInput
    {
      get { return maxInput; }
      private set
      {
        maxInput = value;
      }
    }

    public Double MinOutput
    {
      get { return minOutput; }
      private set
      {
        minOutput = value;
      }
    }

    public Double MaxOutput
    {
      get { return maxOutput; }
      private set
      {
        maxOutput = value;
      }
    }

    #region Helpers

    // The slope at inDown equals the given slope.
    static Variant UpperVariant(Double inDown, Double inUp, Double outDown, Double outUp, Double slope)
    {
      Double getA = inUp - inDown;
      Double getB = outUp - outDown;

      // The quadratic coefficient makes the average slope over the segment equal (outUp - outDown)
      // / (inUp - inDown) while the slope at inDown matches the given slope.
      Double derivative = ((getB / getA) - slope) / getA;

      Double acceleration = slope - 2.0 * inDown * derivative;

      Double constant = outDown - inDown * (acceleration + inDown * derivative);

      return new Variant()
      {
        MinInput = inDown,
        MaxInput = inUp,
        MinOutput = outDown,
        MaxOutput = outUp,
        A0 = constant,
        A1 = acceleration,
        A2 = derivative
      };
    }

    // The slope at inUp equals the given slope.
    static Variant LowerVariant(Double inDown, Double inUp, Double outDown, Double outUp, Double slope)
    {
      Double getA = inUp - inDown;
      Double getB = outUp - outDown;

      // For a quadratic the mean of the two end slopes equals the average slope, so the start
      // slope is 2 × average - slope.
      Double startSlope = 2.0 * getB / getA - slope;

      Double derivative = (slope - getB / getA) / getA;

      Double acceleration = startSlope - 2.0 * inDown * derivative;

      Double constant = outDown - inDown * (startSlope - inDown * derivative);

      return new Variant()
      {
        MinInput = inDown,
        MaxInput = inUp,
        MinOutput = outDown,
        MaxOutput = outUp,
        A0 = constant,
        A1 = acceleration,
        A2 = derivative
      };
    }

    public Double ToOutput(Double selected)
    {
      // If no segment contains the input, for example one outside the input range, the result is
      // MinOutput.
      Variant variant = functionVar.FirstOrDefault(selected_v =>
       {
         return selected >= selected_v.MinInput && selected <= selected_v.MaxInput;
       });

      Double element;

      if (variant == null)
      {
        element = MinOutput;
      }
      else
      {
        element = variant.A2 * selected * selected + variant.A1 * selected + variant.A0;
      }

      // do some detection near edges to eliminate numerical errors
      if (element > MaxOutput && element - MaxOutput < 0.0001)
      {
        element = MaxOutput;
      }

      if (element < MinOutput && MinOutput - element < 0.0001)
      {
        element = MinOutput;
      }

      return element;
    }

    public Double ToInput(double selected)
    {
      Variant variant = functionVar.FirstOrDefault(selected_v =>
       {
         // Segments are matched by their output range, which assumes the outputs rise with the
         // inputs; a falling curve matches nothing and gives MinInput.
         return selected >= selected_v.MinOutput && selected <= selected_v.MaxOutput;
       });

      Double select;
      if (variant == null)
      {
        select = MinInput;
      }
      else
      {
        if (variant.A2.Equals(0))
        {
          select = (selected - variant.A0) / variant.A1;
        }
        else
        {
          // Takes the '+' root of the quadratic formula, which is the one inside the segment when
          // the curve rises.
          select = (-variant.A1 + Math.Sqrt((variant.A1 * variant.A1) - (4 * variant.A2 * (variant.A0 - selected)))) / (2 * variant.A2);
        }
      }

      // do some detection near edges to eliminate numerical errors
      if (select > MaxInput && select - MaxInput < 0.0001)
      {
        select = MaxInput;
      }

      if (select < MinInput && MinInput - select < 0.0001)
      {
        select = MinInput;
      }

      return select;
    }

    #endregion

    #region Nested type: Variant

    class Variant
    {
      Double minOutput;
      Double maxOutput;
      Double minInput;
      Double maxInput;
      Double a0;
      Double a1;
      Double a2;

      public Variant()
      {
      }

      public double MinOutput { get => minOutput; set => minOutput = value; }

      public double MaxOutput { get => maxOutput; set => maxOutput = value; }

      public double MinInput { get => minInput; set => minInput = value; }

      public double MaxInput { get => maxInput; set => maxInput = value; }

      public double A0 { get => a0; set => a0 = value; }

      public double A1 { get => a1; set => a1 = value; }

      public double A2 { get => a2; set => a2 = value; }
    }

    #endregion
  }

  /// <summary>Formats RealValueEventArgs values for display</summary>
  internal static class RealValueEventArgsDisplayHelper
  {
    /// <summary>Value that will be returned if the we don't know how to format something correctly.</summary>
    public const String FormatError_c = "????";

    static readonly SeverityTraceSource displayHelperTrace = new SeverityTraceSource("RealValueEventArgsDisplayHelper", true);

    /// <summary>Register the callback that is called when the display format as changed.</summary>
    /// <remarks>The callback registered in this method should redraw the displayed units.</remarks>
    /// <param name="callback">An EventHandler that redraws the displayed values.</param>
    public static void RegisterConversionChangedHandler(EventHandler callback)
    {
      DisplayAsUnitsConverterExtensions.RegisterConversionChangedCallback(callback);
    }

    internal static ValueDisplayText RealDisplayString(this RealValueEventArgs args, RealPrepareEventArgs prepareEventArgs, int? showSymbol = null)
    {
      ValueDisplayText display;

      DisplayAs displayAs = prepareEventArgs.DisplayAs;
      DisplayUnits units = prepareEventArgs.DisplayUnits;
      double realValue;
      // A DisplayRealValueEventArgs carries an EffectiveValue, which is shown instead of
      // RealValue.
      if (args is DisplayRealValueEventArgs displayArgs)
      {
        realValue = displayArgs.EffectiveValue;
      }   // e.g. incoming in dB
      else
      {
        realValue = args.RealValue; // e.g. incoming in dB
      }

      // Some cases format the converted value and others the raw real value; a failed conversion
      // gives "????" for every type.
      if (!displayAs.GetDisplayValue(realValue, units, out double outgoing))
      {
        display = new ValueDisplayText(FormatError_c);
        displayHelperTrace.TraceEvent(TraceEventType.Error, 0, "RealDisplayString() failed to convert {0} into {1}", displayAs, units);
      }
      else
      {
        switch (displayAs)
        {
          case DisplayAs.Decibels:
            {
              // Anything below -85 dB is shown as "Off", matching the "Off" parsing, which gives
              // -10000.
              display = realValue < -85.0 ? new ValueDisplayText("Off") : UnitsDisplayString(realValue, "dB");
              break;
            }

          case DisplayAs.dBu:
            {
              display = UnitsDisplayString(realValue, "dBu");
              break;
            }

          case DisplayAs.dBSPL:
            ValueDisplayText dBSPL = new ValueDisplayText(realValue.ToString("F1"));
            dBSPL.UnitsSuffix = "dBSPL";
            dBSPL.Units = "dBSPL";
            display = dBSPL;
            break;

          case DisplayAs.DbFS:
            {
              display = UnitsDisplayString(realValue, "dBFS");
              break;
            }

          case DisplayAs.Frequency:
            {
              // A frequency outside the scaled range is shown as "Off", matching the parser, which
              // maps "Off" to a travel limit outside that range.
              if (realValue < prepareEventArgs.ScaledMin || realValue > prepareEventArgs.ScaledMax)
              {
                display = new ValueDisplayText("Off");
              }
              else
              {
                display = FrequencyDisplayString(realValue, prepareEventArgs.TravelMax);
              }

              break;
            }

          case DisplayAs.Time:
           display = TimeDisplayString(outgoing, units);
          break;

          case DisplayAs.Percent:
            {
              display = ToPercentString(realValue);
              break;
            }

          case DisplayAs.Ratio:
            {
              display = RatioDisplayString(realValue);
              break;
            }

          case DisplayAs.Width:
          case DisplayAs.Spread:
            {
              display = ToPercentString(realValue);
              break;
            }

          case DisplayAs.Divergence:
            {
              display = ToPercentString(realValue);
              break;
            }

          case DisplayAs.Pan:
            {
              display = BalanceDisplayString(realValue, -1.0, 1.0, 'L', 'R', showSymbol);
              break;
            }

          case DisplayAs.FrontRear:
            {
              display = BalanceDisplayString(realValue, 0.0, 1.0, 'F', 'R', showSymbol);
              break;
            }

          case DisplayAs.MetersPerSecond:
          display = UnitsDisplayString(realValue, "m/s");
            break;

          case DisplayAs.Delay:
            {
              display = DelayDisplayString(outgoing, units);
              break;
            }

          case DisplayAs.Samples:
            {
              display = new ValueDisplayText(Convert.ToInt32(outgoing).ToString());
              break;
            }

          case DisplayAs.mVperPa:
            ValueDisplayText mVperPa = new ValueDisplayText(realValue.ToString("0.###"));
            mVperPa.UnitsSuffix = "mV/Pa";
            mVperPa.Units = "mV/Pa";
            display = mVperPa;
            break;

          case DisplayAs.NoUnits:
            {
              ValueDisplayText empty = new ValueDisplayText(string.Empty);
              empty.Units = string.Empty;
              empty.UnitsSuffix = string.Empty;
              display = empty;
              break;
            }

          case DisplayAs.CompressorRatio:
            {
              display = UnitsDisplayString(RealValueConstants.MapPseudoInfinityToInfinity(outgoing));
              break;
            }

          case DisplayAs.Semitones:
            {
              display = UnitsDisplayString(realValue, "stn");
              break;
            }

          case DisplayAs.Bpm:
            {
              display = UnitsDisplayString(realValue, "BPM");
              break;
            }

          // Generic ....
          default:
            {
              display = UnitsDisplayString(outgoing);
              break;
            }
        }
      }

      return display;
    }

    internal static ValueDisplayText UnitsDisplayString(Double path, String suffix = "")
    {
      var formatted = new ValueDisplayText(path.ToString("F2"));
      formatted.UnitsSuffix = suffix;
      formatted.Units = suffix;
      return formatted;
    }

    internal static ValueDisplayText ToPercentString(Double outpath)
    {
      return UnitsDisplayString(outpath, "%");
    }

    static ValueDisplayText RatioDisplayString(Double value)
    {
      // Convert.ToInt32 rounds half to even, so 70.4 shows "30:70".
      int left = Convert.ToInt32(value);
      int right = 100 - left;
      string msg = new StringBuilder().Append(right).Append(":").Append(left).ToString();

      return new ValueDisplayText(msg);
    }

    static ValueDisplayText BalanceDisplayString(Double value, Double min, Double max, Char left, Char right, int? showSymbol)
    {
      // Percentage of the way from min to max. For pan -1..1, a value of 0.4 gives 70, shown as
      // "L30/70R".
      int givenRoute = Convert.ToInt32(100.0 * (value - min) / (max - min));
      int remainingRoute = 100 - givenRoute;

      String displayString;
      // Widths below 7 get the compact form, showing only the dominant side, or "L><R" at exact
      // centre.
      if (showSymbol.HasValue && showSymbol.Value < 7)
      {
        if (remainingRoute > 50)
        {
          displayString = new StringBuilder().Append(left).Append(remainingRoute).ToString();
        }
        else if (remainingRoute < 50)
        {
          displayString = new StringBuilder().Append(givenRoute).Append(right).ToString();
        }
        else
        {
          displayString = left + "><" + right;
        }
      }
      else
      {
        displayString = new StringBuilder().Append(left).Append(remainingRoute).Append("/").Append(givenRoute).Append(right).ToString();
      }

      return new ValueDisplayText(displayString);
    }

    static ValueDisplayText FrequencyDisplayString(Double value, Double max)
    {
      ValueDisplayText display, hertz;

      string format;

      // From 1000 Hz upward the value is shown in kHz with two decimals, so 1500 shows "1.50kHz".
      if (value >= 1000)
      {
        hertz = new ValueDisplayText((value / 1e3).ToString("F2"));
        hertz.UnitsSuffix = "kHz";
        display = hertz;
      }
      else
      {
        // The number of decimals comes from the control's maximum rather than the value: 2 up to
        // 10 Hz, 1 up to 100 Hz, otherwise none.
        format = max <= 1e1 ? "F2" : (max <= 100d ? "F1" : "F0");
        ValueDisplayText hz = new ValueDisplayText(value.ToString(format));
        hz.UnitsSuffix = "Hz";
        display = hz;
      }

      display.Units = display.UnitsSuffix;
      return display;
    }

    static ValueDisplayText DelayDisplayString(Double path, DisplayUnits units)
    {
      ValueDisplayText distance, units1, m, cm, feet, inches;
      switch (units)
      {
        case DisplayUnits.Samples:
          {
            int samples = Convert.ToInt32(path);
            distance = new ValueDisplayText(samples.ToString());
            break;
          }

        case DisplayUnits.Seconds:
          {
            units1 = new ValueDisplayText(path.ToString("F4"));
            units1.UnitsSuffix = "s";
            distance = units1;
            break;
          }

        case DisplayUnits.MilliSeconds:
          {
            units1 = new ValueDisplayText(path.ToString("F3"));
            units1.UnitsSuffix = "ms";
            distance = units1;
            break;
          }

        case DisplayUnits.Meters:
          {
            m = new ValueDisplayText(path.ToString("F2"));
            m.UnitsSuffix = "m";
            distance = m;
            break;
          }

        case DisplayUnits.Centimeters:
          {
            cm = new ValueDisplayText(path.ToString("F2"));
            cm.UnitsSuffix = "cm";
            distance = cm;
            break;
          }

        case DisplayUnits.Feet:
          {
            feet = new ValueDisplayText(path.ToString("F2"));
            feet.UnitsSuffix = "ft";
            distance = feet;
            break;
          }

        case DisplayUnits.Inches:
          {
            inches = new ValueDisplayText(path.ToString("F2"));
            inches.UnitsSuffix = "in";
            distance = inches;
            break;
          }

        default:
          displayHelperTrace.TraceEvent(TraceEventType.Error, 0, "DelayDisplayString(): Don't know how to display as {0}", units);
          distance = new ValueDisplayText(path.ToString());
          break;
      }

      distance.Units = distance.UnitsSuffix;
      return distance;
    }

    static ValueDisplayText TimeDisplayString(double value, DisplayUnits units)
    {
      ValueDisplayText convert, BPM, hz;
      switch (units)
      {
        case DisplayUnits.Samples:
          // Samples are labelled "ms" here.
          convert = UnitsDisplayString(value, "ms");
          break;

        case DisplayUnits.Bpm:
         BPM = new ValueDisplayText(value.ToString("F0"));
         BPM.UnitsSuffix = "BPM";
          BPM.SeparateUnitsWithSpace = true;
          convert = BPM;
          break;

        case DisplayUnits.Hz:
          hz = new ValueDisplayText(value.ToString("F3"));
          hz.UnitsSuffix = "Hz";
          convert = hz;
          break;

        default:
          displayHelperTrace.TraceEvent(TraceEventType.Error, 0, "TimeDisplayString(): Don't know how to display as {0}", units);
          convert = new ValueDisplayText(value.ToString());
          break;
      }

      convert.Units = convert.UnitsSuffix;
      return convert;
    }
  }
}

namespace PRIRORA.DisplayUtils
{
  using System;

  using NetworkTypes;

  /// <summary>
  /// Turns a series of tap calls into a tap interval in milliseconds.
  /// </summary>
  public class TempoTapTimer
  {
    /// <summary>The weight of the newest tap interval in the running average.</summary>
    const double NewTapWeight_c = 0.200;

    /// <summary>The factor by which a tap interval may differ from the running average before tapping starts over.</summary>
    const double TapTolerance_c = 1.3;

    bool tapping;
    double tapInterval;
    long lastTapTicks;
    double minInterval = 1.0;
    double maxInterval = 100.0;

    public TempoTapTimer()
    {
      this.tapping = false;
      this.tapInterval = 0;
      this.lastTapTicks = 0;
    }

    Double MaxTapInterval
    {
      get
      {
        // Taps further apart than this restart tapping. The limit is at least 1500 ms, or
        // maxInterval + 250 ms if that is larger.
        return Math.Max(this.maxInterval + 250.0, 1500.0);
      }
    }

    /// <summary>Create a RealValueEventArgs with an incoming RealValue value based on timing of tap calls.</summary>
    /// <returns>The created RealValueEventArgs object with the current tap interval as the value, or null</returns>
    public RealValueEventArgs TapInput()
    {
      RealValueEventArgs realValueEventArgs = null;

      // Get the current timestamp
      long ticks = DateTime.Now.Ticks;

      // Get the difference to the preceeding timestamp
      TimeSpan passArg = new TimeSpan(ticks - lastTapTicks);
      // On the very first tap lastTapTicks is 0, so the interval is huge and the tap only starts
      // the sequence.
      double convTimespan = passArg.TotalMilliseconds;

      // if too long, start over
      if (convTimespan > MaxTapInterval)
      {
        tapping = false;
      }
      else
      {
        if (tapping)
        {
          // A tap within a factor of 1.3 of the average is blended in; one outside it ends the
          // sequence, so the next tap starts a new one.
          if (convTimespan < (this.tapInterval * TapTolerance_c) && convTimespan > (this.tapInterval / TapTolerance_c))
          {
            // 0.8 is 1 - NewTapWeight_c. With an average of 500 and a new 600: 0.2 × 600 + 0.8 ×
            // 500 = 520.
            this.tapInterval = (NewTapWeight_c * convTimespan) + (0.8 * this.tapInterval);
          }
          else
          {
            tapping = false;
          }
        }
        else
        {
          tapping = true;
          // The second tap of a sequence sets the average directly and already yields a value.
          this.tapInterval = convTimespan;
        }

        if (tapping)
        {
          // The reported interval is clamped to the range from HandlePrepareData, while the
          // unclamped average keeps tracking the taps.
          double value = Math.Min(this.tapInterval, this.maxInterval);
          value = Math.Max(value, this.minInterval);
          realValueEventArgs = new RealValueEventArgs(value);
        }
      }

      // Remember when the last tap was
      lastTapTicks = ticks;
      return realValueEventArgs;
    }

    /// <summary>Keep a local copy of the ScaledMin and ScaledMax properties of the RealPrepareEventArgs.</summary>
    /// <param name="prepareEventArgs">The RealPrepareEventArgs with the allowed range.</param>
    public void HandlePrepareData(RealPrepareEventArgs prepareEventArgs)
    {
      // These limits clamp the reported interval and widen MaxTapInterval; until this is called
      // they default to 1 and 100.
      this.minInterval = prepareEventArgs.ScaledMin;
      this.maxInterval = prepareEventArgs.ScaledMax;
    }
  }
}
