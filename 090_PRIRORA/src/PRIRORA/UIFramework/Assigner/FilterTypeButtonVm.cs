/*
 * View model for a three-way filter-type selector made of three LED switches and a label that
 * shows the filter type. LoadInScope binds these to named assigner controls. Cycle advances the
 * selection by pressing the next switch according to which LED is lit. It can be called directly
 * or through CycleCommand, which lets a UI bind to it.
 */
using System.Collections.Generic;
using System.Windows.Input;
using AttachedCommandBehavior;
namespace PRIRORA.UIFramework.Assigner
{
    public class FilterTypeButtonVm : ContainerViewModel, ILoadsInAssignerScope
    {
        readonly ICommand m_CycleCommand;
        public FilterTypeButtonVm()
        {
            AddChildren
            (
                BandType1 = new LedSwitchAssignerControlViewModel(), 
                BandType2 = new LedSwitchAssignerControlViewModel(), 
                BandType3 = new LedSwitchAssignerControlViewModel(), 
                BandFilterType = new LabelDisplayViewModel()  
            );
            // The command is created once and returned by CycleCommand on every read. Its delegate
            // ignores the command parameter and just calls Cycle.
            m_CycleCommand = new SimpleCommand { ExecuteDelegate = OnCycle };
        }
        public LedSwitchAssignerControlViewModel BandType1 { get; private set; }
        public LedSwitchAssignerControlViewModel BandType2 { get; private set; }
        public LedSwitchAssignerControlViewModel BandType3 { get; private set; }
        public LabelDisplayViewModel BandFilterType { get; private set; }
       

		#region >>>>>>>>>>>>>>>>>>>>>>>> Scope Functions >>>>>>>>>>>>>>>>>>>>>>
		public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls
            (

                new Dictionary<IBuildsAssignerControl, string>
                {
                    {BandType1, "Type1"},
                    {BandType2, "Type2"},
                    {BandType3,"Type3"},
                    {BandFilterType,"FilterType"}
                }
            );

            // The maximum label length is set only after the controls have been built from the
            // scope.
            BandFilterType.MaxLabelLength = 6;
        }

		#endregion

		/// <summary>
		/// LEDs are checked in order, type 1 then type 2. If type 1 is lit, type 2 is pressed; if
		/// type 2 is lit, type 3 is pressed; otherwise, including when type 3 or no LED is lit,
		/// type 1 is pressed. If types 1 and 2 were both lit, only type 2 gets pressed.
		/// </summary>
		public void Cycle()
        {
            if (BandType1.BoolLedState)
                BandType2.SendPress();

            else if( BandType2.BoolLedState)
                BandType3.SendPress();

            else
            BandType1.SendPress();
        }

        public ICommand CycleCommand
        {
            get { return m_CycleCommand; }
        }

        void OnCycle(object parameter)
        {
            Cycle();
        }
    }
}
