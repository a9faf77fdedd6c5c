using System;
using System.Collections.Generic;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Domains
{
    /// <summary>
    /// Maps controllers onto the parameters of one domain, at the control level an authenticated
    /// address holds on it.
    /// </summary>
    public sealed class DomainParametersMapper : IDisposable
    {
        private Domain domain;

        public DomainParametersMapper(Domain parameterisedDomain)
        {
            PriroraAssert.Assert(parameterisedDomain != null);
            domain = parameterisedDomain;
        }

        /// <summary>
        /// Attaches each mapper not yet attached to the domain's parameter its mapping key names.
        /// </summary>
        public bool MapParameters(IEnumerable<IMapsToParameter> mappers, AuthenticatedAddress mapping)
        {
            PriroraAssert.Assert(mapping != null);
            var parameters = domain.Parameters;
            return parameters == null || mappers.Attach(parameters, mapping.ControlLevel);
        }

        public void Dispose()
        {
            domain = null;
        }
    }
}
