using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.DanteStageBox;
using TempestDante.IODevice.ViewModels;


namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// Holds the Fan related information.
    /// </summary>
    [ScopeNamePrefix("Fan.")]
    public sealed class FanViewModel : ContainerViewModel
    {
        private int _fanIndex;
        private LedAssignerControlViewModel _status;
        private RealAsIntAssignerControlViewModel _speed;

        /// <summary>
        /// Creates a FanViewModel and its subviewmodels.
        /// </summary>
        public FanViewModel()
        {
            // Status and Speed are assigned and registered as children in one step, so both exist
            // before any indexed assignment.
            AddChildren(
                (Status = new LedAssignerControlViewModel()),
                (Speed = new RealAsIntAssignerControlViewModel()));
        }

        /// <summary>
        /// Gets or sets the index of the fan provided by an indexed Assign method.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int Number
        {
            get { return _fanIndex; }
            set { _fanIndex = value; }
        }


        /// <summary>
        /// Backend wrapper for the fan status (On/Off).
        /// </summary>
        [FanControl("Status", FanParameterId.Status)]
        public LedAssignerControlViewModel Status
        {
            get { return _status; }
            private set { _status = value; }
        }
        /// <summary>
        /// Backend wrapper for the fan speed.
        /// </summary>
        [FanControl("Speed", FanParameterId.SpeedRpm)]
        public RealAsIntAssignerControlViewModel Speed
        {
            get { return _speed; }
            private set { _speed = value; }
        }
    }
}
