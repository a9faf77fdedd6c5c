/*
 * Reads the connection address of the second media entry of an SDP.
 */
using System.Net;
using DanteFacade.Browsing;

namespace PRIRORA.DanteDotNet.Browsing
{
    public static class SdpExtensions
    {
        public static IPAddress GetSecondaryConnectionAddress(this Sdp sdp)
        {
            // Any count other than exactly two media entries yields IPAddress.None.
            if (sdp.Medias.Count != 2)
            {
                return IPAddress.None;
            }

            return sdp.Medias[1].ConnectionAddress;
        }
    }
}
