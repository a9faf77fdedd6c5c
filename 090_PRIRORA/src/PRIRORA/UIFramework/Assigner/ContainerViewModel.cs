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

        /// <summary>
        /// Detaches every assigner control of this view model and of its child containers from its
        /// function, e.g. when the device it shows is removed.
        /// </summary>
        public void UnloadAllAssignerChildren()
        {
            foreach (ViewModel child in Children.ToArray())
            {
                if (child is AssignerControlViewModel control)
                    control.UnloadAssignerControl();
                else if (child is ContainerViewModel container)
                    container.UnloadAllAssignerChildren();
            }
        }
    }
}
