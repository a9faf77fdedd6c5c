/*
 * Tracks the parameters of every channel that shares one channel number, and wires them into a
 * single ParameterRangeController built from the given FunctionIdFactory. AddChannel extracts a
 * channel's parameters, records them under that channel and connects them to the controller.
 * RemoveChannel disconnects the same recorded collection and then forgets the channel. One lock
 * guards the dictionary and the controller calls together, so adding and removing are safe to call
 * from different threads.
 */
using System.Collections.Generic;
using PRIRORA.IODevice;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.UtilsLib;

namespace IODevice.GenericControl
{
    internal sealed class ChannelParameterGroup
    {
        private readonly object syncRoot = new object();
        /// <summary>
        /// Keeps the exact collection that was connected, so that RemoveChannel disconnects the
        /// same parameters even if the channel would now report different ones.
        /// </summary>
        private readonly Dictionary<DeviceIO, ReadOnlyDistinctCollection<Parameter>> channelParameters = new Dictionary<DeviceIO, ReadOnlyDistinctCollection<Parameter>>();
        private readonly ParameterRangeController rangeController;

        public ChannelParameterGroup(FunctionIdFactory functionIdFactory)
        {
            rangeController = new ParameterRangeController(functionIdFactory);
        }

        public void AddChannel(DeviceIO channel)
        {
            // Runs before the lock is taken, so the extraction does not hold up other callers.
            var parameters = channel.ExtractNetParameters();
            lock (syncRoot)
            {
                // Adding the same channel twice is rejected before anything is connected, so the
                // controller never sees its parameters twice.
                if (channelParameters.ContainsKey(channel))
                {
                    throw new System.ArgumentException("Channel has previously been added already.", "channel");
                }

                channelParameters[channel] = parameters;
                rangeController.ConnectParameters(channel.ParameterisedNetDomain, parameters);
            }
        }

        public bool RemoveChannel(DeviceIO channel)
        {
            lock (syncRoot)
            {
                ReadOnlyDistinctCollection<Parameter> parameters;
                if (!channelParameters.TryGetValue(channel, out parameters))
                {
                    return false;
                }

                // Disconnects before removing the entry, so a failure in the controller leaves the
                // channel still recorded.
                rangeController.DisconnectParameters(parameters);

                channelParameters.Remove(channel);
            }

            return true;
        }
    }
}
