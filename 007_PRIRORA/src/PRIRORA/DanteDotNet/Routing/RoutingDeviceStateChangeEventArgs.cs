/*
 * Event data that carries a RoutingDevice's previous and new DeviceState. OldState and NewState
 * are aliases for the same type, so only the order of the constructor arguments tells them apart.
 */
using System;


namespace PRIRORA.DanteDotNet.Routing
{

    using OldState = DanteFacade.Routing.DeviceState;
    using NewState = DanteFacade.Routing.DeviceState;

    // Event args for RoutingDevice state change (e.g. online to offline).
    public sealed class RoutingDeviceStateChangeEventArgs : EventArgs
    {
        public RoutingDeviceStateChangeEventArgs(OldState oldState, NewState newState)
        {
            m_oldState = oldState;
            m_newState = newState;
        }

        public OldState OldState => m_oldState;
        public NewState NewState => m_newState;

        private readonly OldState m_oldState;
        private readonly NewState m_newState;
    }
}
