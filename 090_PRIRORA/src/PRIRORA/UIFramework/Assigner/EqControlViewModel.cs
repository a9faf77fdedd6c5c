/*
 * Builds the view model for an EQ rack whose band count depends on its rack type. The constructor
 * sizes the band list, creates every knob, switch, label, filter and display child, and registers
 * them all with the container. LoadInScope then binds those same children to assigner controls:
 * flat controls by fixed names in the given scope, and the filter, band and display children under
 * extended scopes. Construction must come first, because LoadInScope only reads the properties the
 * constructor fills. EqGraphCalc is created over a fixed frequency span and is not used further
 * within this class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UI.FFTOverlay;
using PRIRORA.UtilsLib;

namespace PRIRORA.UIFramework.Assigner
{
	public class EqControlViewModel : ContainerViewModel, ILoadsInAssignerScope
	{
		/// <summary>
		/// EffectType and NumBands are set before any child is built because the Bands range below
		/// reads NumBands. With the default EQ4, NumBands is 6 and Bands holds entries 1 to 4; with
		/// EQ8 it is 10 and Bands holds entries 1 to 8.
		/// </summary>
		public EqControlViewModel(EffectsRackType effectsRackType = EffectsRackType.EQ4)
		{
			this.EffectType = effectsRackType;
			this.NumBands = EqControlViewModel.GetNumBands(effectsRackType);
			// The graph calculator takes its span from the MinGraphFrequency and MaxGraphFrequency
			// constants, so changing those constants changes only this graph range.
			this.EqGraphCalc = new MultiEQGraphCalc(EqControlViewModel.MinGraphFrequency, EqControlViewModel.MaxGraphFrequency, 500, 7, true, false, 180.0);
			// The array initializer runs its elements left to right, so FilterButtonSwitch1 to 3
			// already hold their instances when the MultiSwitchViewModel list reads them. Moving
			// that last element above them would hand it null entries.
			base.AddChildren(new ViewModel[]
			{
				this.EQInLed = new LedSwitchAssignerControlViewModel(),
				this.FilterInLed = new LedSwitchAssignerControlViewModel(),
				this.TransferFunction = new EQDisplayViewModel(200, this.NumBands),
				this.EqFreqLabel = new LabelDisplayViewModel(),
				this.EqGainLabel = new LabelDisplayViewModel(),
				this.EqQLabel = new LabelDisplayViewModel(),
				this.HighPass = new FilterBandVm(),
				this.LowPass = new FilterBandVm(),
				this.FreqKnob = new RealAssignerControlViewModel(),
				this.GainKnob = new RealAssignerControlViewModel(),
				this.QKnob = new RealAssignerControlViewModel(),
				this.SelectFreq = new LedSwitchAssignerControlViewModel(),
				this.SelectGain = new LedSwitchAssignerControlViewModel(),
				this.SelectQ = new LedSwitchAssignerControlViewModel(),
				this.FilterButtonLabel = new LabelDisplayViewModel(),
				this.HPF6dBs = new LedSwitchAssignerControlViewModel(),
				this.HPF12dBs = new LedSwitchAssignerControlViewModel(),
				this.LPF6dBs = new LedSwitchAssignerControlViewModel(),
				this.LPF12dBs = new LedSwitchAssignerControlViewModel(),
				this.Page1 = new LedSwitchAssignerControlViewModel(),
				this.Page2 = new LedSwitchAssignerControlViewModel(),
				this.B1ThumbSelected = new LedSwitchAssignerControlViewModel(),
				this.B2ThumbSelected = new LedSwitchAssignerControlViewModel(),
				this.B3ThumbSelected = new LedSwitchAssignerControlViewModel(),
				this.B4ThumbSelected = new LedSwitchAssignerControlViewModel(),
				this.FilterButtonSwitch1 = new LedSwitchAssignerControlViewModel(),
				this.FilterButtonSwitch2 = new LedSwitchAssignerControlViewModel(),
				this.FilterButtonSwitch3 = new LedSwitchAssignerControlViewModel(),
				this.FftOverlayVm = new FftOverlayViewModel(),
				this.FilterButtonMultiSwitch = new MultiSwitchViewModel(new List<LedSwitchAssignerControlViewModel>
				{
					this.FilterButtonSwitch1,
					this.FilterButtonSwitch2,
					this.FilterButtonSwitch3
				})
			});
			// PagedBands always holds four bands numbered 1 to 4, whatever the rack type.
			base.AddChildren(this.PagedBands = (from i in Enumerable.Range(1, 4)
			select new EQBandVm(i)).BuildReadOnlyObservableCollection<EQBandVm>());
			// Bands holds NumBands - 2 entries numbered from 1, so its numbers overlap with
			// PagedBands. The two collections are loaded under different scope prefixes in
			// LoadInScope. GetNumBands only returns 6 or 10, so the count here is 4 or 8 and never
			// negative.
			base.AddChildren(this.Bands = (from i in Enumerable.Range(1, this.NumBands - 2)
			select new EQBandVm(i)).BuildReadOnlyObservableCollection<EQBandVm>());
		}

		/// <summary>
		/// Only the constructor assigns these private setters, so each child instance stays fixed
		/// for the life of this view model. The same instance is the one registered through
		/// AddChildren and the one bound in LoadInScope.
		/// </summary>
		public RealAssignerControlViewModel FreqKnob
		{
			get
			{
				return this.FreqKnobX;
			}
			private set
			{
				this.FreqKnobX = value;
			}
		}

		public RealAssignerControlViewModel GainKnob
		{
			get
			{
				return this.GainKnobX;
			}
			private set
			{
				this.GainKnobX = value;
			}
		}

		public RealAssignerControlViewModel QKnob
		{
			get
			{
				return this.QKnobX;
			}
			private set
			{
				this.QKnobX = value;
			}
		}

		public LedSwitchAssignerControlViewModel SelectFreq
		{
			get
			{
				return this.SelectFreqX;
			}
			private set
			{
				this.SelectFreqX = value;
			}
		}

		public LedSwitchAssignerControlViewModel SelectGain
		{
			get
			{
				return this.SelectGainX;
			}
			private set
			{
				this.SelectGainX = value;
			}
		}

		public LedSwitchAssignerControlViewModel SelectQ
		{
			get
			{
				return this.SelectQX;
			}
			private set
			{
				this.SelectQX = value;
			}
		}

		public LabelDisplayViewModel FilterButtonLabel
		{
			get
			{
				return this.FilterButtonLabelX;
			}
			private set
			{
				this.FilterButtonLabelX = value;
			}
		}

		public LedSwitchAssignerControlViewModel FilterButtonSwitch1
		{
			get
			{
				return this.FilterButtonSwitch1X;
			}
			private set
			{
				this.FilterButtonSwitch1X = value;
			}
		}

		public LedSwitchAssignerControlViewModel FilterButtonSwitch2
		{
			get
			{
				return this.FilterButtonSwitch2X;
			}
			private set
			{
				this.FilterButtonSwitch2X = value;
			}
		}

		public LedSwitchAssignerControlViewModel FilterButtonSwitch3
		{
			get
			{
				return this.FilterButtonSwitch3X;
			}
			private set
			{
				this.FilterButtonSwitch3X = value;
			}
		}

		public MultiSwitchViewModel FilterButtonMultiSwitch
		{
			get
			{
				return this.FilterButtonMultiSwitchX;
			}
			private set
			{
				this.FilterButtonMultiSwitchX = value;
			}
		}

		public FftOverlayViewModel FftOverlayVm
		{
			get
			{
				return this.FftOverlayVmX;
			}
			private set
			{
				this.FftOverlayVmX = value;
			}
		}

		public LedSwitchAssignerControlViewModel HPF6dBs
		{
			get
			{
				return this.HPF6dBsX;
			}
			private set
			{
				this.HPF6dBsX = value;
			}
		}

		public LedSwitchAssignerControlViewModel HPF12dBs
		{
			get
			{
				return this.HPF12dBsX;
			}
			private set
			{
				this.HPF12dBsX = value;
			}
		}

		public LedSwitchAssignerControlViewModel LPF6dBs
		{
			get
			{
				return this.LPF6dBsX;
			}
			private set
			{
				this.LPF6dBsX = value;
			}
		}

		public LedSwitchAssignerControlViewModel LPF12dBs
		{
			get
			{
				return this.LPF12dBsX;
			}
			private set
			{
				this.LPF12dBsX = value;
			}
		}

		public LedSwitchAssignerControlViewModel Page1
		{
			get
			{
				return this.Page1X;
			}
			private set
			{
				this.Page1X = value;
			}
		}

		public LedSwitchAssignerControlViewModel Page2
		{
			get
			{
				return this.Page2X;
			}
			private set
			{
				this.Page2X = value;
			}
		}

		public LedSwitchAssignerControlViewModel B1ThumbSelected
		{
			get
			{
				return this.B1ThumbSelectedX;
			}
			private set
			{
				this.B1ThumbSelectedX = value;
			}
		}

		public LedSwitchAssignerControlViewModel B2ThumbSelected
		{
			get
			{
				return this.B2ThumbSelectedX;
			}
			private set
			{
				this.B2ThumbSelectedX = value;
			}
		}

		public LedSwitchAssignerControlViewModel B3ThumbSelected
		{
			get
			{
				return this.B3ThumbSelectedX;
			}
			private set
			{
				this.B3ThumbSelectedX = value;
			}
		}

		public LedSwitchAssignerControlViewModel B4ThumbSelected
		{
			get
			{
				return this.B4ThumbSelectedX;
			}
			private set
			{
				this.B4ThumbSelectedX = value;
			}
		}

		public MultiEQGraphCalc EqGraphCalc
		{
			get
			{
				return this.EqGraphCalcX;
			}
			private set
			{
				this.EqGraphCalcX = value;
			}
		}

		/// <summary>
		/// Unlike the other properties, NumBands has a public setter. Bands, and the band count
		/// given to TransferFunction, are built once in the constructor, so assigning NumBands
		/// later does not resize them.
		/// </summary>
		public int NumBands
		{
			get
			{
				return this.NumBandsX;
			}
			set
			{
				this.NumBandsX = value;
			}
		}

		public LedSwitchAssignerControlViewModel EQInLed
		{
			get
			{
				return this.EQInLedX;
			}
			private set
			{
				this.EQInLedX = value;
			}
		}

		public LedSwitchAssignerControlViewModel FilterInLed
		{
			get
			{
				return this.FilterInLedX;
			}
			private set
			{
				this.FilterInLedX = value;
			}
		}

		public ReadOnlyObservableCollection<EQBandVm> PagedBands
		{
			get
			{
				return this.PagedBandsX;
			}
			private set
			{
				this.PagedBandsX = value;
			}
		}

		public ReadOnlyObservableCollection<EQBandVm> Bands
		{
			get
			{
				return this.BandsX;
			}
			private set
			{
				this.BandsX = value;
			}
		}

		public FilterBandVm HighPass
		{
			get
			{
				return this.HighPassX;
			}
			private set
			{
				this.HighPassX = value;
			}
		}

		public FilterBandVm LowPass
		{
			get
			{
				return this.LowPassX;
			}
			private set
			{
				this.LowPassX = value;
			}
		}

		public EQDisplayViewModel TransferFunction
		{
			get
			{
				return this.TransferFunctionX;
			}
			private set
			{
				this.TransferFunctionX = value;
			}
		}

		public LabelDisplayViewModel EqFreqLabel
		{
			get
			{
				return this.EqFreqLabelX;
			}
			private set
			{
				this.EqFreqLabelX = value;
			}
		}

		public LabelDisplayViewModel EqGainLabel
		{
			get
			{
				return this.EqGainLabelX;
			}
			private set
			{
				this.EqGainLabelX = value;
			}
		}

		public LabelDisplayViewModel EqQLabel
		{
			get
			{
				return this.EqQLabelX;
			}
			private set
			{
				this.EqQLabelX = value;
			}
		}

		/// <summary>
		/// Set once in the constructor, and NumBands is derived from it at that same point.
		/// </summary>
		public EffectsRackType EffectType
		{
			get
			{
				return this.EffectTypeX;
			}
			private set
			{
				this.EffectTypeX = value;
			}
		}

		/// <summary>
		/// Only EQ8 yields 10; every other rack type, including the EQ4 default, yields 6. The
		/// result is always two more than the number of entries the constructor creates in Bands.
		/// </summary>
		private static int GetNumBands(EffectsRackType effectsRackType)
		{
			bool flag = effectsRackType == EffectsRackType.EQ8;
			int result;
			if (flag)
			{
				result = 10;
			}
			else
			{
				result = 6;
			}
			return result;
		}

		/// <summary>
		/// Binds every child in one pass. It first binds the flat controls by name in the given
		/// scope, then the filters, both band lists and the display in scopes extended by a prefix.
		/// It finishes with the FFT overlay in the unextended scope.
		/// </summary>
		public void LoadInScope(AssignerScope assignerScope)
		{
			// Keys are the child instances themselves, so each control may appear only once;
			// adding the same instance twice makes the Dictionary initializer throw
			// ArgumentException. Several names differ from the property names (EqFreqLabel is
			// "EQFreqLabel", HPF6dBs is "HP6db", Page1 is "SelectPage1"). The string alone decides
			// the binding, and renaming a property leaves it unchanged.
			Extensions.BuildAssignerControls(assignerScope, new Dictionary<IBuildsAssignerControl, string>
			{
				{
					this.EQInLed,
					"EQInLed"
				},
				{
					this.FilterInLed,
					"FilterInLed"
				},
				{
					this.EqFreqLabel,
					"EQFreqLabel"
				},
				{
					this.EqGainLabel,
					"EQGainLabel"
				},
				{
					this.EqQLabel,
					"EQQLabel"
				},
				{
					this.SelectFreq,
					"SelectFreq"
				},
				{
					this.SelectGain,
					"SelectGain"
				},
				{
					this.SelectQ,
					"SelectQ"
				},
				{
					this.FreqKnob,
					"FreqKnob"
				},
				{
					this.GainKnob,
					"GainKnob"
				},
				{
					this.QKnob,
					"QKnob"
				},
				{
					this.FilterButtonLabel,
					"FilterButtonLabel"
				},
				{
					this.FilterButtonSwitch1,
					"FilterButtonSwitch1"
				},
				{
					this.FilterButtonSwitch2,
					"FilterButtonSwitch2"
				},
				{
					this.FilterButtonSwitch3,
					"FilterButtonSwitch3"
				},
				{
					this.B1ThumbSelected,
					"B1ThumbSelected"
				},
				{
					this.B2ThumbSelected,
					"B2ThumbSelected"
				},
				{
					this.B3ThumbSelected,
					"B3ThumbSelected"
				},
				{
					this.B4ThumbSelected,
					"B4ThumbSelected"
				},
				{
					this.HPF6dBs,
					"HP6db"
				},
				{
					this.HPF12dBs,
					"HP12db"
				},
				{
					this.LPF6dBs,
					"LP6db"
				},
				{
					this.LPF12dBs,
					"LP12db"
				},
				{
					this.Page1,
					"SelectPage1"
				},
				{
					this.Page2,
					"SelectPage2"
				}
			});
			// HighPass and LowPass are both FilterBandVm instances; the only difference between
			// their loads is the HPF or LPF scope prefix.
			Extensions.Load(assignerScope.Extend("HPF"), new ILoadsInAssignerScope[] { this.HighPass });
			Extensions.Load(assignerScope.Extend("LPF"), new ILoadsInAssignerScope[] { this.LowPass });
			// These casts rely on IEnumerable<T> covariance. They succeed only while EQBandVm
			// implements ILoadsInAssignerScope; otherwise the interface cast compiles but throws
			// InvalidCastException at run time.
			Extensions.Load(assignerScope.Extend("Paged"), (IEnumerable<ILoadsInAssignerScope>)this.PagedBands);
			Extensions.Load(assignerScope.Extend("Band"), (IEnumerable<ILoadsInAssignerScope>)this.Bands);
			Extensions.Load(assignerScope.Extend("Display"), new ILoadsInAssignerScope[] { this.TransferFunction });
			// The overlay loads itself directly in the caller's scope with no prefix, after all
			// the other children.
			this.FftOverlayVm.LoadInScope(assignerScope);
		}

		private const EffectsRackType DefaultEffectsRackType = EffectsRackType.EQ4;

		/// <summary>
		/// These bounds are handed to MultiEQGraphCalc as its first two constructor arguments.
		/// </summary>
		private const double MinGraphFrequency = 17.0;

		private const double MaxGraphFrequency = 23000.0;

		private RealAssignerControlViewModel FreqKnobX;

		private RealAssignerControlViewModel GainKnobX;

		private RealAssignerControlViewModel QKnobX;

		private LedSwitchAssignerControlViewModel SelectFreqX;

		private LedSwitchAssignerControlViewModel SelectGainX;

		private LedSwitchAssignerControlViewModel SelectQX;

		private LabelDisplayViewModel FilterButtonLabelX;

		private LedSwitchAssignerControlViewModel FilterButtonSwitch1X;

		private LedSwitchAssignerControlViewModel FilterButtonSwitch2X;

		private LedSwitchAssignerControlViewModel FilterButtonSwitch3X;

		private MultiSwitchViewModel FilterButtonMultiSwitchX;

		private FftOverlayViewModel FftOverlayVmX;

		private LedSwitchAssignerControlViewModel HPF6dBsX;

		private LedSwitchAssignerControlViewModel HPF12dBsX;

		private LedSwitchAssignerControlViewModel LPF6dBsX;

		private LedSwitchAssignerControlViewModel LPF12dBsX;

		private LedSwitchAssignerControlViewModel Page1X;

		private LedSwitchAssignerControlViewModel Page2X;

		private LedSwitchAssignerControlViewModel B1ThumbSelectedX;

		private LedSwitchAssignerControlViewModel B2ThumbSelectedX;

		private LedSwitchAssignerControlViewModel B3ThumbSelectedX;

		private LedSwitchAssignerControlViewModel B4ThumbSelectedX;

		private MultiEQGraphCalc EqGraphCalcX;

		private int NumBandsX;

		private LedSwitchAssignerControlViewModel EQInLedX;

		private LedSwitchAssignerControlViewModel FilterInLedX;

		private ReadOnlyObservableCollection<EQBandVm> PagedBandsX;

		private ReadOnlyObservableCollection<EQBandVm> BandsX;

		private FilterBandVm HighPassX;

		private FilterBandVm LowPassX;

		private EQDisplayViewModel TransferFunctionX;

		private LabelDisplayViewModel EqFreqLabelX;

		private LabelDisplayViewModel EqGainLabelX;

		private LabelDisplayViewModel EqQLabelX;

		private EffectsRackType EffectTypeX;
	}
}
