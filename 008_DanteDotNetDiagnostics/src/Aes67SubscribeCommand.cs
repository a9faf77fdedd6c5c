/*
 * Implements a console command that subscribes a receive channel of a routing device to one slot
 * of an AES67 flow, picking the flow by the session name in its SDP. Subscribe first gets the
 * device and channel through DetachTreeNode, then reads the name and slot arguments. It scans
 * every valid SDP descriptor for a case-sensitive session-name match and asks the device to set an
 * Aes67Subscription built from that SDP's Guid and the slot. A failed lookup or a missing or
 * unparsable argument ends the command with no output; only an unmatched session name prints a
 * message.
 */
using System;
using System.Linq.Expressions;
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;
using DanteFacade.Browsing;
using DanteFacade.Routing;


namespace DanteDotNet.Diagnostics
{
    internal class Aes67SubscribeCommand : MethodSerializer
    {
        /// <summary>
        /// Session name of the SDP
        /// </summary>
        private static readonly Argument NameArg = new MandatoryArgument("name",
            "Session name of the SDP describing the AES67 flow.");

        /// <summary>
        /// AES67 slot number
        /// </summary>
        private static readonly Argument SlotArg = new MandatoryArgument("slot",
            "Slot in the AES67 flow to subscribe to.");

        /// <summary>
        /// A new Cmd is built on every read, binding Subscribe as the handler with NameArg and
        /// SlotArg as its arguments.
        /// </summary>
        public override Cmd Cmd
        {
            get
            {
                return new Cmd("AES67Subscribe",
                    "Subscribes an RX channel to an AES67 flow; use SUBscribe command to clear RX channel's subscription.",
                    Subscribe,
                    managerCache,
                    namePosition,
                    NameArg,
                    SlotArg);
            }
        }

        private void Subscribe(UserArgumentValues args)
        {
            RoutingDevice device;
            RxChannel channel;
            // DetachTreeNode supplies both device and channel through out parameters; when it
            // fails, the command stops before any argument is read.
            if (!DetachTreeNode(args, out device, out channel))
            {
                return;
            }

            string sdpName;
            if (!args.GetValueForArgument(NameArg.Name, out sdpName))
            {
                return;
            }

            string slotIndex;
            int slotNumber;
            // The slot text must parse as an Int32: "3" gives 3, while "x" ends the command
            // silently.
            if (!args.GetValueForArgument(SlotArg.Name, out slotIndex)
                || !Int32.TryParse(slotIndex, out slotNumber))
            {
                return;
            }

            Sdp matchedSdp = null;
            // The loop never breaks, so if several SDPs share the session name, the last one found
            // is used.
            foreach (Sdp sdp in Sdp.GetAllValidSdpDescriptors())
            {
                if (sdp.Session.Name.Equals(sdpName, StringComparison.Ordinal))
                {
                    matchedSdp = sdp;
                }
            }

            if (matchedSdp == null)
            {
                Console.WriteLine("Could not find an SDP with that session name.");
                return;
            }
            // The text pairs channel@device with slot@name, joined by an arrow pointing at the
            // receiving channel.
            string request = $"{channel}@{device}" + " <- " + $"{slotNumber}@{sdpName}";
            device.SetSubscription(channel,
                new Aes67Subscription(matchedSdp.Guid, (ushort) slotNumber));
            // This prints after SetSubscription returns and only reports that the request was
            // made.
            Console.WriteLine("Requested " + request);
        }
    }
}
