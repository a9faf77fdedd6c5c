using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Reads and writes a <typeparamref name="T"/> as a whole file. Writing creates the folder
    /// and replaces the file.
    /// </summary>
    [Serializable]
    public abstract class FileSerializableObject<T>
    {
        public static T DeserializeViaXmlSerializer(string filePath, Type[] extraTypes = null)
        {
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return (T)new XmlSerializer(typeof(T), extraTypes ?? Type.EmptyTypes).Deserialize(stream);
            }
        }

        public static void SerializeViaXmlSerializer(T obj, string filePath, Type[] extraTypes = null)
        {
            using (var stream = Create(filePath))
            {
                new XmlSerializer(typeof(T), extraTypes ?? Type.EmptyTypes).Serialize(stream, obj);
            }
        }

        public static T DeserializeViaDataContractSerializer(string filePath)
        {
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return (T)new DataContractSerializer(typeof(T)).ReadObject(stream);
            }
        }

        public static void SerializeViaDataContractSerializer(T obj, string filePath)
        {
            using (var stream = Create(filePath))
            {
                new DataContractSerializer(typeof(T)).WriteObject(stream, obj);
            }
        }

        /// <summary>
        /// A non-null <paramref name="binder"/> chooses the types that the file's type names are read as.
        /// </summary>
        public static T DeserializeViaBinaryFormatter(string filePath, SerializationBinder binder = null)
        {
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return (T)new BinaryFormatter { Binder = binder }.Deserialize(stream);
            }
        }

        public static void SerializeViaBinaryFormatter(T obj, string filePath)
        {
            using (var stream = Create(filePath))
            {
                new BinaryFormatter().Serialize(stream, obj);
            }
        }

        private static FileStream Create(string filePath)
        {
            string directory = Path.GetDirectoryName(Path.GetFullPath(filePath));
            if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
            return new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None);
        }
    }
}
