/*
 * View model for one numbered EQ band. It holds real-valued frequency, gain and Q controls with
 * their label displays, select and in LED switches, and a filter-type button. The constructor
 * creates and registers every child. LoadInScope then binds the children to named assigner
 * controls in three groups, and each group uses a different form of the scope so that the band
 * number shows up in a different place.
 */
using System.Collections.Generic;

namespace PRIRORA.UIFramework.Assigner
{
    public class EQBandVm : ContainerViewModel, ILoadsInAssignerScope
    {
        #region >>>>>>>>>>>>>>>>>>>>>>>>>>> Members/ variables  >>>>>>>>>>>>>>>>>>>>>>>>
        /// <summary>
        /// The band number is fixed at construction. LoadInScope uses it as the index of a child
        /// scope, as a suffix on switch names and inside the filter-type scope extension.
        /// </summary>
        private readonly int m_Number;
        #endregion

        public int Number{ get { return m_Number; } }


        ////////////////////////////////////////////////////////////////////
        #region >>>>>>>>>>>>>>>>>>>>>>> Construction/ Destruction >>>>>>>>>>>>>>>>>>>
        ////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Constructor
        /// </summary>
        public EQBandVm(int number)
        {
            m_Number = number;

            AddChildren
            (
                Frequency = new RealAssignerControlViewModel(), 
                FreqLabel = new LabelDisplayViewModel(),

                Gain = new RealAssignerControlViewModel(), 
                GainLabel = new LabelDisplayViewModel(), 

                Q = new RealAssignerControlViewModel(), 
                QLabel = new LabelDisplayViewModel(),

                Select = new LedSwitchAssignerControlViewModel(), 
                In = new LedSwitchAssignerControlViewModel(), 
                FilterTypeButton = new FilterTypeButtonVm() 
            );
        }

        public LedSwitchAssignerControlViewModel Select { get; private set; }
        public LedSwitchAssignerControlViewModel In { get; private set; }
        public RealAssignerControlViewModel Frequency { get; private set; }
        public LabelDisplayViewModel FreqLabel { get; private set; }
        public RealAssignerControlViewModel Gain { get; private set; }
        public LabelDisplayViewModel GainLabel { get; private set; }
        public RealAssignerControlViewModel Q { get; private set; }
        public LabelDisplayViewModel QLabel { get; private set; }
        public FilterTypeButtonVm FilterTypeButton { get; private set; }

		#region >>>>>>>>>>>>>>>>>>>>>>>> Scope Functions >>>>>>>>>>>>>>>>>>>>>>
		public void LoadInScope(AssignerScope assignerScope)
        {

            // Frequency, gain, Q and their displays are built in a new scope derived from the
            // given one, with Index set to the band number. Their names stay plain, such as
            // "Frequency" or "GainDisplay", because the number lives in the scope's index.
            new AssignerScope(assignerScope){Index = Number}.BuildAssignerControls
            (
                new Dictionary<IBuildsAssignerControl, string>
                {
                    {Frequency,"Frequency"},
                    {Gain,"Gain"},
                    {Q,"Q"},
                    {FreqLabel,"FreqDisplay" },
                    {GainLabel,"GainDisplay" },
                    {QLabel,"QDisplay" }
                }
            );

            // Select and In are built in the given scope itself with no index, so the band number
            // is appended to the name instead. For band 3 these become "Select3" and "In3".
            assignerScope.BuildAssignerControls
            (
                 new Dictionary<IBuildsAssignerControl, string>
                {
                    { Select,"Select" + Number},
					{In,"In" + Number }
                }                     
            );

            // The filter-type button loads through a scope extended with "B" plus the band number,
            // for example "B3" for band 3. Its own control names, "Type1" to "Type3" and
            // "FilterType", are therefore built from that extended scope.
            assignerScope.Extend("B"+Number).Load(FilterTypeButton);
        }

		#endregion
		#endregion
	}
}
