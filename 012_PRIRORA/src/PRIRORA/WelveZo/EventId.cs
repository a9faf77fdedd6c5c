using System.ComponentModel;
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.WelveZo
{
  /// <summary>
  /// Events are transparent to the PRIRORA Remote Protocol and are only associated with specific endpoints.
  /// Notification of a new event is send to all transaction paths with the same event ID. 
  /// </summary>
  [VersionOneDotThreeFeature]
  public enum EventId : uint
  {
    /// <summary>
    /// Values start at 1, so default(EventId), which is 0, matches no member. Each Description text
    /// is the readable label for its ID.
    /// </summary>
    [Description("unknown event")]
    UnknownEvent = 1,
    /// <summary>
    /// The ConMon events run without gaps from 2 to 14. Keep existing numbers when adding more,
    /// because an ID selects which transaction paths get the notification.
    /// </summary>
    [Description("ConMon status error: timed-out")]
    ConMonStatusErrorTimedOut = 2,
    [Description("ConMon status error: no buffers")]
    ConMonStatusErrorNoBufs = 3,
    [Description("ConMon status error: other")]
    ConMonStatusErrorOther = 4,
    [Description("ConMon status retry: timed-out")]
    ConMonStatusRetryTimedOut = 5,
    [Description("ConMon status retry: no buffers")]
    ConMonStatusRetryNoBufs = 6,
    [Description("ConMon status retry: other")]
    ConMonStatusRetryOther = 7,
    [Description("ConMon update sockets error")]
    ConMonUpdateSocketsError = 8,
    [Description("ConMon meter process error")]
    ConMonMeterProcessError = 9,
    [Description("ConMon ConMon process error")]
    ConMonConMonProcessError = 10,
    [Description("ConMon meter status error")]
    ConMonMeterStatusError = 11,
    [Description("ConMon meter control error")]
    ConMonMeterControlError = 12,
    [Description("ConMon meter message error")]
    ConMonMeterMessageError = 13,
    [Description("ConMon local query error")]
    ConMonLocalQueryError = 14,
  }
}
