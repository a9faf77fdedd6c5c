/*
 * Event data for a pending value update, flagging whether the update comes from a native value.
 */
namespace PRIRORA.SolraLor
{
  public class ParameterValueUpdatedPreviewEventArgs<TValue> : ParameterValueUpdatedEventArgs<TValue>
  {
    private bool m_willPushOutToDevice;
    private readonly bool updatingFromNativeValue;

    public ParameterValueUpdatedPreviewEventArgs(TValue newValue, TValue oldValue, bool updatingFromNativeValue = false) : base(newValue, oldValue)
    {
      this.updatingFromNativeValue = updatingFromNativeValue;
    }

    /// <summary>
    /// The only settable member, so a handler can change it after the event is created; it starts
    /// false.
    /// </summary>
    public bool WillPushOutToDevice
    {
      get { return m_willPushOutToDevice; }
      set { m_willPushOutToDevice = value; }
    }

    public bool UpdatingFromNativeValue
    {
      get { return updatingFromNativeValue; }
    }
  }
}
