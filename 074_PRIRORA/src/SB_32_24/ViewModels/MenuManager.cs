/*
 * Subclasses AssignableControlAttribute, restricting its constructor to a
 * ChannelSwitchInputParameterId passed with the caption list to the base.
 */
namespace SB_32_24.ViewModels
{
    using PRIRORA.SB_32_24;
    using PRIRORA.UIFramework.Assigner.Annotations;

    internal class MenuManager : AssignableControlAttribute
    {
        public MenuManager(string captionList, ChannelSwitchInputParameterId firstQuery) : base(captionList, firstQuery)
        { }
    }
}
