/*
 * Holds the ownership controls of an analogue input channel: an owner name label, a local
 * ownership value of type OwnershipState and a local ownership switch, all created and registered
 * as children in the constructor. The channel reaches this object only through the IOwnership
 * interface.
 */
namespace PRIRORA.SB_16_12.ViewModels
{
    using UIFramework.Assigner;
    using UIFramework.Assigner.Annotations;
    using UIFramework;
    using TempestDante.IODevice.ViewModels;
    using WelveZo.Ownership;
    using global::SB_16_12.ViewModels;

    public sealed class AnalogueInputChannelOwnershipViewModel : 
        ContainerViewModel,
        IOwnership
    {
        public AnalogueInputChannelOwnershipViewModel()
        {
            AddChildren(
                OwnerName = new LabelDisplayViewModel(),
                LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(), 
                LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel());
        }

        [AnalogueInputControl("OwnerName", AnalogueInputParameterId.OwnerAttribute)]
        public LabelDisplayViewModel OwnerName { get; private set; }

        [AnalogueInputControl("LocalOwnership", AnalogueInputParameterId.LocalOwnershipAttribute)]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

        /// <summary>
        /// The switch is bound to the same parameter id as LocalOwnership and is told apart from it
        /// by the ".Switch" suffix argument.
        /// </summary>
        [AssignableControl("LocalOwnershipSwitch", AnalogueInputParameterId.LocalOwnershipAttribute, ".Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }
    }
}
