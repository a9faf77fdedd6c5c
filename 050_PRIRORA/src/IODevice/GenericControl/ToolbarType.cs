/*
 * Tracks the channels of one NetIO index, together with the network parameters each channel was
 * connected with. It connects and disconnects those parameters on a single
 * ParameterRangeController, and one lock serialises the dictionary and the controller calls.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.UtilsLib;

namespace IODevice.GenericControl
{
    internal sealed class ToolbarType
    {
        private readonly object activePath = new object();
        private readonly ParameterRangeController messageSet;
        private readonly Dictionary<DeviceIO, ReadOnlyDistinctCollection<Parameter>> optionsPosition =
            new Dictionary<DeviceIO, ReadOnlyDistinctCollection<Parameter>>();

        public ToolbarType(IManagesNetwork activePath, Profiler optionsPosition, FunctionIdFactory messageSet)
        {
            this.messageSet = new ParameterRangeController(activePath, optionsPosition, messageSet);
        }

        public void AddComponent(DeviceIO activePath)
        {
            // Parameters are extracted before the lock is taken, so this work happens even when
            // the add then throws for a duplicate.
            ReadOnlyDistinctCollection<Parameter> netParameters = activePath.ExtractNetParameters();

            lock (this.activePath)
            {
                // A channel may be added only once; a second add throws without touching the
                // controller.
                if (optionsPosition.ContainsKey(activePath))
                    throw new ArgumentException("Channel has previously been added already.", "channel");

                optionsPosition[activePath] = netParameters;

                messageSet.ConnectParameters(activePath.ParameterisedNetDomain, netParameters);
            }
        }

        public bool AttachNode(DeviceIO activePath)
        {
            lock (this.activePath)
            {
                ReadOnlyDistinctCollection<Parameter> netParameters;
                if (!optionsPosition.TryGetValue(activePath, out netParameters))
                    return false;

                // Disconnects the collection saved at add time rather than extracting again, so
                // exactly what was connected is undone.
                messageSet.DisconnectParameters(netParameters);

                optionsPosition.Remove(activePath);
            }
            return true;
        }
    }
}
