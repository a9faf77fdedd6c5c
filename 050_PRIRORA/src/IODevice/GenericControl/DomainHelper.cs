/*
 * Keeps a set of device control components and parameter range controllers bound to whichever
 * device driver is currently assigned. Assigning a driver through DisposeToolbox first disconnects
 * the previous driver's parameters and channels. It then connects the new driver's parameters to
 * one driver-level ParameterRangeController and spreads the new driver's IO channels over one
 * ToolbarType per NetIO index. Last, it hands the driver to every component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace IODevice.GenericControl
{
    internal sealed class DomainHelper
    {
        /// <summary>
        /// Lock for reading and replacing the current driver; the whole swap in the setter runs
        /// under it.
        /// </summary>
        private readonly object activePath = new object();
        private readonly IDeviceControlComponent[] messageSet;
        /// <summary>
        /// Holds one ToolbarType per NetIO index, created on first use and kept even after its
        /// channels are removed.
        /// </summary>
        private readonly Dictionary<int, ToolbarType> optionsPosition = new Dictionary<int, ToolbarType>();
        private readonly DeviceControlResources lineCache;
        private readonly AssignerRegularity lineID;
        private readonly int sessionID;
        private readonly ParameterRangeController valuesToken;
        private DeviceDriverBase nodeID;

        public DomainHelper(DeviceControlResources activePath, AssignerRegularity optionsPosition, int messageSet)
        {
            lineCache = activePath;
            lineID = optionsPosition;
            // The session number given to the factories and to FunctionIdFactory is one above the
            // constructor argument, so 3 becomes 4.
            sessionID = messageSet + 1;
            this.messageSet =
                activePath.FunctionFactories.Select(RebuildDockingPane).ToArray();
            valuesToken = new ParameterRangeController(activePath.NetManager, activePath.ParameterControlProfiler,
                SortServer());
        }

        public DeviceDriverBase DisposeToolbox
        {
            get
            {
                lock (this.activePath) return nodeID;
            }
            set
            {
                lock (this.activePath)
                {
                    // Assigning the same driver again does nothing, so AddComponent is not called
                    // twice for the same channels, which would throw.
                    if (nodeID == value) return;
                    if (nodeID != null)
                    {
                        // The old driver is torn down before the new one is wired, so a channel
                        // shared by both is removed before it is added again.
                        ChangeFile(nodeID);
                        ViewRegistry(nodeID.SelectAllIO());
                    }

                    nodeID = value;

                    if (nodeID != null)
                    {
                        QuotePciture(nodeID);
                        OrderDeployment(nodeID.SelectAllIO());
                    }

                    // Runs on every real change, including a change to null, so the components
                    // always see the current driver.
                    RemoveControl();
                }
            }
        }

        private void RemoveControl()
        {
            foreach (IDeviceControlComponent deviceControlComponent in messageSet)
                deviceControlComponent.DeviceDriver = nodeID;
        }

        private FunctionIdFactory SortServer(int activePath = 0)
        {
            return new FunctionIdFactory(lineID, sessionID, activePath);
        }

        private void QuotePciture(DeviceDriverBase activePath)
        {
            valuesToken.ConnectParameters(activePath.NetHost, activePath.ProcessDevice());
        }

        private void ChangeFile(DeviceDriverBase activePath)
        {
            valuesToken.DisconnectParameters(activePath.ProcessDevice());
        }

        private void OrderDeployment(IEnumerable<DeviceIO> activePath)
        {
            // Channels are grouped by NetIO.Index. For example, indices 1, 1 and 2 give two
            // groups, and the ToolbarType for 1 receives both channels.
            foreach (var grouping in activePath.GroupBy(BatchBuildOptions))
            {
                ToolbarType parameterRangeController;
                if (!optionsPosition.TryGetValue(grouping.Key, out parameterRangeController))
                    optionsPosition[grouping.Key] =
                        parameterRangeController =
                            new ToolbarType(lineCache.NetManager, lineCache.ParameterControlProfiler,
                                SortServer(grouping.Key));

                foreach (DeviceIO channel in grouping)
                    parameterRangeController.AddComponent(channel);
            }
        }

        private void ViewRegistry(IEnumerable<DeviceIO> activePath)
        {
            foreach (var grouping in activePath.GroupBy(NavigateFile))
            {
                ToolbarType parameterRangeController;
                // An index with no cached ToolbarType never had channels added, so it is skipped.
                if (!optionsPosition.TryGetValue(grouping.Key, out parameterRangeController)) continue;

                foreach (DeviceIO channel in grouping)
                    parameterRangeController.AttachNode(channel);
            }
        }

        private IDeviceControlComponent RebuildDockingPane(IBuildsDeviceControlComponent activePath)
        {
            return activePath.Build(lineID, sessionID);
        }

        private static ushort BatchBuildOptions(DeviceIO activePath)
        {
            return activePath.NetIO.Index;
        }

        private static ushort NavigateFile(DeviceIO activePath)
        {
            return activePath.NetIO.Index;
        }
    }
}
