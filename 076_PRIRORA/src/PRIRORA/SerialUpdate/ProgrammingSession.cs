using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using SerialUpdate;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;

namespace PRIRORA.SerialUpdate
{
    /// <summary>
    /// Base for one firmware update over one serial link: optional pre-programming, start download,
    /// page send, save command, then a wait for the device's final verdict. Subclasses supply the
    /// comms driver and may override the timeouts and the retry limit.
    /// </summary>
    public abstract class ProgrammingSession
    {
        #region ...............Constants

        /// <summary>
        /// This Download mode starts the target's boot loader application and solicits an acknowledgement from it.
        /// If no acknowledgement is received within the timeout period, an error is returned.
        /// </summary>
        public static readonly TimeSpan DefaultStartDownloadCommandTimeout = TimeSpan.FromSeconds(2);

        /// <summary>
        /// Duration during which we'll wait for a response when we send a program data "page" as a block and
        /// then 'confirm' it. The target must echo back the same data it received and we send that back via this block,
        /// thereby echoing back that block's checksum.
        /// </summary>
        public static readonly TimeSpan DefaultConfirmPageTimeout = TimeSpan.FromSeconds(2.2);

        /// <summary>
        /// Duration during which we'll wait for user input (typically via Enter key hit) when in 'interactive' programming mode.
        /// </summary>
        public static readonly TimeSpan InteractiveModeContinueTimeout = TimeSpan.FromMinutes(4);

        /// <summary>
        /// Duration during which we'll wait after we've sent the last program data page before expecting and receiving a response
        /// from the target device indicating the newly programmed data's fate (good or bad).
        /// </summary>
        public static readonly TimeSpan DefaultEndProgrammingResponseTimeout = TimeSpan.FromMinutes(1);

        /// <summary>
        /// A list of all possible responses from target associated with 'end-programming' operation.
        /// </summary>
        private static readonly byte[] EndProgrammingResponseCodes = {
            MessageCodes.USB_PROGRAM_DONE,
            MessageCodes.USB_PROGRAM_ERROR,
            MessageCodes.USB_PRINT_ERROR_CODE
        };

        /// <summary>
        /// Default number of times to resend a program data block when operating in 'confirm' mode.
        /// </summary>
        public const uint DefaultProgramDataPageSendRetryLimit = 0;
        #endregion ..........Constants

        /// <summary>
        /// Flags, so a state is reported as a phase (Sending or Saving) combined with an outcome,
        /// such as Sending | TimedOut.
        /// </summary>
        [Flags]
        public enum States
        {
            Sending = 0x1,
            Saving = 0x2,
            TimedOut = 0x4,
            Completed = 0x8,
            LocalError = 0x10,
            RemoteError = 0x20
        }

        public abstract PRIRORA.SerialFramework.CommsDriver CommsDriver { get; }

        /// <summary>
        /// This helps us to cause programming to pause and wait for a 'please continue' signal from the user.
        /// </summary>
        private readonly AutoResetEvent interactiveModeProgressFlag = new AutoResetEvent(false);

        private readonly MemoryBlockProgrammingSpecification memoryBlockProgrammingSpecification;

        private readonly ProgramDataBlock programData;

        /// <summary>
        /// The page list is built once here and kept for the whole session; a null result fails
        /// construction rather than the later send.
        /// </summary>
        protected ProgrammingSession(MemoryBlockProgrammingSpecification memoryBlockProgrammingSpecification)
        {
            this.memoryBlockProgrammingSpecification = memoryBlockProgrammingSpecification;
            programData = memoryBlockProgrammingSpecification.CreateProgramData();
            if (programData == null)
                throw new ArgumentException("Failed to build program data specification.", "memoryBlockProgrammingSpecification");
        }

        protected internal TraceSource TraceSource { get; internal set; }

        protected MemoryBlockProgrammingSpecification MemoryBlockProgrammingSpecification
        {
            get { return memoryBlockProgrammingSpecification; }
        }

        /// <summary>
        /// Returns the target program start address.
        /// </summary>
        public uint ProgramStartAddress
        {
            // The start address and lengths come from the page list built in the constructor, not
            // from the specification.
            get { return programData.FileBlockSize; }
        }

        public uint ProgramDataLength
        {
            get { return programData.Length; }
        }

        public IProgrammingStatus StatusListener { get; internal set; }

        public BackgroundWorker BackgroundWorker { get; internal set; }

