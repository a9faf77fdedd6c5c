/*
 * Integer parameter controller that only accepts a ProcessCollectionDriveConverter, passed
 * unchanged to the base.
 */
using PRIRORA.SolraLor.GenericControl;

namespace SolraLor.GenericControl
{
    internal class PcitureQueueDriveConverter : ParameterController<int>
    {
        public PcitureQueueDriveConverter(ProcessCollectionDriveConverter function) : base(function)
        {
        }
    }
}
