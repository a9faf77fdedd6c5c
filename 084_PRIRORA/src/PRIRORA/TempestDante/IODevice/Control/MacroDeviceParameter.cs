using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Parameters;

namespace PRIRORA.TempestDante.IODevice.Control
{
    /// <summary>
    ///     Base class for device parameters that perform some action in the device.
    /// </summary>
    /// <remarks>This allows us to actuate button presses in standard/ custom GUIs e.g. factory reset/ reset gain to 0dB</remarks>
    public abstract class MacroDeviceParameter : BoolDeviceParameter<bool>
    {
        /// <summary>
        /// Null when the host is not a Dante device driver; buffering is then skipped but the
        /// action still fires.
        /// </summary>
        private ConMonDeviceHost _host;

        protected MacroDeviceParameter(ParameterContext context) : base(context.Host)
        {
            if (context.Host is DanteDeviceDriver danteDeviceDriver)
            {
                _host = danteDeviceDriver.ConMonDeviceHost;
            }
        }


        private void WithConMonDevice<T>(System.Func<ConMonDevice, T> with)
        {
            _host?.CheckTreeNode(with);
        }


        public sealed override void BuildNetParameter()
        {
            NetParameter = new PulseParameter(Name, this);
        }

        /// <summary>
        ///     All parameter values are auto-generated.
        /// </summary>
        public sealed override bool ConvertFormattedValueToNativeValue(bool formattedValue, out bool nativeValue)
        {
            nativeValue = formattedValue;
            return true;
        }
        
        /// <summary>
        ///     All parameter values are auto-generated.
        /// </summary>
        public sealed override bool ConvertNativeValueToFormattedValue(bool nativeValue, out bool formattedValue)
        {
            formattedValue = nativeValue;
            return true;
        }
        
        /// <summary>
        ///     Formatted value is always false.
        /// </summary>
        public sealed override bool FormattedValue => false;

        /// <summary>
        ///     Native value is always false.
        /// </summary>
        public sealed override bool GetCurrentNativeValue(out bool nativeValue)
        {
            nativeValue = false;
            return true;
        }

        
        /// <summary>
        ///     We modify request set so that we only fire on transition true
        /// </summary>
        public sealed override bool RequestSet(bool value)
        {
            if (!value)
            {
                return false;
            }
            return SetValueInHost(true);
        }

        protected abstract void Fire();
        
        /// <summary>
        ///     Invokes Fire() to perform the action. 
        /// </summary>
        protected sealed override bool SetValueInHost(bool formattedValue)
        {
            if (!formattedValue)
            {
                return false;
            }
            // Device messages are buffered while the action runs, and the finally block stops
            // buffering even if Fire throws.
            WithConMonDevice(StartBuffering);
            try
            {
                Fire();
            }
            finally
            {
                WithConMonDevice(StopBuffering);
            }
            
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    _host = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private bool StartBuffering(ConMonDevice arg)
        {
            return arg.StartBuffering(this);
        }

        private bool StopBuffering(ConMonDevice arg)
        {
            return arg.StopBuffering(this);
        }
    }
}
