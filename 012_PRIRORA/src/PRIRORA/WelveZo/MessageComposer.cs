/*
 * Builds outgoing messages: the operation splits the arguments into payloads, and each payload
 * becomes a TxMessage tagged with the vendor id and optionally addressed to a named device. The
 * generic overload first finds the operation in the shared container by type.
 */
using DanteFacade;
using DanteFacade.ConMon;
using PRIRORA.WelveZo.Operations;
using System;
using System.ComponentModel.Composition;
using System.Linq;

namespace PRIRORA.WelveZo
{
    [Export]
    public class MessageComposer
    {
        private readonly OperationContainer operationContainer;

        [ImportingConstructor]
        private MessageComposer([Import(RequiredCreationPolicy = CreationPolicy.Shared)] OperationContainer operationContainer)
        {
            this.operationContainer = operationContainer;
        }

        public TxMessage[] ComposeMessages<TOperation>(Arguments arguments, string destinationDeviceName = null)
            where TOperation : Operation
        {
            var type = typeof(TOperation);
            if (!operationContainer.TryGetOperation(type, out Operation operation))
            {
                // An unregistered operation type throws instead of producing no messages.
                throw new NotSupportedException($"{type} is not supported");
            }

            return ComposeMessages(operation, arguments, destinationDeviceName);
        }

        public TxMessage[] ComposeMessages(Operation operation, Arguments arguments,
            string destinationDeviceName = null)
        {
            // ToArray builds every message at once, one per payload, in payload order.
            return operation.BuildMessagePayloads(arguments)
                .Select(payload => CreateMessage(destinationDeviceName, payload))
                .ToArray();
        }
        private TxMessage CreateMessage(string destinationDeviceName, MessagePayload payload)
        {
            // A null or empty name uses the constructor without a destination device.
            if (string.IsNullOrEmpty(destinationDeviceName))
            {
                return new TxMessage(Constants.PriroraVendorId, payload);
            }

            return new TxMessage(destinationDeviceName, Constants.PriroraVendorId, payload);
        }
    }
}
