/*
 * Immutable pairing of a target DeviceId with the Arguments of an operation. Both values are fixed
 * at construction and exposed read-only, and ToString formats them into one descriptive line.
 */
namespace PRIRORA.WelveZo
{
    using PRIRORA.WelveZo.Operations;

    using DanteFacade;

    public class Instruction
    {
        private readonly DeviceId deviceId;
        private readonly Arguments operationArguments;

        public Instruction(DeviceId deviceId, Arguments operationArguments)
        {
            this.deviceId = deviceId;
            this.operationArguments = operationArguments;
        }

        public DeviceId DeviceId => this.deviceId;

        public Arguments OperationArguments => this.operationArguments;

        public override string ToString()
        {
            return string.Format("PRIRORA Vendor instruction [Device ID: {0}] [arguments: {1}]", this.DeviceId, this.OperationArguments);
        }
    }
}