        public bool IsInteractive
        {
            get { return memoryBlockProgrammingSpecification.RunInteractively; }
        }

        /// <summary>
        /// Call this to allow programming to continue when in interactive mode.
        /// </summary>
        /// <returns>True if we were in interactive mode; otherwise false.</returns>
        public bool InteractiveContinue()
        {
            // Outside interactive mode nothing ever waits on the event, so it is left unset; a
            // stray Set would release the first wait of a later interactive run.
            if (!IsInteractive)
                return false;

            interactiveModeProgressFlag.Set();
            return true;
        }

        /// <summary>
        /// See <see cref="DefaultStartDownloadCommandTimeout" />.
        /// Subclasses may override to provide an alternative value.
        /// </summary>
        public virtual TimeSpan StartDownloadCommandTimeout
        {
            get { return DefaultStartDownloadCommandTimeout; }
        }

        /// <summary>
        /// See <see cref="DefaultConfirmPageTimeout" />.
        /// Subclasses may override to provide an alternative value.
        /// </summary>
        public virtual TimeSpan ConfirmPageTimeout
        {
            get { return DefaultConfirmPageTimeout; }
        }

        /// <summary>
        /// See <see cref="DefaultEndProgrammingResponseTimeout" />.
        /// Subclasses may override to provide an alternative value.
        /// </summary>
        public virtual TimeSpan EndProgrammingResponseTimeout
        {
            get { return DefaultEndProgrammingResponseTimeout; }
        }

        /// <summary>
        /// The default value is <see cref="DefaultProgramDataPageSendRetryLimit"/>.
        /// Subclasses may override to provide an alternative value.
        /// </summary>
        public virtual uint ProgramDataPageSendRetryLimit
        {
            get { return DefaultProgramDataPageSendRetryLimit; }
        }

        public Connection ConnectionToTarget
        {
            get
            {
                // Read on every access, so a port that has been disconnected or replaced shows up
                // at the next send or receive.
                var serialPort = MemoryBlockProgrammingSpecification.SerialPort;
                if (serialPort == null)
                    throw new InvalidOperationException("Unable to obtain a serial port.");

                return serialPort.Connection;
            }
        }

        /// <summary>
        /// True when the background worker running the programming has a pending cancellation request.
        /// </summary>
        public bool Aborted
        {
            // Cancellation is only noticed between pages, so a page already being sent or
            // confirmed runs to the end of its attempts.
            get { return BackgroundWorker != null && BackgroundWorker.CancellationPending; }
        }

        public bool PerformProgramming(DoWorkEventArgs doWorkEventArgs)
        {
            string errorString;

            // A pre-programming failure is announced as RemoteError with zero progress, and the
            // download is never started.
            if (!PerformPreProgramming(out errorString))
            {
                ReportStatus(TraceEventType.Error, errorString);
                AnnounceState(0, States.RemoteError);
                return false;
            }
            // TotalSeconds is truncated to whole seconds here, so a 2.9 s override would wait 2 s.
            // A start-command failure returns false without any status or state report.
            if (!Commands.SendAndConfirmStartDownloadCommand(ConnectionToTarget, out errorString, (int)StartDownloadCommandTimeout.TotalSeconds))
                return false;

            return PerformProgrammingInternal(doWorkEventArgs);
        }

        /// <summary>
        /// This is to be over-ridden by subclasses to accomplish pre-programming operations.
        /// Such operations may include making a back-up of a target partition.
        /// </summary>
        protected virtual bool PerformPreProgramming(out string errorString)
        {
            errorString = string.Empty;
            return true;
        }

        private bool PerformProgrammingInternal(DoWorkEventArgs doWorkEventArgs)
        {
            // Only a failed page send marks the work as cancelled; failures in the save or
            // final-verdict steps return false with Cancel left unset.
            if (!SendData())
            {
                doWorkEventArgs.Cancel = true;
                return false;
            }
            if (!SendSaveCommand()) return false;
            // Gives the device a fixed second after the save command before polling for its
            // verdict.
            Thread.Sleep(1000);

            var finalResponse = WaitForEndProgrammingResponse();
            if (!finalResponse.HasValue)
                return false;

            // Any code not handled by the evaluation counts as failure.
            return EvaluateFinalResponseCode(finalResponse.Value, ConnectionToTarget.Serial);
        }

