/*
 * Represents one digital input channel as a container of seven child controls: name and label
 * displays, a label-reset switch, a nested ownership view model, a mute switch, a signal meter and
 * a clip indicator. The constructor creates all of them and registers them in one AddChildren
 * call. The setters are private, so the children are fixed after construction. Each control
 * property is tagged with a display name and a DigitalInputParameterId. ChannelNumber is the only
 * property with a public setter.
 */
using MixedFormatStageBox.ViewModels;
using PRIRORA.MixedFormatStageBox.ViewModels.Annotations;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
	[ScopeNamePrefix("DigitalInput.")]
	public class DigitalInputChannelViewModel : ContainerViewModel, IInputChannelVm, IChannelVm, IHasMute, IHasSignalLevel, IOwnable
	{
		private int _channelNumber;

		private LabelDisplayViewModel _name;

		private ValueDisplayStringViewModel _label;

		private LedSwitchAssignerControlViewModel _resetLabel;

		private IOwnership _ownership;

		private LedSwitchAssignerControlViewModel _mute;

		private MeterViewModel _signalLevel;

		private LedSwitchAssignerControlViewModel _signalLevelClipFlag;

		#region Ctor
		public DigitalInputChannelViewModel()
		{
			// Ownership is typed as IOwnership, so its assignment is cast back to the concrete
			// class to fit the ViewModel array. Because the object was just created as that class,
			// the as-cast returns the same instance and never null.
			this.AddChildren(new ViewModel[]
			{
				Name = new LabelDisplayViewModel(),
				Label = new ValueDisplayStringViewModel(),
				ResetLabel = new LedSwitchAssignerControlViewModel(),
				(Ownership = new DigitalInputChannelOwnershipViewModel()) as DigitalInputChannelOwnershipViewModel,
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
				return _channelNumber;
			}
			set
			{
				_channelNumber = value;
			}
		}
		#endregion

		#region Name
		[AssignableDigitalInputControl("Name", DigitalInputParameterId.Name1)]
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
		/// <summary>
		/// Name maps to Name1 and Label maps to Name2.
		/// </summary>
		[AssignableDigitalInputControl("Label", DigitalInputParameterId.Name2)]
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
		[AssignableDigitalInputControl("ResetLabel", DigitalInputParameterId.ResetLabel)]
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

		#region Ownership
		/// <summary>
		/// Tagged as a component rather than a control. The ownership controls live on the nested
		/// view model, not on this class.
		/// </summary>
		[AssignableComponent("Ownership")]
		public IOwnership Ownership
        {
			get
			{
				return this._ownership;
			}
			private set
			{
				this._ownership = value;
			}
		}
		#endregion

		#region Mute
		/// <summary>
		/// Mute is tagged with the Value member of DigitalInputParameterId.
		/// </summary>
		[AssignableDigitalInputControl("Mute", DigitalInputParameterId.Value)]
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
		[AssignableDigitalInputControl("SignalLevel", DigitalInputParameterId.MeterSlot)]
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
		/// The clip flag is a separate switch tagged with SignalOverload, apart from the meter's
		/// MeterSlot id.
		/// </summary>
		[AssignableDigitalInputControl("SignalLevelClipFlag", DigitalInputParameterId.SignalOverload)]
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
