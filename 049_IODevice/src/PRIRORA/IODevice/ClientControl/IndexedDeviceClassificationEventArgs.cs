/*
 * Immutable event data that pairs a device index with its classification; the container reads both
 * parts to decide whether to clear or handle that index.
 */
using System;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.IODevice.ClientControl
{
    public class IndexedDeviceClassificationEventArgs : EventArgs
    {
        private readonly Classification classification;
        public readonly int Index;
        public Classification Classification => classification;

        public IndexedDeviceClassificationEventArgs(Classification classification, int index)
        {
            this.classification = classification;
            Index = index;
        }
    }
}