        /// <summary>
        /// Send program data to the target.
        /// </summary>
        /// <returns>True if all data was sent; otherwise false.</returns>
        private bool SendData()
        {
            // Page numbers are 1-based; totalPages comes from the page list, while the loop runs
            // over what the disk helper yields and stops early once totalPages pages have gone.
            uint currentPageNumber = 1, totalPages = programData.PageCount;
            var performConfirm = programData.ConfirmPages;

            // Retries only make sense when pages are confirmed; without confirm each page is sent
            // exactly once. With the default limit of 0 there is a single attempt.
            var programDataPageSendRetryLimit = performConfirm ? ProgramDataPageSendRetryLimit : 0;
            var maxSendAttempts = 1 + programDataPageSendRetryLimit;

            var interPageDelayMilliseconds = programData.InterPageDelayMilliseconds;
            var percentDone = 0;
            using (var messageQueue = new ProgramDataMessageQueue(programData))
            {
                foreach (TxMessage txMessage in messageQueue)
                {
                    try
                    {
                        // Logs page 1, 11, 21 and so on, plus the last page, to keep the trace
                        // short.
                        if (currentPageNumber % 10 == 1 || currentPageNumber == totalPages)
                        {
                            ReportStatus(TraceEventType.Verbose, "Sending program data page {0} of {1}", currentPageNumber, totalPages);
                        }

                        // The whole page is resent on each attempt; a send failure aborts at once
                        // without using the remaining attempts.
                        for (var attempt = 1; attempt <= maxSendAttempts; ++attempt)
                        {
                            if (!ConnectionToTarget.Send(txMessage))
                            {
                                ReportStatus(TraceEventType.Warning, "Failed sending program data page {0} of {1} to {2}",
                                                currentPageNumber, totalPages, ConnectionToTarget.Serial);
                                AnnounceState(percentDone, States.Sending | States.LocalError);

                                return false;
                            }

                            // In interactive mode each attempt waits for InteractiveContinue, or
                            // gives up after four minutes.
                            if (IsInteractive)
                            {
                                ReportStatus(TraceEventType.Information, "Waiting for continuation prompt after sending page {0} (attempt {1})...", currentPageNumber, attempt);
                                if (!interactiveModeProgressFlag.WaitOne(InteractiveModeContinueTimeout))
                                {
                                    ReportStatus(TraceEventType.Error, "Aborting because no continuation prompt was received within the timeout of {0}.", InteractiveModeContinueTimeout);
                                    AnnounceState(percentDone, States.Sending | States.TimedOut);
                                    return false;
                                }
                            }

                            if (performConfirm)
                            {
                                // A confirmed page leaves the retry loop; an unconfirmed one is
                                // resent until the attempts run out.
                                if (WaitForConfirmResponse())
                                    break;

                                ReportStatus(TraceEventType.Warning, "{0} failed to confirm program data page {1} of {2} (at attempt {3} of {4})",
                                                ConnectionToTarget.Serial, currentPageNumber, totalPages, attempt, maxSendAttempts);
                                if (attempt == maxSendAttempts)
                                {
                                    ReportStatus(TraceEventType.Error, "{0} aborting program data page {1} of {2} after {3} attempt(s) to send and confirm it",
                                                    ConnectionToTarget.Serial, currentPageNumber, totalPages, maxSendAttempts);

                                    AnnounceState(0, States.Sending | States.TimedOut);
                                    return false;
                                }
                            }
                        }
                    }
                    finally
                    {
                        // The message goes back to its pool whether the page succeeded, failed or
                        // threw.
                        TxMessage.Return(txMessage);
                    }

                    // Checked only after the page is fully handled.
                    if (Aborted)
                        return false;

                    // ReSharper disable once PossibleLossOfFraction
                    percentDone = (int)((currentPageNumber - 1) * 100 / totalPages);
                    // Progress lags one page behind: with 50 pages, after page 1 it reports 0 and
                    // after page 50 it reports 98, never 100 during sending.
                    AnnounceState(percentDone, States.Sending);

                    // Stops after totalPages even if the disk helper could yield more.
                    if (++currentPageNumber > totalPages)
                        break;

                    if (interPageDelayMilliseconds > 0)
                        Thread.Sleep(interPageDelayMilliseconds);
                }
            }

            return true;
        }

