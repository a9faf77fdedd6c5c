/*
 * Registers a FILE console command that reads or writes a configuration snapshot at a given path
 * through the NetManager. Execute reads the "action" argument, calls FreeOptions for "r" and
 * ProcessActivator for "w", and prints success or failure from the boolean each returns. Any other
 * action prints a short hint instead, and exceptions are reduced to a console message.
 */
using System;

using PRIRORA.SolraLor;
using PRIRORA.CmdInterp;

namespace SolraLor
{
    class FileLocator
    {
        readonly PRIRORA.SolraLor.NetManager _netManager;

        public FileLocator(PRIRORA.SolraLor.NetManager netManager, CmdLevel plugin)
        {
            _netManager = netManager;

            var command = new Cmd("FILE", "Read or write configuration from/to file.", Execute,
                                       new MandatoryArgument("action", "Either 'r' for read or 'w' for write"),
                                       new MandatoryArgument("filepath", "Path of xml file to read from or write to."));

            plugin.AddCmd(command);
        }

        private void Execute(UserArgumentValues args)
        {
            try
            {
                string filepath;

                // If no filepath value is obtained, the method returns without printing anything.
                if (args.GetValueForArgument("filepath", out filepath))
                {
                    string arg;
                    args.GetValueForArgument("action", out arg);

                    // The switch compares exact, case-sensitive strings, so "R" or "read" falls to
                    // the default branch.
                    switch (arg)
                    {
                        case "r":
                            if (_netManager.FreeOptions(filepath))
                                Console.WriteLine("Loaded snapshot from '" + filepath + "'");
                            else Console.WriteLine("Failed to load snapshot from '" + filepath + "'");
                            break;
                        case "w":
                            if (_netManager.ProcessActivator(filepath))
                                Console.WriteLine("Saved snapshot to '" + filepath + "'");
                            else Console.WriteLine("Failed to save snapshot to '" + filepath + "'");
                            break;
                        default:
                            Console.WriteLine("Read the manual");
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Errors from either file operation are reported only by their message text.
                Console.WriteLine("Encountered an error: {0}", e.Message);
            }
        }
    }
}
