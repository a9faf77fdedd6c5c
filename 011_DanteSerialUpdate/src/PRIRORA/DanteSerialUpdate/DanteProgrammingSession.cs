/*
 * Adapts the generic programming session to Dante devices. Its comms driver comes from the device
 * proxy behind the specification's serial port. Before programming, it sends the block start
 * address, the block type byte and the program file length to the target, confirming each with
 * retries.
 */
using DanteFacade.ConMon;
using DanteSerialUpdate;
using PRIRORA.SerialFramework;
using PRIRORA.SerialUpdate;
using PRIRORA.TempestSerialProtocol;

namespace PRIRORA.DanteSerialUpdate
{
    public class DanteProgrammingSession : ProgrammingSession
    {
        private readonly DanteCommsDriver commsDriverExposedByProxy;

        /// <summary>
        /// Throws ArgumentException through GetDanteCommsDriver if the port, proxy or driver is
        /// missing, or if the driver is not a Dante driver.
        /// </summary>
        public DanteProgrammingSession(MemoryBlockProgrammingSpecification targetProgrammingSpecification) : base(targetProgrammingSpecification)
        {
            commsDriverExposedByProxy = targetProgrammingSpecification.GetDanteCommsDriver();
        }

        public override CommsDriver CommsDriver => commsDriverExposedByProxy;

        /// <summary>
        /// Each of the three header sends in PerformPreProgramming uses this limit of 2 as its
        /// retry count.
        /// </summary>
        public override uint ProgramDataPageSendRetryLimit => 2;

        public override System.TimeSpan EndProgrammingResponseTimeout => System.TimeSpan.FromMinutes(2);

        #region Overrides of ProgrammingSession

        protected override bool PerformPreProgramming(out string errorString)
        {
            // Base pre-programming runs first. If it fails, errorString has already been set and
            // no Dante headers are sent.
            if (!base.PerformPreProgramming(out errorString))
            {
                return false;
            }

            TempestSerialProtocol.Connection connection = ConnectionToTarget;
            // The three sends run in a fixed order and stop at the first failure, leaving the
            // failing command's message in errorString.
            if (!Commands.SendAndConfirmSendBlockStartAddress(connection, ProgramStartAddress, ref errorString, ProgramDataPageSendRetryLimit))
            {
                return false;
            }

            if (!Commands.SendAndConfirmSendBlockTypeByte(connection, MemoryBlockProgrammingSpecification.BlockType, ref errorString, ProgramDataPageSendRetryLimit))
            {
                return false;
            }

            if (!Commands.SendAndConfirmProgramFileLength(connection, ProgramDataLength, ref errorString, ProgramDataPageSendRetryLimit))
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