        /// <summary>
        /// Wait for a standard response message from the target that indicates successful receipt and processing
        /// of a previous request. This delivers the "confirm" operation.
        /// </summary>
        private bool WaitForConfirmResponse()
        {
            // The timeout is truncated to whole seconds, so 2.2 s waits 2 s. No response within
            // that time counts as no confirmation.
            var response = ConnectionToTarget.Receive((int)ConfirmPageTimeout.TotalSeconds);
            if (response == null)
                return false;

            try
            {
                // The device confirms a page by answering with the send-block code itself.
                return response.Code == MessageCodes.USB_SEND_BLOCK_CMD;
            }
            finally
            {
                RxMessage.Return(response);
            }
        }

        private bool SendSaveCommand()
        {
            AnnounceState(0, States.Saving);
            string errorString;
            // The full program length and CRC travel with the save command; the length is cast to
            // int.
            var programSaveSize = programData.Length;
            if (!Commands.SendSaveDownload(ConnectionToTarget, (int)programSaveSize, programData.Md5Hash, out errorString))
            {
                ReportStatus(TraceEventType.Error, errorString);
                AnnounceState(0, States.Saving | States.LocalError);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Hang out for a certain amount of time waiting to receive an end-of-programming status response
        /// from the target.
        /// </summary>
        /// <returns>A byte response for positive confirmation that the target has physically saved the program data; otherwise null</returns>
        private byte? WaitForEndProgrammingResponse()
        {
            // Rounded up to whole seconds, so there is at least one 1-second receive per second of
            // timeout.
            var saveResponseWaitInSeconds = (int)Math.Ceiling(EndProgrammingResponseTimeout.TotalSeconds);
            var elapsedTime = 0;
            // The loop ends on a wall-clock deadline; elapsedTime only counts the 1-second
            // receives and drives the progress figure.
            var wakeAtUtc = DateTime.UtcNow.AddSeconds(saveResponseWaitInSeconds);
            // ReSharper disable once PossibleLossOfFraction
            do
            {
                // The percent comes from integer division: 30 of 60 polls gives 50.
                AnnounceState(elapsedTime * 100 / saveResponseWaitInSeconds, States.Saving);
                var response = ConnectionToTarget.Receive(1);
                if (response != null)
                {
                    try
                    {
                        var code = response.Code;
                        // Codes outside the end-programming set are logged and skipped, and
                        // polling goes on until the deadline.
                        if (EndProgrammingResponseCodes.Contains(code))
                            return code;
                        ReportStatus(TraceEventType.Warning, "Received unexpected end-programming response code {0}.", code);
                    }
                    finally
                    {
                        RxMessage.Return(response);
                    }
                }
                ReportStatus(TraceEventType.Information, "Waiting for programming response ({0}s elapsed of {1}s timeout).", elapsedTime, saveResponseWaitInSeconds);
                ++elapsedTime;
            } while (DateTime.UtcNow < wakeAtUtc);

            AnnounceState(0, States.Saving | States.TimedOut);
            return null;
        }

        /// <summary>
        /// Inspect the programming operation's final response value and decide whether to fault or not.
        /// </summary>
        /// <returns>True if the final response code indicates success; otherwise false.</returns>
        private bool EvaluateFinalResponseCode(byte finalResponse, string serialNumber)
        {
            switch (finalResponse)
            {
                // Both the error code and the print-error code count as a device-side failure.
                case MessageCodes.USB_PROGRAM_ERROR:
                case MessageCodes.USB_PRINT_ERROR_CODE:
                    ReportStatus(TraceEventType.Error, "{0} reported a programming error ({1})", serialNumber, finalResponse);
                    AnnounceState(100, States.Saving | States.RemoteError);
                    return false;
                case MessageCodes.USB_PROGRAM_DONE:
                    ReportStatus(TraceEventType.Information, "{0} received programming-complete confirmation", serialNumber);
                    AnnounceState(100, States.Completed);
                    return true;
            }

            return false;
        }

        protected void AnnounceState(int progressPercent, object state = null)
        {
            var backgroundWorker = BackgroundWorker;
            // Without a worker, state is not reported at all.
            if (backgroundWorker != null) backgroundWorker.ReportProgress(progressPercent, state);
        }

        protected void ReportStatus(TraceEventType traceEventType, string statusFormatString, params object[] args)
        {
            // The message is always run through string.Format, so literal braces in a message
            // without arguments would throw.
            var statusString = string.Format(statusFormatString, args);
            // TraceSource must be set before any status is reported, since it is used here without
            // a null check.
            TraceSource.TraceEvent(traceEventType, 0, statusString);

            var statusListener = StatusListener;
            if (statusListener != null)
                statusListener.StatusString = "Programming Status: [" + statusString + "]";
        }
    }
}
