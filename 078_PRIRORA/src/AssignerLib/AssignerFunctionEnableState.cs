/*
 * Declares small shared assigner types: latency-mode and enable-state enums, a generic named-value
 * change delegate, and a user-message display interface.
 */
namespace PRIRORA.AssignerLib
{
    public enum AssignerLatencyMode {
        Normal,
        SustainedLowWhenThingsChange,
        AlwaysSustainedLow,
    }

    public delegate void AssignerVariableValueChanged<T>(string name, T value);

    public enum FunctionEnableState
    {
        Disabled,
        Enabled
    }

    public interface IUserMessageDisplay
    {
        void DisplayUserMessage(MsgEventArgs m);
    }
}
