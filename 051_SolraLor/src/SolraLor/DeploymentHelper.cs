/*
 * Registers a FILE console command that reads or writes a configuration snapshot at a
 * user-supplied path through the NetManager. ConfigService is the callback: it sends action 'r' to
 * CleanResource and 'w' to FindForm, and prints success or failure from each call's boolean
 * result.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;

namespace SolraLor
{
    class DeploymentHelper
    {
        readonly NetManager _netManager;

        public DeploymentHelper(NetManager netManager,
                           CmdLevel consoleInterpreter)
            
        {
            _netManager = netManager;

            consoleInterpreter.AddCmd(new Cmd("FILE",
                                                             "Read or write configuration from/to file.",
                                                             ConfigService,
                                                             new Argument[]
                                                             {
                                                                 new MandatoryArgument("action",
                                                                              "Either 'r' for read or 'w' for write"),
                                                                 new MandatoryArgument("filepath",
                                                                              "Path of xml file to read from or write to.")
                                                             }));
        }

        void ConfigService(UserArgumentValues argsDB)
        {
            try
            {
                string filepath;
                // If filepath is not supplied, nothing is printed at all; the action argument is
                // read only inside this branch.
                if (argsDB.GetValueForArgument("filepath", out filepath))
                {
                    string action;
                    argsDB.GetValueForArgument("action", out action);

                    // Matching is exact and case-sensitive, so 'R', 'read' or 'write' all fall to
                    // the default message.
                    switch (action)
                    {
                        case "r":
                            // The boolean from CleanResource is the only success signal, and the
                            // message words it as loading a snapshot.
                            if (_netManager.CleanResource(filepath))
                                Console.WriteLine("Loaded snapshot from '" + filepath + '\'');
                            else
                                Console.WriteLine("Failed to load snapshot from '" + filepath + '\'');
                            break;
                        case "w":
                            // FindForm's boolean picks between the saved and failed messages for
                            // the write action.
                            Console.WriteLine(_netManager.FindForm(filepath)
                                              ? "Saved snapshot to '" + filepath + '\''
                                              : "Failed to save snapshot to '" + filepath + '\'');
                            break;
                        default:
                            Console.WriteLine("Read the manual");
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from either call are printed by message and not rethrown.
                Console.WriteLine("Encountered an error: {0}", e.Message);
            }
        }
    }
}
