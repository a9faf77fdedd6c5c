namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// A gain the user can select and change: the focus view's keys step
    /// <see cref="RealValueViewModel"/> of the channel's current gain.
    /// </summary>
    public interface ISelectableRealValue
    {
        RealAssignerControlViewModel RealValueViewModel { get; }
    }
}
