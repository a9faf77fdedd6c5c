using PRIRORA.IODevice.Parameter;

namespace PRIRORA.IODevice.Control
{
    // Provides the context with the creation of a device parameter
    public class ParameterContext
    {
        // The host to which this parameter will belong
        private IHostsDeviceParameters host_;
        // The name of the parameter
        private string name_;

        public ParameterContext()
        {
        }

        public IHostsDeviceParameters Host
        {
            get { return host_; }
            set { host_ = value; }
        }

        public string Name
        {
            get { return name_; }
            set { name_ = value; }
        }
    }
}
