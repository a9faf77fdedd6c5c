/*
 * Reads a registered set of objects back from a zip archive. Callers register one ObjectData per
 * object with AddObjectData, giving its id, entry name, expected type and serializer.
 * GetObjectsFromZip first clears each TheObject and then opens streams for the registered entry
 * names. It matches each stream back to its registration, deserializes it and returns the
 * successes keyed by id, disposing every opened stream in a finally block. The file also holds
 * LimitDirInfo, which pairs a current directory with a limit directory, plus a display-handler
 * interface and the write-mode and serializer enums.
 */
namespace PRIRORA.TalbeVik.FileSystem
{
    using PRIRORA.NetworkTypes;
    using PRIRORA.TalbeVik.Platform.FileSystem;
    using PRIRORA.Severity;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Serialization;
    using PRIRORA.TalbeVik.FileSystem;
    using Ionic.Zip;
    using PRIRORA;

    public class LimitDirInfo
    {

        private DirectoryInfo limit;
        private DirectoryInfo curPos;

        /// <summary>
        /// Both paths are wrapped in DirectoryInfo here, so a null path throws at construction.
        /// </summary>
        public LimitDirInfo(string cur, string limit)
        {
            this.CurPos = new DirectoryInfo(cur);
            this.Limit = new DirectoryInfo(limit);
        }

        public DirectoryInfo Limit
        {
            get { return this.limit; }
            set { this.limit = value; }
        }

        public DirectoryInfo CurPos
        {
            get { return this.curPos; }
            set { this.curPos = value; }
        }

