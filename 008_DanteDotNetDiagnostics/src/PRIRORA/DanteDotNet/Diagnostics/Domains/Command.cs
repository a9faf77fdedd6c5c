/*
 * Base class for the domain console commands. Each subclass supplies its Cmd descriptor. The
 * shared helper prints one domain's UUID, access policy summary, name, clock subdomain and role to
 * the console, one per line.
 */
using DanteFacade.Domains;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Domains;
using System;

namespace PRIRORA.DanteDotNet.Diagnostics.Domains
{
  public abstract class Command
  {
        public abstract Cmd Cmd { get; }

        protected void OutputDanteDomainInfoToConsole(DanteDomainInfo danteDomainInfo)
        {
            Console.WriteLine("UUID: {0}", danteDomainInfo.Uuid);
            Console.WriteLine("AccessControlPolicySummary: {0}", danteDomainInfo.AccessControlPolicySummary);
            // The name comes from the GetCheckedName call rather than from a property read.
            Console.WriteLine("Name: {0}", danteDomainInfo.GetCheckedName());
            Console.WriteLine("ClockSubdomainName: {0}", danteDomainInfo.ClockSubdomainName);
            Console.WriteLine("Role: {0}", danteDomainInfo.Role);
        }
    }
}
