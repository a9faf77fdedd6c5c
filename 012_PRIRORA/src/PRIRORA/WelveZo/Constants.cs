/*
 * Holds the vendor identifier, built once from three ASCII bytes, that MessageComposer stamps on
 * every outgoing message.
 */
using DanteFacade.ConMon;
using PRIRORA.WelveZo;
using System.Diagnostics.CodeAnalysis;

namespace PRIRORA.WelveZo
{
    public static class Constants
    {
        private static readonly VendorId priroraVendorId = new VendorId(new[] {(byte) 'S', (byte) 'S', (byte) 'L'}); // PRIRORA

        public static VendorId PriroraVendorId
        {
            get { return priroraVendorId; }
        }
    }
}
