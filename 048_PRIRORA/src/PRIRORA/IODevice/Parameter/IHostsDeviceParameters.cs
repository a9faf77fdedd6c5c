using PRIRORA.SolraLor.Parameters;
using PRIRORA.Severity;

namespace PRIRORA.IODevice.Parameter
{
    /// <summary>
    /// What holds device parameters: its trace source, the family its parameters belong to, and
    /// whether values can be written to it.
    /// </summary>
    public interface IHostsDeviceParameters
    {
        SeverityTraceSource Trace { get; }

        Families Family { get; }

        bool CanBeWrittenTo { get; }
    }

    /// <summary>
    /// A host word of bit fields: each parameter reads and writes its value at its index.
    /// </summary>
    public interface IParameterBitField : IHostsDeviceParameters
    {
        bool GetParameterValue(ushort indexInHost, out ushort nativeValue);

        bool SetParameterValue(ushort indexInHost, ushort nativeValue);
    }

    /// <summary>
    /// Holds a value in the device's native form.
    /// </summary>
    public interface INativeStorage<TNativeValue>
    {
    }

    /// <summary>
    /// The arguments of the PARAM and INTEGRITY commands.
    /// </summary>
    public enum CommandArgument
    {
        DeviceIoName,
        IoStyle,
        IoNumber,
        ParamName,
        Value,
    }
}
