using System;

using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
	/// <summary>
	/// Used for mapping a knob's value to a minimum and maximum set value
	/// a "linear line" is generated from min to max and the min/max values that the function can output should fall on this line
	/// if a mid value is passed this line will be split in two at this point - the second line again must pass through the point
	/// 
	/// note that it doesn't require that you pass a value to the assigner - you can map the X value as the function OR disp val!
	/// eg. you want a knob to take the values 0.095 to 2.7 in .01 incraments but output integers from -2399 to 1337 then you do:
	/// function value: 0.095
	/// display value : -2399
	/// function value: 2.7
	/// display value: 1337
	/// </summary>
	public class MappedRangeKnobGenericAssignerFunction : KnobGenericAssignerFunction
	{
		private readonly MappedValue m_funcMinMapPoint;
		private readonly MappedValue m_funcMaxMapPoint;
		private readonly MappedValue m_funcMidMapPoint;
		private readonly bool m_reverseSlope;

		/// <summary>
		/// name is a identifier used for diagnostic messages
		/// displayAs indicates how to display raw values received by the function - see DisplayAs for valid values
		/// legends are used if displayAs is DisplayAsGenericText else names the discrete values - see DisplayAs for valid values
		/// genFunc is the generic function that is called to return the value we can output
		/// funcMinMapPoint defines the min mapped to point. Funciton value and Disp Val must be unique
		/// funcMaxMapPoint defines the max mapped to point. Funciton value and Disp Val must be unique
		/// funcMidMapPoint optional defines the mid mapped to point. Funciton value and Disp Val must be unique
		/// </summary>
		public MappedRangeKnobGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs, string[] legends,
			RealGenericFunction genFunc, MappedValue funcMinMapPoint, MappedValue funcMaxMapPoint, MappedValue funcMidMapPoint = null,
			bool inverted = false, ScaleType scale = ScaleType.Linear,
			double accelerateBelow = double.NaN,
			double accelerateAbove = double.NaN,
			double travelMultiplier = 1.0,
			DisplayUnits displayUnits = DisplayUnits.DisplayUnitsUnknown,
			LinkBehaviour linkingBehaviour = LinkBehaviour.Auto,
			bool infiniteRotation = false)
			: this(new FunctionId(name, regularity, regular, index), displayAs, legends, genFunc, funcMinMapPoint, funcMaxMapPoint, funcMidMapPoint,
			inverted, scale, accelerateBelow, accelerateAbove, travelMultiplier, displayUnits, linkingBehaviour, infiniteRotation)
		{ }

		/// <summary>
		/// looks same as above but with a FunctionId rather than name
		/// </summary>
		public MappedRangeKnobGenericAssignerFunction(FunctionId functionId, DisplayAs displayAs, string[] legends, RealGenericFunction genFunc,
			MappedValue funcMinMapPoint, MappedValue funcMaxMapPoint, MappedValue funcMidMapPoint = null,
			bool inverted = false, ScaleType scale = ScaleType.Linear,
			double accelerateBelow = double.NaN,
			double accelerateAbove = double.NaN,
			double travelMultiplier = 1.0,
			DisplayUnits displayUnits = DisplayUnits.DisplayUnitsUnknown,
			LinkBehaviour linkingBehaviour = LinkBehaviour.Auto,
			bool infiniteRotation = false)
			: base(functionId, displayAs, legends, genFunc, inverted, scale, accelerateBelow, accelerateAbove, travelMultiplier, displayUnits, linkingBehaviour,
				  infiniteRotation, false)
		{
			// The mid point must sit between min and max on the function axis, so each half of the
			// split line covers its own stretch of function values.
			PriroraAssert.Assert(funcMidMapPoint == null ||
				(funcMinMapPoint.FuncVal <= funcMidMapPoint.FuncVal && funcMidMapPoint.FuncVal <= funcMaxMapPoint.FuncVal),
				"The mid function value must be between the min and max function values");

			// On the display axis the mid value may lie on either side, because max may map to a
			// smaller display value than min when the slope is reversed.
			PriroraAssert.Assert(funcMidMapPoint == null ||
				(funcMinMapPoint.DispVal <= funcMidMapPoint.DispVal && funcMidMapPoint.DispVal <= funcMaxMapPoint.DispVal) ||
				(funcMaxMapPoint.DispVal <= funcMidMapPoint.DispVal && funcMidMapPoint.DispVal <= funcMinMapPoint.DispVal),
				"Bad mapped value range - the mapped mid value must be between the mapped min and mapped max");

			// MapTo divides by the difference of two function values or two display values, so
			// equal points would give a zero divisor in one direction or the other.
			PriroraAssert.Assert(!funcMinMapPoint.FuncVal.Equals(funcMaxMapPoint.FuncVal) &&
							!funcMinMapPoint.DispVal.Equals(funcMaxMapPoint.DispVal) &&
							(funcMidMapPoint == null || (!funcMinMapPoint.FuncVal.Equals(funcMidMapPoint.FuncVal) &&
								!funcMidMapPoint.FuncVal.Equals(funcMaxMapPoint.FuncVal) &&
								!funcMinMapPoint.DispVal.Equals(funcMidMapPoint.DispVal) &&
								!funcMidMapPoint.DispVal.Equals(funcMaxMapPoint.DispVal))),
	"Function and display values should be unique (or else we'll get a divide by zero trying to convert them)");

			m_funcMinMapPoint = funcMinMapPoint;
			m_funcMaxMapPoint = funcMaxMapPoint;
			m_funcMidMapPoint = funcMidMapPoint;
			// True when the display value falls as the function value rises, e.g. func 0..1 mapped
			// to disp 10..-10; travel limits and the mid-point test both swap sides because of it.
			m_reverseSlope = m_funcMaxMapPoint.DispVal < m_funcMinMapPoint.DispVal;
		}

		/// <summary>
		/// Converts the displayed value to raw value using the mapping function
		/// </summary>
		public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
		{
			//convert from display to function value
			if (linkedRawInputVal is RealValueEventArgs)
			{
				// Incoming linked values are in display space and must go back to function space
				// before the base knob handles them.
				linkedRawInputVal = new RealValueEventArgs(MapDispToFunc(((RealValueEventArgs)linkedRawInputVal).RealValue));
			}

			return base.AssignerAction(currentDisplayValue, currentUngroupedValue, linkedRawInputVal, out ignoreAction);
		}

		/// <summary>
		/// Converts the raw value given to the value to return to whatever called it
		/// </summary>
		public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
		{
			// The base works in function space; both the real value and, for display args, the
			// effective value are mapped out to display space.
			ValueEventArgs ret = base.ConvertToOutput(currentDisplayVal, currentUngroupedVal, currentVal);

			//convert raw value to disp value
			if (ret is RealValueEventArgs)
			{
				if (ret is DisplayRealValueEventArgs)
				{
					DisplayRealValueEventArgs r = (DisplayRealValueEventArgs)ret;
					ret = new DisplayRealValueEventArgs(MapFuncToDisp(((RealValueEventArgs)r).RealValue), MapFuncToDisp(r.EffectiveValue));
				}
				else
				{
					ret = new RealValueEventArgs(MapFuncToDisp(((RealValueEventArgs)ret).RealValue));
				}
			}
			return ret;
		}

		/// <summary>
		/// Given the inputFunctionPreviousDisplayValue, inputFunctionNewDisplayValue, inputFunctionNewUngroupedValue,
		/// rawInputValue a function must be able to return what value of its input function it expects
		/// to see if passed into it
		/// </summary>
		protected override ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue, ValueEventArgs inputFunctionNewDisplayValue,
			ValueEventArgs inputFunctionNewUngroupedValue, ValueEventArgs rawInputValue)
		{
			//return the raw value for the linked input
			ValueEventArgs a = base.GetLinkedInputValue(inputFunctionPreviousDisplayValue, inputFunctionNewDisplayValue, inputFunctionNewUngroupedValue, rawInputValue);

			//convert from function to display value
			if (a is RealValueEventArgs)
			{
				// The linked input is reported in display space, the inverse of what
				// AssignerAction does on the way in.
				a = new RealValueEventArgs(MapFuncToDisp(((RealValueEventArgs)a).RealValue));
			}

			return a;
		}

		/// <summary>
		/// Used to set values for users school of thought - sub class and call when prepare data needs to be collated
		/// </summary>
		protected override void CollatePrepareData()
		{
			base.CollatePrepareData();

			// Base data stays as it is unless it is real-valued.
			if (base.PrepareData is RealPrepareEventArgs)
			{
				RealPrepareEventArgs realData = (RealPrepareEventArgs)(base.PrepareData);

				//find max and min travel limits (X axis is the function value)
				double minTravel = MapFuncToDisp(m_reverseSlope ? realData.TravelMax : realData.TravelMin);
				// With a reversed slope the function max maps to the display min, so min and max
				// are swapped to keep each Min no greater than its Max.
				double maxTravel = MapFuncToDisp(m_reverseSlope ? realData.TravelMin : realData.TravelMax);
				double minOut = MapFuncToDisp(m_reverseSlope ? realData.ScaledMax : realData.ScaledMin);
				double maxOut = MapFuncToDisp(m_reverseSlope ? realData.ScaledMin : realData.ScaledMax);

				// All four are computed from the unchanged base values before any is written back.
				realData.TravelMin = minTravel;
				realData.TravelMax = maxTravel;
				realData.ScaledMin = minOut;
				realData.ScaledMax = maxOut;
			}
		}

		//linear mapping of x on the line through (x1, y1) and (x2, y2)
		private double MapTo(double x, double x1, double y1, double x2, double y2)
		{
			// Worked example: x=1.0 on the line through (0, 10) and (2, 30) gives 10 + 20*1/2 =
			// 20. Values outside x1..x2 are extrapolated, not clamped.
			return y1 + (y2 - y1) * (x - x1) / (x2 - x1);
		}

		//map from the function space to display space
		private double MapFuncToDisp(double funcValue)
		{
			if (m_funcMidMapPoint == null)
			{
				return MapTo(funcValue, m_funcMinMapPoint.FuncVal, m_funcMinMapPoint.DispVal,
					m_funcMaxMapPoint.FuncVal, m_funcMaxMapPoint.DispVal);
			}
			else if (funcValue < m_funcMidMapPoint.FuncVal)
			{
				// Function values below the mid point use the min-to-mid segment; the mid value
				// itself and above use mid-to-max.
				return MapTo(funcValue, m_funcMinMapPoint.FuncVal, m_funcMinMapPoint.DispVal,
					m_funcMidMapPoint.FuncVal, m_funcMidMapPoint.DispVal);
			}
			else
			{
				return MapTo(funcValue, m_funcMidMapPoint.FuncVal, m_funcMidMapPoint.DispVal,
					m_funcMaxMapPoint.FuncVal, m_funcMaxMapPoint.DispVal);
			}

		}

		//Map from display space to function space
		private double MapDispToFunc(double dispValue)
		{
			if (m_funcMidMapPoint == null)
			{
				return MapTo(dispValue, m_funcMinMapPoint.DispVal, m_funcMinMapPoint.FuncVal,
					m_funcMaxMapPoint.DispVal, m_funcMaxMapPoint.FuncVal);
			}
			else if (m_reverseSlope
				  ? dispValue >= m_funcMidMapPoint.DispVal
				  : dispValue < m_funcMidMapPoint.DispVal)
			{
				return MapTo(dispValue, m_funcMinMapPoint.DispVal, m_funcMinMapPoint.FuncVal,
					m_funcMidMapPoint.DispVal, m_funcMidMapPoint.FuncVal);
			}
			else
			{
				return MapTo(dispValue, m_funcMidMapPoint.DispVal, m_funcMidMapPoint.FuncVal,
					m_funcMaxMapPoint.DispVal, m_funcMaxMapPoint.FuncVal);
			}
		}

		//below is suggestin you should map an X point (the function value usually) to what you want as a disp value
		#region MappedValue

		/// <summary>
		/// class to express a point on a line for the knob's travel
		/// </summary>
		public class MappedValue
		{
			/// <summary>
			/// A single (function, display) pair; both are fixed once built.
			/// </summary>
			private readonly double m_funcVal;
			private readonly double m_dispVal;

			/// <summary>
			/// funcVal is the value of the function (raw) and displayed value is what the value is mapped to
			/// </summary>
			public MappedValue(double funcVal, double dispVal)
			{
				m_funcVal = funcVal;
				m_dispVal = dispVal;
			}

			/// <summary>
			/// Get the function value associated with this mapped value 
			/// </summary>
			public double FuncVal
			{
				get
				{
					return m_funcVal;
				}
			}

			/// <summary>
			/// Get the displayed value associated with this mapped value 
			/// </summary>
			public double DispVal
			{
				get
				{
					return m_dispVal;
				}
			}
		}
		#endregion
	}
}
