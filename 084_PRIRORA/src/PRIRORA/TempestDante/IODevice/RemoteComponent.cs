#region Using Directives

using PRIRORA.WelveZo;
using PRIRORA.IODevice.Parameter;
using PRIRORA.TempestDante.IODevice.Control;
#endregion // Using Directives

namespace PRIRORA.TempestDante.IODevice
{
    #region class RemoteComponent
    /// <summary>
    /// Remote component whose state updates are passed on to a device
    /// parameter.
    /// </summary>
    public class RemoteComponent
      : WelveZo.RemoteComponent
    {
        #region Constants

        // The default scheduling period, in milliseconds.
        public const uint DefaultRequestPeriodMilliseconds = 50;

        #endregion // Constants

        #region Attributes

        /// <summary>
        /// Parameter that processes the component's native state.
        /// </summary>
        private readonly DeviceParameter updateParameter;

        #endregion // Attributes

        #region Constructors

        /// <summary>
        /// Initialize a new instance using the specified values.
        /// </summary>
        /// <param name="id">
        /// Identifier of the component.
        /// </param>
        /// <param name="deviceParameter">
        /// Parameter that receives the component's state.
        /// </param>
        public RemoteComponent(
          ComponentId
          id,
          DeviceParameter
          deviceParameter )
          : base( id )
        {
            this.updateParameter =
              deviceParameter;

            // A parameter that implements ISlavedToRemoteComponent gets a back-reference to this
            // component.
            var slaved =
                  deviceParameter as ISlavedToRemoteComponent;
            if ( slaved != null )
            {
                slaved.RemoteComponent =
                  this;
            }

            // Every component starts with a 50 ms scheduling period.
            SchedulingPeriodMilliseconds =
              RemoteComponent.DefaultRequestPeriodMilliseconds;
        }

        #endregion // Constructors

        protected override bool UpdateState(
          object
          state )
        {
            var parameter =
                  this.updateParameter;
            // The parameter decides how the state is handled, and its boolean result is returned
            // as the update result.
            return parameter.ProcessNativeValue( state );
        }
    }
    #endregion // class RemoteComponent
}
