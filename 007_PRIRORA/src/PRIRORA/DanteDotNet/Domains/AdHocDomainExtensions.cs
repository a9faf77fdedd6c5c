/*
 * Recognizes several spellings of an ad hoc domain name and gives domains a display name that
 * marks ad hoc ones uniformly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DanteFacade.Domains;

namespace PRIRORA.DanteDotNet.Domains
{
    public static class AdHocDomainExtensions
    {
        private static readonly List<string> adHocDomainNames = new List<string>() { "ad hoc", "ad-hoc", "adhoc", "unmanaged", "<unmanaged>" };

        /// <summary>Use '<unmanaged>' to clearly indicate that this is an ad hoc domain.</summary>
        public static readonly string PreferredAdHocName = "<unmanaged>";

        /// <summary>
        /// Case-insensitive match against the list; e.g. "Ad-Hoc" returns true, and null returns
        /// false because Equals with a null argument is false.
        /// </summary>
        public static bool IsAdHocDomainName(this string domainName)
        {
            return adHocDomainNames.Any(adHocName => adHocName.Equals(domainName, StringComparison.InvariantCultureIgnoreCase));
        }

        public static string GetCheckedName(this DanteDomainInfo danteDomainInfo)
        {
            return danteDomainInfo.IsAdHocDomain ? PreferredAdHocName : danteDomainInfo.DomainName;
        }
    }
}
