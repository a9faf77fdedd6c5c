/*
 * Exposes a ConMon client, whether it is available, and an event that signals availability.
 */
using System;

namespace PRIRORA.DanteDotNet.ConMon
{
    public interface IProvidesConMonClient
    {
        Client Client { get; }

        event EventHandler ClientAvailable;

        bool ClientIsAvailable { get; }
    }
}
