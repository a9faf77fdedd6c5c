using System;
using DanteFacade;
using DanteFacade.Browsing;
using DanteFacade.ConMon;


using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Messaging;
using PRIRORA.UtilsLib;

namespace DanteUpdateServer
{
    /// <summary>
    /// Device-side implementation of the client side IReadAdvertisedProductIdentityDecoder interface.
    /// </summary>
    sealed class TreeNodeTree : DisposableObject
    {
        #region Construction & Destruction

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceConMonMessageHandler"></param>
        /// <param name="device"></param>
        public TreeNodeTree(MessageHandler deviceConMonMessageHandler, Device device)
        {
            // set DeviceId
            m_localDeviceId = device.DanteInstanceId.DanteDeviceId;

            // hook MessageHandler ReceivedInstruction event
            deviceConMonMessageHandler.ReceivedInstruction += HandleReceivedInstruction;
        }

        #endregion


        #region Events


        /// <summary>
        /// Reads Product Identifier command received event
        /// </summary>
        public event EventHandler currentTimer;


        /// <summary>
        /// Reads Device Identifier command received event
        /// </summary>
        public event EventHandler firstOptions;

        #endregion


        #region Helper Methods


        /// <summary>
        /// Processes an instruction targeting this device
        /// </summary>
        /// <param name="instruction"></param>
        void ProcessInstruction(Instruction instruction)
        {
            // check if this is the targeted device and instruction is not null
            if (instruction == null ||
                !TestDeviceId(instruction)
               )
            {
                return;
            }

            // Because this test holds for any non-null instruction, the device identifier event
            // takes precedence and the product identifier branch below is reached only if it
            // fails.
            if (TestReadDeviceId(instruction))
            {
                OnReadDeviceIdArrived();
            }
            else
            {
                if (TestReadProductId(instruction))
                {
                    OnReadProductIdArrived();
                }
            }
        }

        /// <summary>
        /// Determines whether instruction targets this device
        /// </summary>
        /// <param name="instruction">Instruction to test</param>
        /// <returns>True if device id matches; false otherwise</returns>
        bool TestDeviceId(Instruction instruction)
        {
            // Only instructions whose device id equals the local device's id are handled; all
            // others are ignored.
            return m_localDeviceId.Equals(instruction.DeviceId);
        }


        /// <summary>
        /// Tests instruction for a read device identifier command
        /// </summary>
        /// <param name="instruction">Instruction to test</param>
        /// <returns>True if instruction is not null; false otherwise</returns>
        static bool TestReadDeviceId(Instruction instruction)
        {
            // Any non-null instruction passes; no command type is inspected.
            return instruction != null;
        }
        

        /// <summary>
        /// Tests instruction for a read product identifier command
        /// </summary>
        /// <param name="instruction">Instruction to test</param>
        /// <returns>True if instruction is not null; false otherwise</returns>
        static bool TestReadProductId(Instruction instruction)
        {
            // Any non-null instruction passes, in the same way as the device identifier test.
            return  instruction != null;
        }


        #endregion


        #region Event Handlers

        /// <summary>
        /// Fires the read product identifier event
        /// </summary>
        void OnReadProductIdArrived()
        {
            // The delegate is copied to a local so an unsubscribe on another thread between the
            // null check and the call cannot cause a null invocation.
            EventHandler handler = currentTimer;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Fires the read device identifier event
        /// </summary>
        void OnReadDeviceIdArrived()
        {
            // Copied to a local for the same reason as in the product identifier event.
            EventHandler handler = firstOptions;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handles MessageHandler received instruction event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event args</param>
        private void HandleReceivedInstruction(object sender, InstructionEventArgs e)
        {
            // check if we are on the query channel and the direction is receive
            if (e.ChannelType != ChannelType.Query ||
                e.Direction != ChannelDirection.Receive)
            {
                return;
            }

            // process instruction
            ProcessInstruction(e.Instruction);
        }

        #endregion


        #region DisposableObject Implementation

        /// <summary>
        /// Implements IDisposable Dispose
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // Clearing both events drops every subscriber so they are no longer kept reachable
                // from this object.
                if (disposing)
                {
                    currentTimer = null;
                    firstOptions = null;
                }
            }
            finally
            {
                // always call base dispose
                base.Dispose(disposing);
            }
        }
        #endregion

        #region Fields

        /// <summary>
        /// Represents the local device handling the instruction on the device side.
        /// </summary>
        readonly DeviceId m_localDeviceId;

        #endregion
    }
}
