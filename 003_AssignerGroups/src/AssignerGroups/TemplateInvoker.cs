/*
 * Adds a "Debugging" command level and prints the group service's events to the console.
 * JoinPlugin subscribes to the events first, then registers the commands. The root-node commands
 * only queue requests, and whatever the worker later reports is printed only while output is
 * enabled.
 */
using System;
using PRIRORA.AssignerGroups;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace AssignerGroups
{
    static class TemplateInvoker
    {
        /// <summary>
        /// False by default, so nothing is printed until EnableTerminalOutput turns it on.
        /// </summary>
        static bool outputEnabled;

        #region Export Methods

        public static void JoinPlugin(CmdLevel parentLevel)
        {
            SubscribeToEvents();
            AddCommands(parentLevel);
        }

        static void AddCommands(CmdLevel parentLevel)
        {
            var tracingCmds = new CmdLevel("Debugging", "Commands to debug groups and the group manager.");

            tracingCmds.AddCmd(new Cmd("EnableTerminalOutput", "Enables/disables command feedback output printing to the terminal.", new CmdArgsDelegate(SetTerminalOutput),
                new MandatoryArgument("Enabled", "Whether output should be enabled or not.")));
            tracingCmds.AddCmd(new Cmd("GetRootFGNode", "Returns the root FunctionGroup node", new CmdDelegate(GetRootFunctionGroupNode)));
            tracingCmds.AddCmd(new Cmd("GetRootCGNode", "Returns the root ControlGroup node", new CmdDelegate(GetRootControlGroupNode)));

            parentLevel.AddCmd(tracingCmds);
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// The handlers are not removed anywhere here, so they stay attached to the singleton.
        /// </summary>
        static void SubscribeToEvents()
        {
            var group = Singleton<PluginSettings>.Instance;
            group.dataList += OnNodeDataUpdated;
            group.childHandler += OnStatusUpdated;
        }

        static void OnNodeDataUpdated(object sender, GroupTreeNodeData nodeData)
        {
            if (outputEnabled)
            {
                // Prints ToString, for example "PRIRORA.AssignerGroups.GtRootNodeData: Guid=1,
                // RootNodeType=Function" for a root reply.
                Console.WriteLine(nodeData);
            }
        }

        static void OnStatusUpdated(object sender, string status)
        {
            if (outputEnabled)
            {
                Console.WriteLine(status);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// If the argument cannot be read as a bool, the current setting is kept.
        /// </summary>
        static void SetTerminalOutput(UserArgumentValues arguments)
        {
            bool value;
            if (arguments.GetBoolValueForArgument("Enabled", out value))
            {
                TemplateInvoker.outputEnabled = value;
            }
        }

        /// <summary>
        /// Only queues the request. The reply arrives later through the dataList event.
        /// </summary>
        static void GetRootFunctionGroupNode()
        {
            var group = Singleton<PluginSettings>.Instance;
            group.Edit(RootNodeType.Function);
        }

        static void GetRootControlGroupNode()
        {
            var group = Singleton<PluginSettings>.Instance;
            group.Edit(RootNodeType.Control);
        }

        #endregion
    }
}
