/*
 * Tracks the device IOs that share one channel number. For each IO it records the parameter
 * collection taken from it and connects that collection to a range controller that draws function
 * ids from the given factory. Removal disconnects the recorded collection and forgets the IO, and
 * one lock guards both the map and the controller calls.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.UtilsLib;

namespace IODevice.GenericControl
{
	internal sealed class ControlChannel
	{
		private readonly ParameterRangeController parameterController;
		private readonly object syncRoot = new object();
		private readonly Dictionary<DeviceIO, ReadOnlyDistinctCollection<Parameter>> parametersByIO = new Dictionary<DeviceIO, ReadOnlyDistinctCollection<Parameter>>();

		public ControlChannel(FunctionIdFactory functionIdFactory) { this.parameterController = new ParameterRangeController(functionIdFactory); }

		public void Add(DeviceIO channel)
		{
			// Extraction runs outside the lock and before the duplicate check, so it still happens
			// when the add then throws.
			ReadOnlyDistinctCollection<Parameter> previous = channel.ExtractNetParameters();

			lock(this.syncRoot)
			{
				if(this.parametersByIO.ContainsKey(channel))
				{
					throw new ArgumentException("Channel has previously been added already.", nameof(channel));
				}
				this.parametersByIO[channel] = previous;
				this.parameterController.ConnectParameters(channel.ParameterisedNetDomain, previous);
			}
		}

		public bool Remove(DeviceIO channel)
		{
			lock(this.syncRoot)
			{
				if(!this.parametersByIO.TryGetValue(channel, out ReadOnlyDistinctCollection<Parameter> assigners))
				{
					return false;
				}
				// Disconnects the collection stored by Add rather than extracting again, so the
				// same set that was connected is released.
				this.parameterController.DisconnectParameters(assigners);
				this.parametersByIO.Remove(channel);
			}
			return true;
		}
	}
}
