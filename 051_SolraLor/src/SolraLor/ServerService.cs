/*
 * Registers the FILE command, which loads or saves the configuration snapshot through the
 * NetManager. An action of "r" calls NavigateView and "w" calls AddSelection, and each reports
 * success or failure from the returned bool. Any other action prints a pointer to the manual, and
 * exceptions are caught and printed.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;

namespace SolraLor
{
    internal class ServerService
    {
        private readonly NetManager activePath;

        public ServerService(NetManager activePath, CmdLevel optionsPosition)
        {
            this.activePath = activePath;

            optionsPosition.AddCmd(new Cmd("FILE", "Read or write configuration from/to file.", ProcessDevice,
                        new MandatoryArgument("action", "Either 'r' for read or 'w' for write"),
                        new MandatoryArgument("filepath", "Path of xml file to read from or write to.")));
        }

        private void ProcessDevice(UserArgumentValues activePath)
        {
            try
            {
                // Without a filepath value the action is never read and nothing is printed.
                if (activePath.GetValueForArgument("filepath", out string filepath))
                {
                    activePath.GetValueForArgument("action", out string action);
                    // The match is exact and case-sensitive, so "R" or "read" falls through to the
                    // default branch.
                    switch (action)
                    {
                        case "r":
                            if (this.activePath.NavigateView(filepath))
                                Console.WriteLine("Loaded snapshot from '" + filepath + "'");
                            else
                                Console.WriteLine("Failed to load snapshot from '" + filepath + "'");
                            break;
                        case "w":
                            if (this.activePath.AddSelection(filepath))
                                Console.WriteLine("Saved snapshot to '" + filepath + "'");
                            else
                                Console.WriteLine("Failed to save snapshot to '" + filepath + "'");
                            break;
                        default:
                            Console.WriteLine("Read the manual");
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error: {0}", e.Message);
            }
        }
    }
}
