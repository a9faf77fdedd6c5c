using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Types which send and receive messages in a C# to C# network connection should
    /// be sure to mark them with the DataContract and DataMember attributes.  This does not
    /// guarantee they will in fact be serialized (if the networking code serializes, which may
    /// not be the case in the future), but it will make it easier.
    /// </summary>
    /// <remarks>
    /// Most of our C# to C# message types are derived from <see cref="ValueEventArgs"/>.
    /// It is not a strict requirement.
    /// </remarks>
    [ProtoBuf.ProtoContract, DataContract]
    public class LayerCueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LayerCueEventArgs" /> class.
        /// </summary>
        /// <param name="layerNames">The layer names.</param>
        /// <param name="selectedLayer">The selected layer.</param>
        public LayerCueEventArgs(List<string> layerNames, int selectedLayer)
        {
            // The caller's list is stored as given, not copied, so later changes to it by the
            // caller show up in this message.
            LayerNames = layerNames;
            SelectedLayer = selectedLayer;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LayerCueEventArgs" /> class.
        /// </summary>
        public LayerCueEventArgs()
        {
            // Starts with an empty list so that Clone and ToString can run on a parameterless
            // instance.
            LayerNames = new List<string>();
        }

        /// <summary>
        /// Gets or sets the names of available layers.
        /// </summary>
        /// <value>
        /// The layers.
        /// </value>
        [ProtoBuf.ProtoMember(1), DataMember]
        public List<string> LayerNames { get; set; }

        /// <summary>
        /// Gets or sets the index of the selected layer.
        /// </summary>
        /// <value>
        /// The selected layer.
        /// </value>
        [ProtoBuf.ProtoMember(2), DataMember]
        public int SelectedLayer { get; set; }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        /// <remarks>
        /// Subclasses must override <see cref="ValueEventArgs.Clone"/> to provide
        /// a valid copy of all their properties, both getter and setter.  Doing so will
        /// bring the resulting object to the level of autoromicity.
        /// </remarks>
        public override object Clone()
        {
            // The base clone copies the list reference, so a fresh list is built to keep the clone
            // from sharing it with the original.
            var result = base.Clone() as LayerCueEventArgs;
            result.LayerNames = new List<string>(LayerNames.Count);
            // Strings are immutable, so copying the references is enough for a full copy.
            LayerNames.ForEach((item) => result.LayerNames.Add(item));
            return result;
        }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The selected layer is an index into LayerNames, printed before the space-separated
            // names.
            return string.Format("{0} {1} {2}", base.ToString(), SelectedLayer, LayerNames.AsString(false, true, " "));
        }
    }
}
