/*
 * Loads a legacy ".xml" project item file by writing its bytes through CompressionStream and
 * reading the result back from MemStream. It then puts a generated data header in front so the
 * stored Data has a header followed by the payload. Both streams must be set before loading, and
 * they are disposed afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.DirectData {
    [DataContract]
    public class LegacyProjectItemData : ProjectItemData {
        public const string Version1FileExtension = ".xml";

        public LegacyProjectItemData(string clientName, string fileName)
            : base(clientName, fileName) { }

        public Stream CompressionStream { get; set; }
        public MemoryStream MemStream { get; set; }

        protected override void LoadData(string filePath) {
            // The caller passes the path without an extension; a missing "path.xml" throws
            // FileNotFoundException.
            filePath += Version1FileExtension;
            if (File.Exists(filePath)) {
                using (var fs = File.OpenRead(filePath)) {
                    try {
                        // MemStream holds the payload only if CompressionStream writes into it.
                        // Flushing both before ToArray pushes any buffered bytes through.
                        fs.CopyTo(CompressionStream);
                        CompressionStream.Flush();
                        MemStream.Flush();
                        var v1Data = MemStream.ToArray();
                        Data = CreateHeaderFromLegacyData(
                            filePath, v1Data);
                    } finally {
                        if (CompressionStream != null) {
                            CompressionStream.Dispose();
                        }
                        if (MemStream != null) {
                            MemStream.Dispose();
                        }
                    }
                }
            } else {
                throw new FileNotFoundException(
                    "File for reading V1 data no longer exists!");
            }
        }

        private byte[] CreateHeaderFromLegacyData(
            string filePath, byte[] data) {
            var fileName = Path.GetFileNameWithoutExtension(filePath);
            // The memento has no parent project. For example, file "CueList" gets the display name
            // "Cue List" and keeps "CueList" as its file name.
            var pim = new ProjectItemMemento(
                (ProjectMemento)null, MakeLegacyProjectItemName(fileName), fileName,
                1, int.MaxValue, false);
            // The header names the DataContractLz4 scheme for the payload that follows it.
            var header = ClientDataHeader.MakeDataHeader(
                pim, MementoSerializationScheme.DataContractLz4);
            var dataFileInBytes =
                header.Concat(data).ToArray();
            return dataFileInBytes;
        }

        private string MakeLegacyProjectItemName(string fileName) {
            if (fileName == "IOConfiguration")
                return "IO Configuration";
            if (fileName == "CueList")
                return "Cue List";
            return fileName;
        }
    }
}
