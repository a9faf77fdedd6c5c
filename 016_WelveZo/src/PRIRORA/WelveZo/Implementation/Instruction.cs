/*
 * Holds an immutable pairing of a target device identifier with operation arguments. PriroraAssert
 * rejects null for either at construction.
 */
using DanteFacade;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Implementation
{
    public class Instruction
    {
        private readonly DeviceId deviceId;
        private readonly Arguments operationArguments;

        public Instruction(DeviceId deviceId, Arguments operationArguments)
        {
            PriroraAssert.Assert(null != deviceId, "deviceId is null");
            PriroraAssert.Assert(null != operationArguments, "operationArguments is null");
            this.deviceId = deviceId;
            this.operationArguments = operationArguments;
        }

        public DeviceId DeviceId
        {
            get { return deviceId; }
        }

        public Arguments OperationArguments
        {
            get { return operationArguments; }
        }

        public override string ToString()
        {
            // The bracketed text comes from the ToString of DeviceId and of Arguments.
            return string.Format("PRIRORA Vendor instruction [Device ID: {0}] [arguments: {1}]", DeviceId,
                OperationArguments);
        }
    }
}
