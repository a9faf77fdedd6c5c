/*
 * View model for a simple filter band with a select switch, an in switch, a real-valued frequency
 * control and its label display. The constructor creates and registers the four children, and
 * LoadInScope binds each one to a fixed assigner control name within whatever scope it receives.
 */
using System.Collections.Generic;
namespace PRIRORA.UIFramework.Assigner
{
    public class FilterBandVm : ContainerViewModel, ILoadsInAssignerScope
    {
		/// <summary>
		/// Constructor
		/// </summary>
		public FilterBandVm()
        {
            AddChildren
            (
                Select = new LedSwitchAssignerControlViewModel(),
                Frequency = new RealAssignerControlViewModel(),
                In = new LedSwitchAssignerControlViewModel(),
                FreqLabel = new LabelDisplayViewModel()
            );
        }

        public LedSwitchAssignerControlViewModel Select{ get; private set; }
        public RealAssignerControlViewModel Frequency { get; private set; }
        public LedSwitchAssignerControlViewModel In { get; private set; }
        public LabelDisplayViewModel FreqLabel { get; private set; }

		#region >>>>>>>>>>>>>>>>>>>>>>>> Scope Functions >>>>>>>>>>>>>>>>>>>>>>
		public void LoadInScope(AssignerScope assignerScope)
        {
            // No index or number is added here, so which band these controls bind to depends
            // entirely on the scope passed in. The label binds to "Display", not "FreqDisplay" as
            // in the EQ band.
            assignerScope.BuildAssignerControls
            (

                new Dictionary<IBuildsAssignerControl, string>
                {
                    {Select,"Select" },
                    {Frequency,"Frequency" },
                    {In,"In"},
                    {FreqLabel,"Display" }

                }
            );
        }
		#endregion
	}
}
