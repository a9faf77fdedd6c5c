/*
 * Implements the Sdps command, which lists discovered SDP session descriptions. SDPsProcessor
 * chooses the valid or the invalid SDP set, optionally narrows it by a case-insensitive substring
 * of the session name, sorts by session name and passes an array to PrintSDPs. PrintSDPs prints a
 * count, then either a table from the shared static tabulator or, in verbose mode, a full dump of
 * each SDP. That dump goes through PrintSdp, PrintSession and PrintMedia.
 */
using DanteFacade.Browsing;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.UtilsLib;
using System;
using System.Linq;

namespace DanteDotNet.Diagnostics
{
    internal class BrowsingSdpsCommand : PRIRORA.DanteDotNet.Diagnostics.Browsing.Command
    {
        #region constants

        /// <summary>
        /// Argument keys used both in the Cmd definition and in the lookups in SDPsProcessor; they
        /// must stay identical for the filters to take effect.
        /// </summary>
        private const string NameArg = "name";
        private const string VerboseArg  = "verbose";
        private const string InvalidatedArg = "invalidated";

        #endregion

        /// <summary>
        /// A new Cmd is built on every read, and the parsed arguments are handed to SDPsProcessor.
        /// </summary>
        public override Cmd Cmd
        {
            get
            {
                return new Cmd(
                    "Sdps",
                    "Print information about SDPs discovered on the Dante network",
                    SDPsProcessor,
                    new OptionalArgument(
                        NameArg,
                        "Partial or whole session name to filter by (case insensitive)."),
                    new SwitchArgument(
                        'v',
                        VerboseArg,
                        "Display verbose information about SDPs."),
                    new SwitchArgument(
                        'i',
                        InvalidatedArg,
                        "Invalidated SDPs, i.e. once valid but since reported missing by the browser."));
            }
        }
        /// <summary>
        /// Static table layout built once and reused by every call. Each column reads a field of
        /// the SDP's session data, except the secondary destination, which comes from
        /// GetSecondaryConnectionAddress.
        /// </summary>
        private static readonly Tabulator<Sdp> tabulator
            = new Tabulator<Sdp>(
                new[]
                {
                    new ColumnDefinition<Sdp>(
                        "session name",
                        d => d.Session.Name),
                    new ColumnDefinition<Sdp>(
                        "source address",
                        d => d.Session.OriginatorIpAddress),
                    new ColumnDefinition<Sdp>(
                        "session id",
                        d => d.Session.Id),
                    new ColumnDefinition<Sdp>(
                        "clock domain",
                        d => d.Session.NetworkClockSubdomain),
                    new ColumnDefinition<Sdp>(
                        "pri destination",
                        d => d.Session.ConnectionAddress),
                    new ColumnDefinition<Sdp>(
                        "sec destination",
                        d => d.GetSecondaryConnectionAddress())
                });
        //
        // This will print out the properties of all SDPs discovered that meet
        // the filtering requirements.
        //
        private void SDPsProcessor(UserArgumentValues arguments)
        {
            // Filter the selection of SDPs to be displayed.
            System.Collections.Generic.IEnumerable<Sdp> sdpsEnumerable;
            // The invalidated switch replaces the valid set rather than adding to it, so only one
            // set is ever listed.
            if (arguments.ArgumentIsPresent(InvalidatedArg))
            {
                sdpsEnumerable = Sdp.GetAllInvalidSdpDescriptors();
            }
            else
            {
                sdpsEnumerable = Sdp.GetAllValidSdpDescriptors();
            }

            // For example, the filter "Mix" is lower-cased to "mix" and keeps a session named
            // "Main MIX 1", because its lower-cased name "main mix 1" contains it.
            if (arguments.GetValueForArgument(NameArg, out var filterString))
            {
                filterString = filterString.ToLower();
                Console.WriteLine(
                    "Filtering by session name \"{0}\".",
                    filterString);
                sdpsEnumerable =  sdpsEnumerable.Where(d => d.Session.Name
                                                                     .ToLower()
                                                                     .Contains(filterString));
            }

            // Read once here and passed down, so PrintSDPs does not need the argument values.
            var verboseRequested = arguments.ArgumentIsPresent(VerboseArg);

            // ToArray runs the deferred filter and sort once, so the count and the printed rows
            // come from the same snapshot.
            PrintSDPs(sdpsEnumerable.OrderBy(d => d.Session.Name, 
                                             NaturalSortComparer.Ascending)
                                    .ToArray(),
                      verboseRequested);
        }
        private static void PrintSDPs(
            Sdp[] sdps,
            bool verbose)
        {
            // An empty array prints "No SDPs." and returns before the count line.
            var num = sdps.Length;

            if (num == 0)
            {
                Console.WriteLine(
                    "No SDPs.");
                return;
            }

            Console.WriteLine(
                "Number of SDPs: " + num);

            // The verbose path returns early, so the table is printed only when verbose is off.
            if (verbose)
            {
                // Verbose display of each SDP.
                sdps.ForEach(PrintSdp);

                return;
            }

            // Table display.
            Console.WriteLine(
                tabulator.Tabulate(sdps, false));
        }
        /// <summary>
        /// Prints a heading, then the session block, then one media block per entry in Medias, and
        /// finally a blank line that separates consecutive SDPs.
        /// </summary>
        private static void PrintSdp(
            Sdp sdp)
        {
            Console.WriteLine("SDP \"{0}\"", sdp.Session.Name);
            PrintSession(sdp.Session);
            sdp.Medias.ForEach(PrintMedia);
            Console.WriteLine();

        }
        private static void PrintSession(
            Sdp.SessionData session)
        {
            // Fields are printed in a fixed order with a four-space indent, under the Session Data
            // heading.
            Console.WriteLine("Session Data:");
            Console.WriteLine("    Originator User Name: {0}", session.OriginatorUserName);
            Console.WriteLine("    Id: {0}", session.Id);
            Console.WriteLine("    Originator IP Address: {0}", session.OriginatorIpAddress);
            Console.WriteLine("    Name: {0}", session.Name);
            Console.WriteLine("    Information: {0}", session.Information);
            Console.WriteLine("    Connection Address: {0}", session.ConnectionAddress);
            Console.WriteLine("    Network Clock Reference: {0}", session.NetworkClockReference);
            Console.WriteLine("    Network Subdomain: {0}", session.NetworkClockSubdomain);
            Console.WriteLine("    Stream Num Channels: {0}", session.StreamNumChannels);
            Console.WriteLine("    Stream Encoding: {0}", session.StreamEncoding);
            Console.WriteLine("    Stream Sample Rate: {0}", session.StreamSampleRate);
            Console.WriteLine("    Stream Port: {0}", session.StreamPort);
            Console.WriteLine("    Stream Payload Type: {0}", session.StreamPayloadType);
        }
        private static void PrintMedia(
            Sdp.MediaData media)
        {
            // One block per media entry, indented like the session block so that it reads as part
            // of the same SDP.
            Console.WriteLine("Media Data:");
            Console.WriteLine("    Id: {0}", media.Id);
            Console.WriteLine("    Clock Offset: {0}", media.ClockOffset);
            Console.WriteLine("    Title: {0}", media.Title);
            Console.WriteLine("    Connection Address: {0}", media.ConnectionAddress);
            Console.WriteLine("    Port: {0}", media.Port);
        }
    }
}
