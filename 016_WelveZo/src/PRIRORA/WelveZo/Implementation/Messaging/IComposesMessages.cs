/*
 * Declares how outgoing messages are composed for an operation, picked either by type parameter or
 * by instance, from arguments, a description and an optional destination device name.
 */
using System;
using DanteFacade.ConMon;
using PRIRORA.WelveZo.Implementation.Operations;

namespace PRIRORA.WelveZo.Implementation.Messaging
{
    public interface IComposesMessages
    {
        TxMessage[] ComposeMessages<TOperation>( Arguments arguments, String description, String destinationDeviceName = null ) where TOperation : Operation;

        TxMessage[] ComposeMessages( Operation operation, Arguments arguments, String description, String destinationDeviceName = null );
    }
}
