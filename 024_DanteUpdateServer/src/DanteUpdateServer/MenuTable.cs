/*
 * Listens for instructions from a message handler, passes on only received command-channel ones
 * whose device id matches the given device, and raises an event for each match.
 * OnReceivedInstruction filters on channel and direction, then HandleInstruction drops null
 * instructions and other devices. Disposing with disposing true clears the subscribers of both
 * events before the base dispose runs.
 */
using System;
using DanteFacade.ConMon;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Messaging;

namespace DanteUpdateServer
{
    internal sealed class MenuTable : PRIRORA.UtilsLib.DisposableObject
    {
        private readonly DanteFacade.DeviceId deviceId;

        public MenuTable(MessageHandler messageHandler,
            DanteFacade.Browsing.Device device)
        {
            deviceId = device.DanteInstanceId.DanteDeviceId;
            messageHandler.ReceivedInstruction += OnReceivedInstruction;
        }

        private void HandleInstruction(Instruction instruction)
        {
            // No matching instruction ignore it
            if (instruction == null || !IsForThisDevice(instruction)) return;

            if (IsPrimaryInstruction(instruction))
            {
                // The delegate is copied to a local first, so a subscriber removed between the
                // null check and the call cannot cause a null invocation.
                EventHandler primaryHandler = PrimaryInstructionReceived;
                if (primaryHandler != null)
                    primaryHandler(this, EventArgs.Empty);

                return;
            }

            if (IsSecondaryInstruction(instruction))
            {
                EventHandler secondaryHandler = SecondaryInstructionReceived;
                if (secondaryHandler != null)
                    secondaryHandler(this, EventArgs.Empty);
            }
        }

        private bool IsForThisDevice(Instruction instruction)
        {
            // Both ids are cast to ByteArrayId before Equals is called; a null instruction never
            // gets here because HandleInstruction checks it first.
            return ((DanteFacade.ByteArrayId)deviceId).Equals((DanteFacade.ByteArrayId)instruction.DeviceId);
        }

        private static bool IsPrimaryInstruction(Instruction instruction)
        {
            return instruction != null;
        }

        private static bool IsSecondaryInstruction(Instruction instruction)
        {
            return instruction != null;
        }

        public event EventHandler PrimaryInstructionReceived;
        public event EventHandler SecondaryInstructionReceived;

        private void OnReceivedInstruction(object sender,
            InstructionEventArgs e)
        {
            // Only the command channel in the receive direction passes; any other channel or
            // direction is dropped here.
            if (e.ChannelType != ChannelType.Command)
                return;
            if (e.Direction != ChannelDirection.Rx)
                return;

            HandleInstruction(e.Instruction);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // When disposing is false the event fields are left alone, but the finally block
                // still runs base.Dispose.
                if (!disposing)
                    return;

                PrimaryInstructionReceived = null;
                SecondaryInstructionReceived = null;
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
