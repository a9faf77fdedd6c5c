/*
 * Converts between the program's location enums and answers questions about channel-view
 * locations. ServerLocationHelper maps ServerLocation to AssignerControlLocation and
 * AssignerFunctionLocation and back, using out-parameter conversions that return false for values
 * without a counterpart. The function-location mapping covers fourteen server locations, while the
 * control-location mapping covers nine. AssignerControlLocationHelper lists the channel-view
 * locations enabled by the options and picks which channel view application instance a location
 * talks to. The methods hold no state; the only outside value they read is the options flag,
 * consulted when the channel views are enumerated.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using PRIRORA.Options;



namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Treats ChannelView1 and ChannelView2 as the only channel-view locations; every other value
    /// counts as a non-channel-view location for these helpers.
    /// </summary>
    public static class AssignerControlLocationHelper
    {
        /// <summary>
        /// Simply yield returns the available channel view locations based on options
        /// </summary>
        public static IEnumerable<AssignerControlLocation> GetChannelViewControlLocations()
        {
            // The second channel view is offered only when the options enable separate views; the
            // first is always returned.
            yield return AssignerControlLocation.ChannelView1;

            // Because this is an iterator, the options flag is read when the caller enumerates,
            // not when the method is called, so re-enumerating after the option changes can give a
            // different count.
            if (Options.Options.HasSeparateChannelViews)
            {
                yield return AssignerControlLocation.ChannelView2;
            }
        }

        /// <summary>
        /// Utility function to check if location is a channel view
        /// </summary>
        public static bool IsAChannelViewLocation(this AssignerControlLocation location)
        {
            // Is an extension method, so it can be called as location.IsAChannelViewLocation();
            // Unknown and every non-channel-view location give false.
            return location == AssignerControlLocation.ChannelView1 || location == AssignerControlLocation.ChannelView2;
        }

        /// <summary>
        /// Gets the "existing" channel view application for the server to be talking to
        /// </summary>
        /// <param name="location">The location of the server</param>
        /// <returns>Index of the channel view application instance to talk to, use 1 unless this a location for channel view 2</returns>
        public static int GetApplicationIndex(this AssignerControlLocation location)
        {
            // Every location other than ChannelView2 gets 1, including ones that are not channel
            // views at all, e.g. AudioServer gives 1 and ChannelView2 gives 2.
            if (location == AssignerControlLocation.ChannelView2)
            {
                return 2;
            }

            return 1;
        }
    }

    /// <summary>
    /// Contains extension methods to go between ServerLocation and other types
    /// </summary>
    public static class ServerLocationHelper
    {
        /// <summary>
        /// Shortens the enum name
        /// Removes all lower-case letters
        /// </summary>
        public static string ShortEnumName(this ServerLocation location)
        {
            // Strips only ASCII lowercase letters from the enum name, keeping capitals and digits:
            // ControlSurface becomes CS, ChannelView1 becomes CV1 and MeterBridgeController
            // becomes MBC. Two names with the same capitals and digits would shorten to the same
            // string, and a value with no defined name prints as its number, which passes through
            // unchanged.
            return Regex.Replace(location.ToString(), "[a-z]", string.Empty);
        }

        /// <summary>
        /// Converts a ServerLocation to an AssignerControlLocation
        /// </summary>
        /// <param name="serverLocation">ServerLocation value to convert to an AssignerControlLocation</param>
        /// <param name="assConLocation">The resulting AssignerControlLocation</param>
        /// <returns>True on a successful conversion, False otherwise</returns>
        public static bool ToAssignerControlLocation(this ServerLocation serverLocation, out AssignerControlLocation assConLocation)
        {
            // Only the nine server locations that also exist as control locations convert; the
            // rest, such as PreviewServer, SmallScreen, MeterBridgeController, TabletBridge and
            // DscopeManager, reach the default.
            switch (serverLocation)
            {
                case ServerLocation.AudioServer:
                    assConLocation = AssignerControlLocation.AudioServer;
                    break;

                case ServerLocation.ControlSurface:
                    assConLocation = AssignerControlLocation.ControlSurface;
                    break;

                case ServerLocation.FrontPanel:
                    assConLocation = AssignerControlLocation.FrontPanel;
                    break;

                case ServerLocation.OverviewScreen:
                    assConLocation = AssignerControlLocation.OverviewScreen;
                    break;

                case ServerLocation.ChannelView1:
                    assConLocation = AssignerControlLocation.ChannelView1;
                    break;

                case ServerLocation.ChannelView2:
                    assConLocation = AssignerControlLocation.ChannelView2;
                    break;

                case ServerLocation.AutomationMenu:
                    assConLocation = AssignerControlLocation.AutomationMenu;
                    break;

                case ServerLocation.EffectsMenu:
                    assConLocation = AssignerControlLocation.EffectsMenu;
                    break;

                case ServerLocation.SetupMenu:
                    assConLocation = AssignerControlLocation.SetupMenu;
                    break;

                // An out parameter must be assigned on every path, so the failure branch still
                // writes Unknown; callers should rely on the false return, not on that value.
                default:
                    assConLocation = AssignerControlLocation.Unknown;
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Converts an AssignerControlLocation to a ServerLocation
        /// </summary>
        /// <param name="assContLocation">AssignerControlLocation value to convert to a ServerLocation</param>
        /// <param name="serverLocation">The resulting ServerLocation</param>
        /// <returns>True on a successful conversion, False otherwise</returns>
        public static bool ToServerLocation(this AssignerControlLocation assContLocation, out ServerLocation serverLocation)
        {
            // The nine cases here are the exact inverse of ToAssignerControlLocation, so
            // converting a convertible ServerLocation there and back returns the original value;
            // Unknown and any other control location fail.
            switch (assContLocation)
            {
                case AssignerControlLocation.AudioServer:
                    serverLocation = ServerLocation.AudioServer;
                    break;

                case AssignerControlLocation.ControlSurface:
                    serverLocation = ServerLocation.ControlSurface;
                    break;

                case AssignerControlLocation.FrontPanel:
                    serverLocation = ServerLocation.FrontPanel;
                    break;

                case AssignerControlLocation.OverviewScreen:
                    serverLocation = ServerLocation.OverviewScreen;
                    break;

                case AssignerControlLocation.ChannelView1:
                    serverLocation = ServerLocation.ChannelView1;
                    break;

                case AssignerControlLocation.ChannelView2:
                    serverLocation = ServerLocation.ChannelView2;
                    break;

                case AssignerControlLocation.SetupMenu:
                    serverLocation = ServerLocation.SetupMenu;
                    break;

                case AssignerControlLocation.AutomationMenu:
                    serverLocation = ServerLocation.AutomationMenu;
                    break;

                case AssignerControlLocation.EffectsMenu:
                    serverLocation = ServerLocation.EffectsMenu;
                    break;

                // TestHarness is only the value written on failure to satisfy the out parameter,
                // so a false return must be checked before using serverLocation; otherwise a
                // failed conversion would look like a real TestHarness location.
                default:
                    serverLocation = ServerLocation.TestHarness;
                    return false;
            }

            return true;
        }


        /// <summary>
        /// Converts a ServerLocation to an AssignerFunctionLocation
        /// </summary>
        /// <param name="serverLocation">ServerLocation value to convert to an AssignerFunctionLocation</param>
        /// <param name="assFuncLocation">The resulting AssignerFunctionLocation</param>
        /// <returns>True on a successful conversion, False otherwise</returns>
        public static bool ToAssignerFunctionLocation(this ServerLocation serverLocation, out AssignerFunctionLocation assFuncLocation)
        {
            // Covers fourteen server locations: every one that ToAssignerControlLocation handles
            // plus PreviewServer, SmallScreen, MeterBridgeController, TabletBridge and
            // DscopeManager. A new ServerLocation member must be added here and in the reverse
            // method, or it will fall to the default.
            switch (serverLocation)
            {
                case ServerLocation.AudioServer:
                    assFuncLocation = AssignerFunctionLocation.AudioServer;
                    break;

                case ServerLocation.ControlSurface:
                    assFuncLocation = AssignerFunctionLocation.ControlSurface;
                    break;

                case ServerLocation.FrontPanel:
                    assFuncLocation = AssignerFunctionLocation.FrontPanel;
                    break;

                case ServerLocation.OverviewScreen:
                    assFuncLocation = AssignerFunctionLocation.OverviewScreen;
                    break;

                case ServerLocation.PreviewServer:
                    assFuncLocation = AssignerFunctionLocation.PreviewServer;
                    break;

                case ServerLocation.SmallScreen:
                    assFuncLocation = AssignerFunctionLocation.SmallScreen;
                    break;

                // This is the one case whose names differ between the enums: MeterBridgeController
                // maps to MeterBridge, and the reverse method maps it back.
                case ServerLocation.MeterBridgeController:
                    assFuncLocation = AssignerFunctionLocation.MeterBridge;
                    break;

                case ServerLocation.TabletBridge:
                    assFuncLocation = AssignerFunctionLocation.TabletBridge;
                    break;

                case ServerLocation.DscopeManager:
                    assFuncLocation = AssignerFunctionLocation.DscopeManager;
                    break;

                case ServerLocation.ChannelView1:
                    assFuncLocation = AssignerFunctionLocation.ChannelView1;
                    break;

                case ServerLocation.ChannelView2:
                    assFuncLocation = AssignerFunctionLocation.ChannelView2;
                    break;

                case ServerLocation.AutomationMenu:
                    assFuncLocation = AssignerFunctionLocation.AutomationMenu;
                    break;

                case ServerLocation.EffectsMenu:
                    assFuncLocation = AssignerFunctionLocation.EffectsMenu;
                    break;

                case ServerLocation.SetupMenu:
                    assFuncLocation = AssignerFunctionLocation.SetupMenu;
                    break;

                // Any ServerLocation not listed, including TestHarness, yields Unknown and false.
                default:
                    assFuncLocation = AssignerFunctionLocation.Unknown;
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Converts an AssignerFunctionLocation to a ServerLocation
        /// </summary>
        /// <param name="assFuncLocation">AssignerFunctionLocation value to convert to a ServerLocation</param>
        /// <param name="serverLocation">The resulting ServerLocation</param>
        /// <returns>True on a successful conversion, False otherwise</returns>
        public static bool ToServerLocation(this AssignerFunctionLocation assFuncLocation, out ServerLocation serverLocation)
        {
            // The fourteen cases mirror ToAssignerFunctionLocation one for one, so a round trip
            // such as MeterBridgeController to MeterBridge and back gives the original value; the
            // menu cases appear in a different order, which has no effect since each case is
            // distinct.
            switch (assFuncLocation)
            {
                case AssignerFunctionLocation.AudioServer:
                    serverLocation = ServerLocation.AudioServer;
                    break;

                case AssignerFunctionLocation.ControlSurface:
                    serverLocation = ServerLocation.ControlSurface;
                    break;

                case AssignerFunctionLocation.FrontPanel:
                    serverLocation = ServerLocation.FrontPanel;
                    break;

                case AssignerFunctionLocation.OverviewScreen:
                    serverLocation = ServerLocation.OverviewScreen;
                    break;

                case AssignerFunctionLocation.PreviewServer:
                    serverLocation = ServerLocation.PreviewServer;
                    break;

                case AssignerFunctionLocation.SmallScreen:
                    serverLocation = ServerLocation.SmallScreen;
                    break;

                case AssignerFunctionLocation.MeterBridge:
                    serverLocation = ServerLocation.MeterBridgeController;
                    break;

                case AssignerFunctionLocation.TabletBridge:
                    serverLocation = ServerLocation.TabletBridge;
                    break;

                case AssignerFunctionLocation.DscopeManager:
                    serverLocation = ServerLocation.DscopeManager;
                    break;

                case AssignerFunctionLocation.ChannelView1:
                    serverLocation = ServerLocation.ChannelView1;
                    break;

                case AssignerFunctionLocation.ChannelView2:
                    serverLocation = ServerLocation.ChannelView2;
                    break;

                case AssignerFunctionLocation.SetupMenu:
                    serverLocation = ServerLocation.SetupMenu;
                    break;

                case AssignerFunctionLocation.EffectsMenu:
                    serverLocation = ServerLocation.EffectsMenu;
                    break;

                case AssignerFunctionLocation.AutomationMenu:
                    serverLocation = ServerLocation.AutomationMenu;
                    break;

                // As in the control-location version, TestHarness here only fills the out
                // parameter on failure and is not a real conversion result.
                default:
                    serverLocation = ServerLocation.TestHarness;
                    return false;
            }

            return true;
        }
    }
}
