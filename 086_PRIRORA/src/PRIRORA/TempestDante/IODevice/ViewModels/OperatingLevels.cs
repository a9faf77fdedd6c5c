using System.Collections.Generic;
using System.Linq;
using PRIRORA.DanteStageBox;
using PRIRORA.WelveZo;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// The operating levels a device offers: the integer set given to its operating level
    /// parameter (<see cref="DeviceParameterId.OperatingLevel"/>). No set is given to it in this
    /// code base, so the list is empty and only the device's own level shows.
    /// </summary>
    public static class OperatingLevels
    {
        public static IEnumerable<int> Values
        {
            get
            {
                return typeof(DeviceParameterId).GetField(nameof(DeviceParameterId.OperatingLevel))
                    .GetCustomAttributes(typeof(IntegerSetAttribute), false)
                    .Cast<IntegerSetAttribute>()
                    .SelectMany(set => set.Ints);
            }
        }
    }
}
