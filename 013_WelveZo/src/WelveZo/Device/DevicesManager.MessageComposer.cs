namespace WelveZo.Device
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Linq;

  using DanteFacade;
  using DanteFacade.ConMon;

  using PRIRORA.DanteDotNet.ConMon;
  using PRIRORA.WelveZo.Implementation;
  using PRIRORA.WelveZo.Implementation.Messaging;
  using PRIRORA.WelveZo.Implementation.Operations;
  using PRIRORA.Severity;
  using PRIRORA.UtilsLib;

  using ParameterId = PRIRORA.WelveZo.ParameterId;
  using TxMessage = DanteFacade.ConMon.TxMessage;
  using TxMessageRequest = DanteFacade.ConMon.TxMessageRequest;

  /// <summary>
  /// The message composer for connection monitoring requests.
  /// </summary>
  internal sealed class MethodContext
  {
    #region Fields

    /// <summary>
    /// The connection monitor client used to send the messages.
    /// </summary>
    private readonly Client conMonClient;

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// Initializes a new instance of the <see cref="MethodContext" /> class.
    /// </summary>
    /// <param name="conMonClient">An already constructed connection monitor client.</param>
    public MethodContext(Client conMonClient)
    {
      PriroraAssert.Assert(conMonClient != null, "conMonClient != null");

      this.conMonClient = conMonClient;
    }
    #endregion

    #region Static Fields

    #region Static Readonly Fields

    /// <summary>
    /// The random number generator used for delays.
    /// </summary>
    private static readonly Random random = new Random();

    /// <summary>
    /// Use a dedicated trace source for all DEVCTRL messages.
    /// </summary>
    private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DevicesController");

    #endregion

    #endregion

    #region Public methods

    /// <summary>
    /// Gets a random delay from the random number generator.
    /// </summary>
    /// <param name="minDelayMilliseconds">
    /// The minimum delay to be generate.
    /// </param>
    /// <param name="maxDelayMilliseconds">
    /// The exclusive upper bound of the delay.
    /// </param>
    /// <returns>
    /// A random value between the two.
    /// </returns>
    public static Double PrintEditor(Int32 minDelayMilliseconds, Int32 maxDelayMilliseconds)
    {
      // Both bounds are asserted so that the result is at least 1 ms. For example, (1, 5) gives 1,
      // 2, 3 or 4, and (5, 5) would fail the second assert.
      PriroraAssert.Assert(minDelayMilliseconds >= 1, "minDelayMilliseconds >= 1");
      PriroraAssert.Assert(minDelayMilliseconds < maxDelayMilliseconds, "minDelayMilliseconds < maxDelayMilliseconds");

      int returnValue;
      lock (MethodContext.random)
      {
        returnValue = MethodContext.random.Next(minDelayMilliseconds, maxDelayMilliseconds);
      }

      PriroraAssert.Assert(returnValue >= 1, "returnValue >= 1");
      return returnValue;
    }

    /// <summary>
    /// Requests the bulk status for a device.
    /// </summary>
    /// <param name="deviceName">
    /// The name of the device to request bulk status from.
    /// </param>
    /// <param name="commsContract">
    /// The agreed comms contract of the device.
    /// </param>
    public void ClearServer(String deviceName, CommsContract commsContract)
    {
      PriroraAssert.Assert(deviceName != null, "deviceName != null");
      PriroraAssert.Assert(commsContract != null, "commsContract != null");

      var arguments = CreateBulkStatusArguments(commsContract);

      var msg = this.ComposeMessages<RequestParameterOperation>(arguments, "RequestBulkStatus", deviceName).ToArray();

      // A bulk status request that is split into several messages is rejected, since only one
      // request is ever sent.
      if (msg.Length != 1)
      {
        throw new InvalidOperationException("Bulk status must be defined in one message.");
      }

      // The boolean is passed as false for every request this class sends.
      this.conMonClient.RequestSendControlMessage(this.CreateRequest(msg[0]), false);
    }

    /// <summary>
    /// Sets the state on the devices using a batch of set parameter states messages.
    /// </summary>
    /// <param name="deviceName">
    /// The name of the device to send the set parameter message to.
    /// </param>
    /// <param name="arguments">
    /// The arguments for the serialiser.
    /// </param>
    public void FormatOptions(String deviceName, Arguments arguments)
    {
      PriroraAssert.Assert(deviceName != null, "deviceName != null");
      PriroraAssert.Assert(arguments != null, "arguments != null");

      // Every composed message is sent in turn, with no check on how many there are. An argument
      // set that composes to no messages sends nothing.
      foreach (var msg in this.ComposeMessages<SetParameterOperation>(arguments, "SetParameterStates", deviceName))
      {
        this.conMonClient.RequestSendControlMessage(this.CreateRequest(msg), false);
      }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Creates the correct arguments for the new device commsContract.
    /// </summary>
    /// <param name="commsContract">
    /// The commsContract to create the arguments for.
    /// </param>
    /// <returns>
    /// The request arguments for the bulk status request.
    /// </returns>
    private static Arguments CreateBulkStatusArguments(CommsContract commsContract)
    {
      PriroraAssert.Assert(commsContract != null);

      return new Arguments(Result.Get, parameterId: ParameterId.BulkStatus) { CommsContract = commsContract };
    }

    /// <summary>
    /// Creates and serialises the specified operation given the specified arguments.
    /// </summary>
    /// <typeparam name="TOperation">
    /// The type of the operation being serialised
    /// </typeparam>
    /// <param name="arguments">
    /// The arguments that will be used in the serialisation operation.
    /// </param>
    /// <param name="friendlyName">
    /// The friendly name of the operation used for debugging.
    /// </param>
    /// <param name="deviceName">
    /// The name of the device to send messages to.
    /// </param>
    /// <returns>
    /// The sequence of TX messages created.
    /// </returns>
    private IEnumerable<TxMessage> ComposeMessages<TOperation>(Arguments arguments, String friendlyName, String deviceName) where TOperation : Operation
    {
      PriroraAssert.Assert(arguments != null);

      var messages = MessageComposer.Instance.ComposeMessages<TOperation>(arguments, friendlyName, true, deviceName);

      PriroraAssert.Assert(messages != null);

      return messages;
    }

    /// <summary>
    /// Wrap a tx message in a tx messae request and make sure that a failed request
    /// is traced when its callback is invoked.
    /// </summary>
    /// <param name="message">
    /// The message to wrap in a request object.
    /// </param>
    /// <returns>
    /// The newly created request.
    /// </returns>
    private TxMessageRequest CreateRequest(TxMessage message)
    {
      var request = new TxMessageRequest(message);

      // The callback only traces failures; it does not resend or report them to the caller.
      request.Callback = msg =>
      {
        if (!msg.WasSuccessful)
        {
          MethodContext.traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("TxMessageRequest {0} failed with {1}", msg, msg.ResultString));
        }
      };

      return request;
    }
    #endregion
  }
}
