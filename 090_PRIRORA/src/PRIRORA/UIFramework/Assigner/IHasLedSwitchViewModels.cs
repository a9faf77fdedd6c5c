using System.Collections.Generic;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// A set of LED switches that a menu or a button offers the user.
    /// </summary>
    public interface IHasLedSwitchViewModels
    {
        IEnumerable<LedSwitchAssignerControlViewModel> Switches { get; }
    }
}
