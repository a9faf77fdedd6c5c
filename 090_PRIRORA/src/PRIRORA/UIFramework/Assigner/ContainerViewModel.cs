using System.Linq;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// A view model made of child view models, such as the assigner control view models of a
    /// channel strip.
    /// </summary>
    public abstract class ContainerViewModel : ViewModel
    {
        protected ContainerViewModel()
        {
        }

        /// <summary>
        /// Loads, in order, every child that loads in a scope.
        /// </summary>
        protected void LoadAllScopedChildren(AssignerScope assignerScope)
        {
            assignerScope.Load(Children.OfType<ILoadsInAssignerScope>().ToArray());
        }
    }
}
