using PRIRORA.WelveZo.Annotations;
using PRIRORA.WelveZo;

namespace PRIRORA.DanteSerialUpdate
{
    /// <summary>
    /// The <c>DeviceParameterId</c> specifies the type of parameter that you can get or update in <c>DeviceParameter</c>.
    /// </summary>
    [VersionActionAttribute(0, 0, 0)]
    public enum DeviceParameterId
    {
        /// <summary>
        /// Serial data.
        /// </summary>
        SerialData = 0,   

        /// <summary>
        /// DAN device static protection.
        /// </summary>
        DeviceProtect = 1,   
    }
}
