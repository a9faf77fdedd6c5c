/*
 * Represents one power supply unit of a stage box with a single LED Status control tagged with a
 * PSU parameter id, plus a Number marked as the scope index that code in this assembly sets to
 * tell units apart.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    [ScopeNamePrefix("PSU.")]
    public sealed class PsuViewModel : ViewModel
    {
        private int m_number;
        private LedAssignerControlViewModel m_status;

        public PsuViewModel()
        {
            Status = new LedAssignerControlViewModel();
        }

        [ScopeIndexSpecifierProperty]        
        public int Number
        {
            get { return m_number; }
            internal set { m_number = value; }
        }
        [PsuControl("Status", PsuParameterId.Status)]
        public LedAssignerControlViewModel Status
        {
            get { return m_status; }
            private set { m_status = value; }
        }
    }
}
