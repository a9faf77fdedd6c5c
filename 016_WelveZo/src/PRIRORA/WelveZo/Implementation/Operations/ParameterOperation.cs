/*
 * Declares the concrete operations and, for the parameter ones, which Result each defaults to and
 * whether its message carries parameter data or a result code.
 */
namespace PRIRORA.WelveZo.Implementation.Operations
{
    public abstract class ParameterOperation : Operation
    {
        protected ParameterOperation()
        {}

        /// <summary>
        /// Base defaults are no result, data present and no result code; subclasses override only
        /// what differs.
        /// </summary>
        public virtual Result DefaultResult { get { return Result.None; } }
        public virtual bool ContainsParameterData { get { return true; } }
        public virtual bool ContainsResultCode { get { return false; } }
    }

    [OpCode(2)]
    public sealed class RequestParameterOperation : ParameterOperation
    {
        public RequestParameterOperation() : base() {}

        public override Result DefaultResult { get { return Result.Get; } }
        /// <summary>
        /// A request names parameters only, matching Result.Get, which needs no data.
        /// </summary>
        public override bool ContainsParameterData { get { return false; } }
    }

    [OpCode(1)]
    public sealed class SetParameterOperation : ParameterOperation
    {
        public SetParameterOperation() : base() {}

        public override Result DefaultResult { get { return Result.Set; } }
    }

    [OpCode(6)]
    public sealed class SpiReadOperation : Operation
    {}

    [OpCode(5)]
    public sealed class SpiWriteOperation : Operation
    {}

    [OpCode(3)]
    public sealed class UpdateParameterOperation : ParameterOperation
    {
        public UpdateParameterOperation() : base() {}

        /// <summary>
        /// Update alone among these overrides both flags, so it allows multi-part messages and
        /// carries a result code.
        /// </summary>
        public override bool SupportsMultiPartMessaging { get { return true; } }
        public override Result DefaultResult { get { return Result.Update; } }
        public override bool ContainsResultCode { get { return true; } }
    }
}
