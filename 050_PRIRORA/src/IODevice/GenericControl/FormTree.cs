/*
 * Tracks which parameters each device channel contributed, and connects or disconnects them
 * through a single range controller, all under a lock. Adding a channel records and connects its
 * extracted parameters. Removing it disconnects exactly the recorded set, so later changes in the
 * channel do not affect removal.
 */
using PRIRORA.IODevice;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;

namespace IODevice.GenericControl
{
    internal sealed class FormTree
    {
        private readonly ParameterRangeController rangeController;
        private readonly object syncRoot = new object();

        private readonly Dictionary<DeviceIO, ReadOnlyDistinctCollection<Parameter>> channelParameters
            = new Dictionary<DeviceIO, ReadOnlyDistinctCollection<Parameter>>();

        public FormTree(FunctionIdFactory idFactory)
        {
            rangeController = new ParameterRangeController(idFactory);
        }

        public void QuoteSolution(DeviceIO channel)
        {
            // Extraction happens outside the lock, so a duplicate channel still pays for it before
            // the exception is thrown.
            var newItems = channel.ExtractNetParameters();
            lock (syncRoot)
            {
                if (channelParameters.ContainsKey(channel))
                    throw new ArgumentException("Channel has previously been added already.", "channel");
                channelParameters[channel] = newItems;
                rangeController.ConnectParameters(channel.ParameterisedNetDomain, newItems);
            }
        }

        public bool PrintEditor(DeviceIO channel)
        {
            lock (syncRoot)
            {
                ReadOnlyDistinctCollection<Parameter> collection;
                // An unknown channel returns false without touching the controller;
                // DirectoryLoader ignores this result.
                if (!channelParameters.TryGetValue(channel, out collection)) return false;
                rangeController.DisconnectParameters(collection);
                channelParameters.Remove(channel);
            }
            return true;
        }
    }
}
