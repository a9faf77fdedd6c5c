/*
 * Represents one digital output channel with six child controls: name and label displays, a
 * label-reset switch, a mute switch, a signal meter and a clip indicator. All six are created in
 * the constructor and registered in a single AddChildren call. Their setters are private, so the
 * children never change afterwards, and only ChannelNumber can be set from outside. Each control
 * is tagged with a display name and a DigitalOutputParameterId. Unlike the digital input channel,
 * it has no ownership component and does not implement IOwnable.
 */
using MixedFormatStageBox.ViewModels;
using PRIRORA.MixedFormatStageBox.ViewModels.Annotations;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;


namespace PRIRORA.MixedFormatStageBox.ViewModels
{
	[ScopeNamePrefix("DigitalOutput.")]
	public class DigitalOutputChannelViewModel : ContainerViewModel, IOutputChannelVm, IChannelVm, IHasMute, IHasSignalLevel
	{
		private int _channelNumber;

		private LabelDisplayViewModel _name;

		private ValueDisplayStringViewModel _label;

		private LedSwitchAssignerControlViewModel _resetLabel;

		private LedSwitchAssignerControlViewModel _mute;

		private MeterViewModel _signalLevel;

		private LedSwitchAssignerControlViewModel _signalLevelClipFlag;

		#region Ctor
		public DigitalOutputChannelViewModel()
		{
			// Each assignment in the initializer both stores the field and yields the same object
			// into the array. The stored references and the registered children are therefore the
			// same instances.
			this.AddChildren(new ViewModel[]
			{
				Name = new LabelDisplayViewModel(),
				Label = new ValueDisplayStringViewModel(),
				ResetLabel = new LedSwitchAssignerControlViewModel(),
				Mute = new LedSwitchAssignerControlViewModel(),
				SignalLevel = new MeterViewModel(),
				SignalLevelClipFlag = new LedSwitchAssignerControlViewModel()
			});
		}

		#endregion

		#region ChannelNumber
		/// <summary>
		/// Marked as the scope index specifier. The setter is plain and raises no change
		/// notification.
		/// </summary>
		[ScopeIndexSpecifierProperty]
		public int ChannelNumber
        {
			get
			{
				return this._channelNumber;
			}
			set
			{
				this._channelNumber = value;
			}
		}
		#endregion

		#region Name
		/// <summary>
		/// Name maps to Name1, and Label below maps to Name2.
		/// </summary>
		[AssignableDigitalOutputControl("Name", DigitalOutputParameterId.Name1)]
		public LabelDisplayViewModel Name
        {
			get
			{
				return this._name;
			}
			private set
			{
				this._name = value;
			}
		}
		#endregion

		#region Label
		[AssignableDigitalOutputControl("Label", DigitalOutputParameterId.Name2)]
		public ValueDisplayStringViewModel Label
        {
			get
			{
				return this._label;
			}
			private set
			{
				this._label = value;
			}
		}
		#endregion

		#region ResetLabel
		[AssignableDigitalOutputControl("ResetLabel", DigitalOutputParameterId.ResetLabel)]
		public LedSwitchAssignerControlViewModel ResetLabel
        {
			get
			{
				return this._resetLabel;
			}
			private set
			{
				this._resetLabel = value;
			}
		}
		#endregion

		#region Mute
		/// <summary>
		/// Mute is tagged with DigitalOutputParameterId.Mute.
		/// </summary>
		[AssignableDigitalOutputControl("Mute", DigitalOutputParameterId.Mute)]
		public LedSwitchAssignerControlViewModel Mute
        {
			get
			{
				return this._mute;
			}
			private set
			{
				this._mute = value;
			}
		}
		#endregion

		#region SignalLevel
		[AssignableDigitalOutputControl("SignalLevel", DigitalOutputParameterId.MeterSlot)]
		public MeterViewModel SignalLevel
        {
			get
			{
				return this._signalLevel;
			}
			private set
			{
				this._signalLevel = value;
			}
		}
		#endregion

		#region SignalLevelClipFlag
		/// <summary>
		/// The clip flag is tagged with SignalOverload, apart from the meter's MeterSlot id.
		/// </summary>
		[AssignableDigitalOutputControl("SignalLevelClipFlag", DigitalOutputParameterId.SignalOverload)]
		public LedSwitchAssignerControlViewModel SignalLevelClipFlag
        {
			get
			{
				return this._signalLevelClipFlag;
			}
			private set
			{
				this._signalLevelClipFlag = value;
			}
		}
		#endregion
	}
}
