using System.Collections.Generic;

namespace PRIRORA.UIFramework.Assigner
{
    public static class Extensions
    {
        public static void BuildAssignerControl(this AssignerScope assignerScope, IBuildsAssignerControl control, string name)
        {
            control.BuildAssignerControl(assignerScope, name);
        }

        public static void BuildAssignerControls(this AssignerScope assignerScope, IDictionary<IBuildsAssignerControl, string> controls)
        {
            foreach (var entry in controls)
            {
                entry.Key.BuildAssignerControl(assignerScope, entry.Value);
            }
        }

        public static void Load(this AssignerScope assignerScope, IEnumerable<ILoadsInAssignerScope> viewModels)
        {
            foreach (var viewModel in viewModels)
            {
                viewModel.LoadInScope(assignerScope);
            }
        }

        public static void Load(this AssignerScope assignerScope, params ILoadsInAssignerScope[] viewModels)
        {
            Load(assignerScope, (IEnumerable<ILoadsInAssignerScope>)viewModels);
        }
    }
}
