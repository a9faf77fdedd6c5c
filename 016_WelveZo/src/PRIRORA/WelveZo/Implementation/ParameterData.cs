/*
 * Base record for one parameter state, holding an opaque caller state object and a result code. A
 * virtual hook turns a parameter ID into a component ID, and subclasses add channel or domain
 * dereferencing by overriding it and ToString.
 */
using System.Text;

namespace PRIRORA.WelveZo.Implementation
{
    public class ParameterData
    {
        public const ResultCode DefaultResultCode = ResultCode.Success;
        private readonly ResultCode resultCode;
        private readonly object state;

        /// <summary>
        /// Chains to the two-argument constructor with Success, so the assignments in the body only
        /// repeat values already set.
        /// </summary>
        public ParameterData(object state) : this(ResultCode.Success, state)
        {
            this.state = state;
            resultCode = ResultCode.Success;
        }

        public ParameterData(ResultCode resultCode, object state)
        {
            this.resultCode = resultCode;
            this.state = state;
        }

        public object State
        {
            get { return state; }
        }

        public ResultCode ResultCode
        {
            get { return resultCode; }
        }

        /// <summary>
        /// The default ID holds the parameter alone, with no channel or domain part.
        /// </summary>
        public virtual ComponentId BuildComponentId(ParameterId parameterId)
        {
            return new ComponentId(parameterId);
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            if (null != State) builder.Append(" [").Append(State).Append("]");
            if (ResultCode.Success != ResultCode) builder.Append("[Result: ").Append(ResultCode).Append("]");
            return builder.ToString();
        }
    }
}
