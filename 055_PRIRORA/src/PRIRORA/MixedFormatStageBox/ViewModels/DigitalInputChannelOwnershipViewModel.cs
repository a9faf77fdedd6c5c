/*
 * Exposes the ownership state of one digital input channel as three child view models: a label for
 * the owner's name, an enum control for the local ownership state, and an LED switch tied to that
 * same state. The constructor creates all three and registers them with the container in a single
 * AddChildren call. The setters are private, so the references stay fixed once construction ends.
 */
using MixedFormatStageBox.ViewModels;
using PRIRORA.MixedFormatStageBox.ViewModels.Annotations;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.TempestDante.IODevice.ViewModels;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
	public sealed class DigitalInputChannelOwnershipViewModel : ContainerViewModel, IOwnership
	{
		/// <summary>
		/// Set only by the constructor through the private OwnerName setter.
		/// </summary>
		private LabelDisplayViewModel _ownerName;

		private EnumAssignerControlViewModel<OwnershipState> _localOwnership;

		private LedSwitchAssignerControlViewModel _localOwnershipSwitch;

        #region Ctor
        public DigitalInputChannelOwnershipViewModel()
        {
            this.AddChildren(new ViewModel[]
            {
                OwnerName = new LabelDisplayViewModel(),
                LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
                LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel()
            });
        }
        #endregion
        
        #region OwnerName
        [AssignableDigitalInputControl("OwnerName", DigitalInputParameterId.OwnerName)]
        public LabelDisplayViewModel OwnerName
        {
			get
			{
				return this._ownerName;
			}
			private set
			{
				this._ownerName = value;
			}
		}
        #endregion

        #region LocalOwnership
        [AssignableDigitalInputControl("LocalOwnership", DigitalInputParameterId.LocalOwnershipState)]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership
        {
			get
			{
				return this._localOwnership;
			}
			private set
			{
				this._localOwnership = value;
			}
		}
        #endregion 

        #region  LocalOwnershipSwitch

        /// <summary>
        /// Tagged with the same LocalOwnershipState id as LocalOwnership, so two controls share one
        /// parameter. This one uses the general AssignableControl attribute with a ".Switch" suffix
        /// instead of the digital-input attribute.
        /// </summary>
        [AssignableControl("LocalOwnershipSwitch", DigitalInputParameterId.LocalOwnershipState, ".Switch")]
		public LedSwitchAssignerControlViewModel LocalOwnershipSwitch
        {
			get
			{
				return this._localOwnershipSwitch;
			}
			private set
			{
				this._localOwnershipSwitch = value;
			}
		}
		#endregion
	}
}
