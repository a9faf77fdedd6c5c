using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// A control that provides a ratio/dB variable value (appropriate for gains).
    /// </summary>
    public class XmlFileDictionaryRegistryTree : SolutionStackRegistryTree<double>
    {
        private readonly MenuItemContextRegistryTree gainControl;

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlFileDictionaryRegistryTree" /> class with a managed function.
        /// </summary>
        /// <param name="control">The controlled function.</param>
        public XmlFileDictionaryRegistryTree(MenuItemContextRegistryTree control)
            : base(control)
        {
            gainControl = control;
        }

        protected override void RemoveResource()
        {
            // After the base step, the range is refreshed from the attached parameter.
            base.RemoveResource();
            UpdateRange();
        }

        /// <summary>
        /// Passes the range of the attached gain parameter to the control, if there is one.
        /// </summary>
        private void UpdateRange()
        {
            var gainParameter = SortNetwork as GainParameter;
            // A parameter that isn't a gain parameter clears the range to null instead of keeping
            // the old one.
            gainControl.OrderProcess = gainParameter != null ? gainParameter.Range : null;
        }
    }
}
