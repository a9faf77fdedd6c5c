/*
 * View models for the input and output channels of a stage box, each built as a container whose
 * child view models are created in the constructor and registered through AddChildren. Attributes
 * give every child a name and, for most, an analogue input or output parameter id, under an
 * "Input." or "Output." scope prefix. The input channel holds separate mic and line gain view
 * models and picks one by the text of its mode selector. When that text changes, it raises change
 * notifications for the gain properties derived from it. The output channel has a single gain
 * control and no mode switch.
 */
namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
	using NetworkTypes;
	using TempestDante.IODevice.ViewModels;
	using TempestDante.IODevice.ViewModels.Interfaces;
	using Utils;

	using UIFramework;
	using UIFramework.Assigner;
	using UIFramework.Assigner.Annotations;

	using global::DanteStageBoxGUI.ViewModels;

	using AnalogueInputParameterId = DanteStageBox.AnalogueInputParameterId;
	using AnalogueOutputParameterId = DanteStageBox.AnalogueOutputParameterId;

	using System.ComponentModel;

	[ScopeNamePrefix("Input.")]
	public class InputChannelVm : ContainerViewModel, IOwnable, IInputChannelVm, IChannelVm, IHasCompensationSignalClipFlags
	{
		[ScopeIndexSpecifierProperty]
		public int ChannelNumber { get; set; }

		[AssignableAnalogueInputControl(nameof(Name), AnalogueInputParameterId.Name)]
		public LabelDisplayViewModel Name { get; private set; }

		[AssignableAnalogueInputControl(nameof(Label), AnalogueInputParameterId.Label)]
		public ValueDisplayStringViewModel Label { get; private set; }

		[AssignableAnalogueInputControl(nameof(ResetLabel), AnalogueInputParameterId.ResetLabel)]
		public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }

		[AssignableComponent(nameof(Ownership))]
		public IOwnership Ownership { get; private set; }

		[AssignableAnalogueInputControl(nameof(Attention), AnalogueInputParameterId.Attention)]
		public LedSwitchAssignerControlViewModel Attention { get; private set; }

		/// <summary>
		/// The assigned name is "Pad", not the property name, so renaming the property does not
		/// change how it is addressed.
		/// </summary>
		[AssignableAnalogueInputControl("Pad", AnalogueInputParameterId.Pad)]
		public LedSwitchAssignerControlViewModel PadEnable { get; private set; }


		/// <summary>
		/// Exposed as "Mode"; its ValueName decides which gain view model GetSelectedGainVm
		/// returns.
		/// </summary>
		[AssignableAnalogueInputControl("Mode", AnalogueInputParameterId.Mode)]
		public EnumValueNameAssignerControlViewModel MicLineSelect { get; private set; }

		[AssignableAnalogueInputControl(nameof(Mute), AnalogueInputParameterId.Mute)]
		public LedSwitchAssignerControlViewModel Mute { get; private set; }

		[AssignableAnalogueInputControl(nameof(SignalLevel), AnalogueInputParameterId.Level)]
		public MeterViewModel SignalLevel { get; private set; }

		/// <summary>
		/// Like PadEnable, the name "LevelClipFlag" differs from the property name.
		/// </summary>
		[AssignableAnalogueInputControl("LevelClipFlag", AnalogueInputParameterId.LevelClipFlag)]
		public LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }


		[AssignableAnalogueInputControl(nameof(UncompensatedSignalClipFlag), AnalogueInputParameterId.UncompensatedSignalClipFlag)]
		public LedSwitchAssignerControlViewModel UncompensatedSignalClipFlag { get; private set; }

		[AssignableAnalogueInputControl(nameof(CompensatedSignalClipFlag), AnalogueInputParameterId.CompensatedSignalClipFlag)]
		public LedSwitchAssignerControlViewModel CompensatedSignalClipFlag { get; private set; }


		/// <summary>
		/// Both gain view models always exist; the read-only gain properties below expose only the
		/// one matching the current mode.
		/// </summary>
		[AssignableComponent("Mic")]
		public IChannelGainVm MicViewModel { get; private set; }

		[AssignableComponent("Line")]
		public IChannelGainVm LineViewModel { get; private set; }

		/// <summary>
		/// Compares the selector's ValueName with the names of AnalogueInputMode.Mic and
		/// AnalogueInputMode.Line, so a ValueName of "Line" yields LineViewModel. Any other text
		/// yields null, which is why every caller uses the null-conditional operator.
		/// </summary>
		private IChannelGainVm GetSelectedGainVm()
		{
			return MicLineSelect.ValueName.Equals(AnalogueInputMode.Mic.ToString()) ? MicViewModel :
			       MicLineSelect.ValueName.Equals(AnalogueInputMode.Line.ToString()) ? LineViewModel : null;
		}

		/// <summary>
		/// Computed on each read with no backing field, so bindings refresh only when
		/// OnMicLineSelectPropertyChanged raises a notification for it.
		/// </summary>
		public RealValueViewModel RealValVm => GetSelectedGainVm()?.Gain.RealValueViewModel.Value;

		public ISelectableRealValue CurrentGain => GetSelectedGainVm()?.Gain;
		public ValueDisplayStringViewModel CurrentGainLabel => GetSelectedGainVm()?.GainLabel;

		private bool _isSelected;
		/// <summary>
		/// Setting IsSelected raises no PropertyChanged, unlike the mode-dependent properties.
		/// </summary>
		public bool IsSelected { get => _isSelected; set => _isSelected = value; }

		private void OnMicLineSelectPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only a ValueName change can alter the selected gain view model, so other property
			// changes on the selector are ignored.
			if (e.PropertyName.Equals("ValueName"))
			{
				// All three derived properties are notified together because each is computed from
				// GetSelectedGainVm.
				OnPropertyChanged(nameof(RealValVm));
				OnPropertyChanged(nameof(CurrentGain));
				OnPropertyChanged(nameof(CurrentGainLabel));
			}
		}

		public InputChannelVm()
		{
			// Each assignment expression has the declared property's type, so the interface-typed
			// Ownership, LineViewModel and MicViewModel are cast back to their concrete types when
			// passed as children. The line and mic view models receive this channel in their
			// constructors.
			AddChildren(
				Name = new LabelDisplayViewModel(),
				Label = new ValueDisplayStringViewModel(),
				ResetLabel = new LedSwitchAssignerControlViewModel(),
				Attention = new LedSwitchAssignerControlViewModel(),
				(Ownership = new InputChannelOwnershipViewModel()) as InputChannelOwnershipViewModel,
				PadEnable = new LedSwitchAssignerControlViewModel(),
				MicLineSelect = new GenericEnumValueNameAssignerControlViewModel(),
				Mute = new LedSwitchAssignerControlViewModel(),
				SignalLevel = new MeterViewModel(),
				SignalLevelClipFlag = new LedSwitchAssignerControlViewModel(),
				UncompensatedSignalClipFlag = new LedSwitchAssignerControlViewModel(),
				CompensatedSignalClipFlag = new LedSwitchAssignerControlViewModel(),
				(LineViewModel = new InputChannelLineVm(this)) as InputChannelLineVm,
				(MicViewModel = new InputChannelMicVm(this)) as InputChannelMicVm
				);

			// Subscribed after AddChildren, so MicLineSelect is already assigned when the handler
			// can first run. The handler is never removed, so the selector keeps a reference to
			// this channel.
			MicLineSelect.PropertyChanged += OnMicLineSelectPropertyChanged;
		}
	}

	/// <summary>
	/// Output channel view model. Most children bind through AssignableAnalogueOutputControl to
	/// AnalogueOutputParameterId. Gain and GainLabel are instead assignable controls and carry no
	/// parameter id.
	/// </summary>
	[ScopeNamePrefix("Output.")]
	public class OutputChannelVm : ContainerViewModel, IOutputChannelVm, IChannelVm
	{
		[ScopeIndexSpecifierProperty]
		public int ChannelNumber { get; set; }

		[AssignableAnalogueOutputControl(nameof(Name), AnalogueOutputParameterId.Name)]
		public LabelDisplayViewModel Name { get; private set; }

		[AssignableAnalogueOutputControl(nameof(Label), AnalogueOutputParameterId.Label)]
		public ValueDisplayStringViewModel Label { get; private set; }

		[AssignableAnalogueOutputControl(nameof(ResetLabel), AnalogueOutputParameterId.ResetLabel)]
		public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }


		/// <summary>
		/// Gain is a direct child here, rather than a value computed from a mode as on the input
		/// channel.
		/// </summary>
		[AssignableControl("Gain", null)]
		public RealAssignerControlViewModel Gain { get; private set; }

		[AssignableControl(nameof(GainLabel), null)]
		public LabelDisplayViewModel GainLabel { get; private set; }


		[AssignableAnalogueOutputControl(nameof(SignalLevel), AnalogueOutputParameterId.Level)]
		public MeterViewModel SignalLevel { get; private set; }

		[AssignableAnalogueOutputControl(nameof(SignalLevelClipFlag), AnalogueOutputParameterId.SignalClipFlag)]
		public LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }


		[AssignableAnalogueOutputControl(nameof(Attention), AnalogueOutputParameterId.Attention)]
		public LedSwitchAssignerControlViewModel Attention { get; private set; }

		[AssignableAnalogueOutputControl(nameof(Mute), AnalogueOutputParameterId.Mute)]
		public LedSwitchAssignerControlViewModel Mute { get; private set; }

		public OutputChannelVm()
		{
			// Unlike the input channel, nothing here subscribes to a child's events, so no
			// property of this class is derived from another.
			AddChildren(
				Name = new LabelDisplayViewModel(),
				Label = new ValueDisplayStringViewModel(),
				ResetLabel = new LedSwitchAssignerControlViewModel(),

				Gain = new RealAssignerControlViewModel(),
				GainLabel = new LabelDisplayViewModel(),

				SignalLevel = new MeterViewModel(),
				SignalLevelClipFlag = new LedSwitchAssignerControlViewModel(),

				Attention = new LedSwitchAssignerControlViewModel(),
				Mute = new LedSwitchAssignerControlViewModel()
				);
		}
	}

}
