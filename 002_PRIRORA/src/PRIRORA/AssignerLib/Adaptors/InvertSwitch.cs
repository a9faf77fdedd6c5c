/*
 * Puts a new switch function in front of an existing one, inverting switch input on the way in and
 * the LED display on the way back. The constructor creates an inner control, assigns it to the
 * original function, and creates the new function that users drive. The new function's Input swaps
 * On and Off and sends the result through the control to the original. The control's Display swaps
 * LED On and Flash and sends the result to the new function's displays, and its Prepare passes
 * prepare data on to the new function.
 */
using System;
using System.Diagnostics;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors
{
	public class InvertSwitch
	{
		public InvertSwitch(FunctionId originalFunctionId, string invertSwitchFunctionName,
			string[] invertSwitchFunctionLegends = null, bool outputAlwaysValid = false,
			AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Here)
		{
			Assigner theAssigner = Assigner.TheAssigner;
			_outputAlwaysValid = outputAlwaysValid;

			// With no legends given, the original function's legends are passed through and "----"
			// is used as the placeholder.
			PassLegendsThrough = (invertSwitchFunctionLegends == null);
			string[] interiorPart = invertSwitchFunctionLegends ?? defaultLegends;

			string name = invertSwitchFunctionName + "InvertSwitchControl";
			_invertSwitchControl = new InvertSwitchControl(name, originalFunctionId.Regularity,
				originalFunctionId.Regular, originalFunctionId.Index,
				this);

			_invertSwitchFunction = new InvertSwitchFunction(invertSwitchFunctionName, originalFunctionId.Regularity,
				originalFunctionId.Regular, originalFunctionId.Index, this, interiorPart);

			// Direct control through to input on function.
			theAssigner.AssignById(_invertSwitchControl, originalFunctionId, originalFunctionLocation);
		}

		public InvertSwitch(string originalFunctionName, AssignerRegularity originalFunctionRegularity,
			int originalFunctionRegular,
			int originalFunctionIndex, string invertSwitchFunctionName, string[] invertSwitchFunctionLegends = null,
			bool outputAlwaysValid = true,
			AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Here)
			: this(
				new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular,
					originalFunctionIndex), invertSwitchFunctionName, invertSwitchFunctionLegends,
				outputAlwaysValid, originalFunctionLocation)
		{
			// Repeats what the chained constructor already set; this overload defaults
			// outputAlwaysValid to true, while the FunctionId overload defaults it to false.
			_outputAlwaysValid = outputAlwaysValid;
		}

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("InvertSwitch");

        private static readonly string[] defaultLegends = { "----" };

        public bool PassLegendsThrough { get; }

        public AssignerFunction InvertedAssignerFunction => _invertSwitchFunction;

        public FunctionId InvertedFunctionId => _invertSwitchFunction.Id;

        /// <summary>
        /// On becomes Flash, Flash becomes On, and any other status passes unchanged; when the
        /// control's output is not valid the display is forced to On.
        /// </summary>
        protected void ControlDisplayValueChanged(LedValueEventArgs ledValueEventArgs)
        {
            // Invert On/Flash.
            LedValueEventArgs newDisplayData;

            if (_invertSwitchControl.DisplayDataValid)
            {
                newDisplayData = ledValueEventArgs;

                if (ledValueEventArgs.LedStatus == LedStatus.On)
                {
                    newDisplayData = LedValueEventArgs.Create(LedStatus.Flash, ledValueEventArgs.MainColour, ledValueEventArgs.AltColour);
                }
                else if (ledValueEventArgs.LedStatus == LedStatus.Flash)
                {
                    newDisplayData = LedValueEventArgs.Create(LedStatus.On, ledValueEventArgs.MainColour, ledValueEventArgs.AltColour);
                }
            }
            else
            {
                // The null sent from Prepare only comes when DisplayDataValid is false, so it
                // reaches this branch and is never dereferenced.
                newDisplayData = LedValueEventArgs.On;
            }

            _invertSwitchFunction.SendToDisplays(newDisplayData);
        }

        protected class InvertSwitchControl : AssignerControl
		{
			public InvertSwitchControl(string name, AssignerRegularity regularity, int regular, int index, InvertSwitch adaptor)
				: base(name, regularity, regular, index)
			{
				m_adaptor = adaptor;
			}

			/// <summary>
			/// True only after Prepare has stored args whose output is valid.
			/// </summary>
			public bool DisplayDataValid
			{
				get
				{
					var dataItem = _prepareEventArgs;
					return dataItem != null && dataItem.OutputValid == OutputValidity.OutputValid;
				}
			}

			public override void Display(ValueEventArgs e)
			{
				if (e is LedValueEventArgs event1)
				{
                    m_adaptor.ControlDisplayValueChanged(event1);
                    return;
				}
                // Values other than LED values are logged and dropped.
                traceSource.TraceEvent(TraceEventType.Error, 0, "InvertSwitch.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof(LedValueEventArgs));
            }

			public override void Prepare(PrepareEventArgs e)
			{
				// Stored before ControlDisplayValueChanged can run, because that method reads
				// DisplayDataValid.
				_prepareEventArgs = e;

				HelperFunctions.PassOnPrepareData(e, m_adaptor._invertSwitchFunction, m_adaptor.PassLegendsThrough, true, !m_adaptor._outputAlwaysValid, true);

				// When output is always valid but the original's output is not, the display is
				// forced to On.
				if (m_adaptor._outputAlwaysValid && e.OutputValid != OutputValidity.OutputValid)
				{
					m_adaptor.ControlDisplayValueChanged(null);
				}
			}

            protected InvertSwitch m_adaptor;
            private PrepareEventArgs _prepareEventArgs;
		}

		protected class InvertSwitchFunction : AssignerFunction
        {
            public const int ShortLegendLength = 4;

            protected InvertSwitch m_adaptor;

            public InvertSwitchFunction(string functionToCreateName, AssignerRegularity functionToCreateRegularity, int functionToCreateRegular,
				int functionToCreateIndex, InvertSwitch adaptor, string[] legends)
				: base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex,
					DisplayAs.DisplayAsSwitch, null, InputValidity.InputValid, OutputValidity.OutputValid, DisplayUnits.DisplayUnitsUnknown, LedColourType.NotSet, true)
			{
				m_adaptor = adaptor;
				AddLegends(legends);
			}

			/// <summary>
			/// On becomes Off and Off becomes On, keeping the surface id; other switch values and
			/// non-switch args are forwarded unchanged.
			/// </summary>
			protected internal override void Input(ValueEventArgs e)
			{
				ValueEventArgs valueEventArgs = e;
				SwitchValueEventArgs seva = e as SwitchValueEventArgs;
			    if (seva != null)
			    {
			        if (seva.SwitchValue == SwitchEventType.On)
			        {
			            valueEventArgs = new SwitchValueEventArgs(SwitchEventType.Off, seva.SurfaceId);
			        }
			        else if (seva.SwitchValue == SwitchEventType.Off)
			        {
			            valueEventArgs = new SwitchValueEventArgs(SwitchEventType.On, seva.SurfaceId);
			        }
			    }

                traceSource.TraceEvent(TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control", valueEventArgs);
                // Routed through the inner control, which is assigned to the original function.
                m_adaptor._invertSwitchControl.Send(valueEventArgs);
			}
		}

		private readonly InvertSwitchControl _invertSwitchControl;
		private readonly InvertSwitchFunction _invertSwitchFunction;
		private readonly bool _outputAlwaysValid;
	}
}
