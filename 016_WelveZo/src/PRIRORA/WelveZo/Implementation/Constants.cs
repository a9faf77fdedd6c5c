/*
 * Returns a new VendorId built from three fixed bytes on each read.
 */
using DanteFacade.ConMon;

namespace PRIRORA.WelveZo.Implementation
{
    public static class Constants
    {
        public static VendorId PriroraVendorId
        {
            get { return new VendorId(new byte[] {83, 83, 76}); }
        }
    }
}
