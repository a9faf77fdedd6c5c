/*
 * Represents one fan of a stage box as a view model with two assignable controls, Status as an LED
 * and Speed as a real value shown as an integer, each tagged with a fan parameter id. Number tells
 * fans apart, and because its setter is internal it is assigned only from within this assembly.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    [ScopeNamePrefix("Fan.")]
    public sealed class FanViewModel : ViewModel
    {
        private int m_number;
        private LedAssignerControlViewModel m_status;
        private RealAsIntAssignerControlViewModel m_speed;

        /// <summary>
        /// Both controls are created here, so neither is null once the fan view model exists.
        /// </summary>
        public FanViewModel()
        {
            Status = new LedAssignerControlViewModel();
            Speed = new RealAsIntAssignerControlViewModel();
        }

        [ScopeIndexSpecifierProperty]
        public int Number
        {
            get { return m_number; }
            internal set { m_number = value; }
        }
        [FanControl("Status", FanParameterId.Status)]
        public LedAssignerControlViewModel Status
        {
            get { return m_status; }
            private set { m_status = value; }
        }
        [FanControl("Speed", FanParameterId.Speed)]
        public RealAsIntAssignerControlViewModel Speed
        {
            get { return m_speed; }
            private set { m_speed = value; }
        }
    }
}
