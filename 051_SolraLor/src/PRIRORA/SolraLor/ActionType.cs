/*
 * Builds a console command that takes a mandatory address argument and an optional
 * source/destination letter, turns them into an Address, and asks the NetManager singleton's
 * domain registry to deregister what is at that Address. A new command object is created each time
 * BatchBuildPackage is read. The static handler ChangeOptions runs when the interpreter invokes
 * that command. Every outcome, including exceptions, is reported on the console rather than
 * returned to the caller.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.SolraLor.Domains;

namespace PRIRORA.SolraLor
    {
    /// <summary>
    /// Special command to deregister a Domain by its bare string Address.  This should only be used only
    /// in conjunction with PurgeSolralorUtil for clearing problem Domains.
    /// </summary>
    internal sealed class ActionType
        {
        /// <summary />
        private const string rootVersion = "RemoveDomain";

        /// <summary />
        private const string rootKeywords = "IOStyle";


        /// <summary />
        public ActionType()
        {
        }

        /// <summary>
        /// Gets this Cmd.
        /// </summary>
        public CmdBase BatchBuildPackage
            {
            get
                {
                // The same constant names both the command and its mandatory argument, so the
                // handler looks the address up under the command's own name.
                return new Cmd(rootVersion, "Permanently remove the Domain at the specified Address from SolraLor.", new CmdArgsDelegate(ChangeOptions), new MandatoryArgument(rootVersion, "The Address of the Domain to remove"), new OptionalArgument(rootKeywords, "Whether the Domain is a source or dest ('s' or 'd') if applicable."));
                }
            }

        /// <summary />
        private static void ChangeOptions(UserArgumentValues values)
            {
            // parse args
            try
                {
                string addrString;
                // Without an address there is nothing to deregister, so the handler prints a
                // message and stops.
                if (!values.GetValueForArgument(rootVersion, out addrString))
                    {
                    Console.WriteLine("Address argument was not sufficient.");
                    return;
                    }

                // Stays None when the optional argument is absent or is any text other than 's' or
                // 'd' in either case; e.g. 'S' becomes Source, while 'x' stays None.
                IoStyle ioStyle = IoStyle.None;

                string ioStyleStr;
                if (values.GetValueForArgument(rootKeywords, out ioStyleStr))
                    {
                    if (ioStyleStr.ToLower() == "s")
                        ioStyle = IoStyle.Source;
                    else if (ioStyleStr.ToLower() == "d")
                        ioStyle = IoStyle.Destination;
                    }

                // Any exception from building the Address or from deregistering is caught below,
                // and only its message is printed.
                var address = new Address(addrString, ioStyle);

                // Deregister the domain
                Domain[] domains = NetManager.Instance.Domains.Deregister(address).ToArray();
                // ToArray forces the Deregister result to be enumerated once before it is tested.
                // An empty array means nothing was removed, so the success message prints only
                // when at least one Domain came back.
                if (!domains.Any())
                    {
                    Console.WriteLine("No Domains were de-registered.");
                    return;
                    }
                Console.WriteLine(string.Format("The Domain at Address {0} was de-registered", address));
                }
            catch (Exception e)
                {
                Console.WriteLine("Encountered error: " + e.Message);
                }
            }
        }
    }