        /// <summary>
        /// Either property can be set to null after construction, so each side prints "null" in
        /// that case instead of throwing.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} (Limit={1})", CurPos != null ? CurPos.FullName : "null", Limit != null ? Limit.FullName : "null");
        }
    }

    public class SerializedObjectZipHelper
    {
        /// <summary>
        /// Static, so every instance shares it for reporting Deserialize failures.
        /// </summary>
        private static SeverityTraceSource trcS = new SeverityTraceSource("SerializedObjectZipHelper");

        /// <summary>
        /// Describes one stored object: ObjectId keys the results, ZipEntry names the archive
        /// entry, ObjectType is the exact expected runtime type and Serializer picks the format.
        /// TheObject holds whatever the latest read produced.
        /// </summary>
        public class ObjectData
        {
            private string objectId;
            private object theObject;
            private SerializerType serializer;
            private System.Runtime.Serialization.SerializationBinder binSerializerBinder;
            private string zipEntry;
            private Type objectType;

            public ObjectData() { }

            public string ObjectId
            {
                get
                {
                    return this.objectId;
                }

                set
                {
                    this.objectId = value;
                }
            }

            public object TheObject
            {
                get
                {
                    return this.theObject;
                }

                set
                {
                    this.theObject = value;
                }
            }

            public SerializerType Serializer
            {
                get
                {
                    return this.serializer;
                }

                set
                {
                    this.serializer = value;
                }
            }

            /// <summary>
            /// Only the Binary path reads this, and that path refuses to read at all without it.
            /// </summary>
            public System.Runtime.Serialization.SerializationBinder BinSerializerBinder
            {
                get
                {
                    return this.binSerializerBinder;
                }

                set
                {
                    this.binSerializerBinder = value;
                }
            }

            public string ZipEntry
            {
                get
                {
                    return this.zipEntry;
                }

                set
                {
                    this.zipEntry = value;
                }
            }

            public Type ObjectType
            {
                get
                {
                    return this.objectType;
                }

                set
                {
                    this.objectType = value;
                }
            }

            /// <summary>
            /// Returns true only when the chosen serializer yields an object whose type is exactly
            /// ObjectType. The Xml and DataContract paths build their serializer from ObjectType,
            /// so it must be set first. A Serializer value outside the three handled ones throws
            /// instead of returning false.
            /// </summary>
            public bool Deserialize(Stream s)
            {
                if (Serializer == SerializerType.Binary)
                {
                    // The stream is left unread here and TheObject is cleared, so the caller sees
                    // a plain failure.
                    if (BinSerializerBinder == null)
                    {
                        trcS.TraceEvent(TraceEventType.Error, 0, "Deserialize: no binder set for {0}", ObjectType);
                        TheObject = null;
                        return false;
                    }
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    {
                        bf.Binder = BinSerializerBinder;
                        TheObject = bf.Deserialize(s);
                    }

                }
                else if (Serializer == SerializerType.Xml)
                {
                    var xs = new XmlSerializer(ObjectType);
                    {
                        TheObject = xs.Deserialize(s);
                    }

                }
                else if (Serializer == SerializerType.DataContract)
                {
                    // The known-types list holds only ObjectType itself.
                    var ds = new System.Runtime.Serialization.DataContractSerializer(ObjectType, new List<Type>() { ObjectType });
                    {
                        TheObject = ds.ReadObject(s);
                    }
                }
                else
                {
                    throw new InvalidOperationException("No Serializer available for type " + Serializer);
                }

                // The comparison is exact, so an instance of a derived type is also rejected and
                // cleared.
                if (TheObject.GetType() != ObjectType)  // Make sure our stored format hasn't changed
                {
                    trcS.TraceEvent(TraceEventType.Error, 0, "Deserialize: bad object type {0} for {1}", TheObject.GetType(), ObjectType);
                    TheObject = null;
                }
                return TheObject != null;
            }
        }

        /// <summary>
        /// Keyed by ObjectId and shared by AddObjectData, Reset and FindOdFromZipEntry.
        /// </summary>
        readonly Dictionary<string, ObjectData> dataDict = new Dictionary<string, ObjectData>();

        /// <summary>
        /// Registering the same ObjectId twice makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public void AddObjectData(ObjectData data)
        {
            dataDict.Add(data.ObjectId, data);
        }

        /// <summary>
        /// Missing entries, unregistered names and failed reads are silently left out of the
        /// result. For example, if "a" and "b" are registered but the zip holds only a's entry, the
        /// result has one item and b.TheObject stays null.
        /// </summary>
        public Dictionary<string, ObjectData> GetObjectsFromZip(string zipPath)
        {
            // The ObjectData instances are reused across calls, so old objects are cleared before
            // this archive is read.
            Reset();
            List<ZipEntryStreamData> streams = new List<ZipEntryStreamData>();
            Dictionary<string, ObjectData> result = new Dictionary<string, ObjectData>();
            try
            {
                // ToList materialises the streams so the finally block can dispose every one that
                // was opened.
                streams = FileSystemFuncs.TryGetZipEntryStreamDatas(zipPath, dataDict.Values.Select(od => od.ZipEntry)).ToList();
                foreach (ZipEntryStreamData pb in streams)
                {
                    if (pb.ZipEntryStream != null)
                    {
                        // This returns null for an unregistered name. If two registrations share a
                        // ZipEntry, only the first match is filled.
                        ObjectData objData = FindOdFromZipEntry(pb.ZipEntryPathName);
                        if (objData != null && objData.Deserialize(pb.ZipEntryStream))
                        {
                            if (objData.TheObject.GetType() == objData.ObjectType)
                            {
                                // The returned values are the same instances held in dataDict, so
                                // the next call resets their TheObject.
                                result.Add(objData.ObjectId, objData);
                            }
                        }
                    }
                }
            }
            finally
            {
                // This runs even when a deserializer throws; the exception still propagates
                // afterwards.
                foreach (var pb in streams.Where(pb => pb.ZipEntryStream != null))
                    pb.ZipEntryStream.Dispose();
            }

            return result;
        }

        void Reset()
        {
            foreach (ObjectData objData in dataDict.Values)
            {
                objData.TheObject = null;
            }
        }

        ObjectData FindOdFromZipEntry(string zipEntry)
        {
            return dataDict.Values.FirstOrDefault(od => od.ZipEntry == zipEntry);
        }
    }

    /// <summary>
    /// Receives browse results and error text for display.
    /// </summary>
    public interface IFileBrowserDisplayHandler
    {
        void SendBrowseData(ValueEventArgs guiData);
        void ReportError(string errorStr);
    }

    public enum WriteMode { NoOverWrite, ForceOverwrite }
    /// <summary>
    /// Selects the branch in ObjectData.Deserialize.
    /// </summary>
    public enum SerializerType { Binary, Xml, DataContract };
}
