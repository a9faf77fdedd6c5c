/*
 * Parameter data dereferenced by an ownership domain. It adds a required Domain to the base result
 * code and state, and it builds component IDs from the domain rather than from the parameter ID
 * alone.
 */
using System.Text;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Implementation
{
    public class OwnershipDomainData : ParameterData
    {
        private readonly Domain domain;

        public OwnershipDomainData(Domain domain, object state) : base(state)
        {
            PriroraAssert.Assert(null != domain);
            this.domain = domain;
        }

        public OwnershipDomainData(Domain domain, ResultCode resultCode, object state) : base(resultCode, state)
        {
            PriroraAssert.Assert(null != domain);
            this.domain = domain;
        }

        public Domain Domain
        {
            get { return domain; }
        }

        /// <summary>
        /// The component ID carries the domain's Id and Index alongside the parameter ID, so
        /// entries for different domains of one parameter are kept apart.
        /// </summary>
        public override ComponentId BuildComponentId(ParameterId parameterId)
        {
            return new ComponentId(parameterId, Domain.Id, Domain.Index);
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            if (null != Domain) builder.Append(Domain);
            if (null != State) builder.Append(" [").Append(State).Append("]");
            // A result is appended only for non-Success codes, so a successful entry prints just
            // the domain and the state.
            if (ResultCode.Success != ResultCode) builder.Append("[Result: ").Append(ResultCode).Append("]");
            return builder.ToString();
        }
    }
}
