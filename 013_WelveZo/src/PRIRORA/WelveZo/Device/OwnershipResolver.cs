using System;
using System.Linq;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Device
{
    /// <summary>
    /// The class is capable of resolving a DANTE device with a given
    /// network device name into its ownership id. See <see cref="Resolve"/>.
    /// </summary>
    public sealed class OwnershipResolver
    {
    

        /// <summary>
        /// Attempts to resolve the given {@code ownerNameString} into an instance of
        /// <see cref="DanteFacade.Browsing.Device"/>. </summary>
        /// <param name="ownerNameString"> the owner name
        /// </param>
        public DanteFacade.Browsing.Device ResolveNameToDevice(String ownerNameString)
        {
            PriroraAssert.Assert(ownerNameString != null, "ownerNameString != null");

            // Returns the first device whose name matches exactly, using a case-sensitive
            // comparison, or null when none matches.
            return DanteFacade.Browsing.Device.GetAllValidDevices().FirstOrDefault(d=>d.Name == ownerNameString);
            
        }



        public OwnerId Resolve(OwnerName ownerName)
        {

            PriroraAssert.Assert(ownerName != null, "ownerName != null");

            // OwnerName.None maps straight to OwnerId.None without a device lookup.
            if(ownerName.Equals(OwnerName.None))
            {
                return OwnerId.None;
            }

            var nameString = ownerName.ToString();

            var device = ResolveNameToDevice(nameString);
            if(device == null)
            {
                // Returns null when no device matches, which is distinct from OwnerId.None;
                // callers have to handle both.
                return null;
            }


            return device.DanteInstanceId.ToOwnerId();
        }


    }
}
