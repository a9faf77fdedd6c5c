/*
 * Converts between a version number plus a map from indexed memory-block ids to file paths, and an
 * XML update configuration. ReduceDomain writes a config root holding a version id and one target
 * element per index, with one filepath child per block. ExitEmulator and EnableNode read those
 * values back, and both report a malformed document as an ArgumentException.
 */
namespace SerialUpdate
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using PRIRORA.SerialUpdate;

    /// <summary>
    /// Update configuration file format reader and writer.
    /// </summary>
    internal static class ConnectionScope
    {
        private const string ConfigElement = "config";
        private const string VersionElement = "version";
        private const string TargetsElement = "targets";
        private const string TargetElement = "target";
        private const string IndexAttribute = "index";
        private const string FilePathAttribute = "filepath";
        private const string IdAttribute = "id";
        private const string FormatError = "Config is not formatted correctly.";

        /// <summary>
        /// Both the writer and the reader use these element names. Writing a block id that has no
        /// entry here throws KeyNotFoundException, and the reader never looks for such a block.
        /// </summary>
        private static readonly Dictionary<MemoryBlockId, string> MemoryBlockNames = new Dictionary<MemoryBlockId, string>
        {
            { MemoryBlockId.Nios, "nios" },
            { MemoryBlockId.Fpga, "fpga" },
            { MemoryBlockId.LookupTable, "lookuptable" }
      };

        public static XDocument ReduceDomain(uint version, Dictionary<IndexedMemoryBlockId, string> sources)
        {
            // Grouping by index puts every block of one target under a single element. For
            // example, (Nios,0)→a.bin, (Fpga,0)→b.bin and (Nios,1)→c.bin yield two targets: index
            // 0 with nios and fpga children, and index 1 with a nios child.
            XDocument xDocument = new XDocument(
               new XElement(ConfigElement,
                  new XElement(VersionElement,
                     new XAttribute(IdAttribute, version)),
                  new XElement(TargetsElement,
                     from list in sources
                     group list by list.Key.Index into collection
                     select new XElement(TargetElement, CreateTargetContent(collection.Key, collection).ToArray()))));

            return xDocument;
        }

        private static IEnumerable<XObject> CreateTargetContent(ushort index, IEnumerable<KeyValuePair<IndexedMemoryBlockId, string>> sources)
        {
            yield return new XAttribute(IndexAttribute, index);

            foreach (var property in sources)
            {
                yield return new XElement(MemoryBlockNames[property.Key.MemoryBlockId], new XAttribute(FilePathAttribute, property.Value));
            }
        }

        public static uint ExitEmulator(XDocument xDocument)
        {
            try
            {
                var root = xDocument.Element(ConfigElement);

                if (root != null)
                {
                    var element = root.Element(VersionElement);
                    if (element != null)
                    {
                        var attribute = element.Attribute(IdAttribute);
                        if (attribute != null)
                        {
                            uint versionID;
                            // An id that does not parse as a uint gives 0 rather than an error.
                            // Only a missing element or attribute throws.
                            return (uint)(uint.TryParse(attribute.Value, out versionID) ? versionID : 0);
                        }
                    }
                }

                throw new ArgumentException(FormatError, "xDocument");
            }
            catch (NullReferenceException ex)
            {
                throw new ArgumentException(FormatError, "xDocument", ex);
            }
        }

        public static Dictionary<IndexedMemoryBlockId, string> EnableNode(XDocument xDocument, string basePath)
        {
            Exception innerException = null;
            try
            {
                var root = xDocument.Element(ConfigElement);
                if (root != null)
                {
                    var sources = root.Element(TargetsElement);
                    // Each target yields its own dictionary, and SelectMany flattens them into
                    // one. If the same index appears in two target elements, the final
                    // ToDictionary throws an ArgumentException that none of the catches below
                    // handle.
                    if (sources != null)
                        return sources.Elements(TargetElement)
                           .SelectMany(target =>
                           {
                               // A missing index attribute raises NullReferenceException, a
                               // non-numeric one raises FormatException, and one above 65535
                               // raises OverflowException. The catches below wrap each of these as
                               // the format error.
                               var index = ushort.Parse(target.Attribute(IndexAttribute).Value);
                               return MemoryBlockNames
                                  .Select(pair =>
                                  {
                                      var element = target.Element(pair.Value);
                                      // basePath is joined by plain concatenation, so it must
                                      // already end with any separator the paths need. A block
                                      // without an element gets an empty path and is then dropped
                                      // by the Where.
                                      var filePath = element != null
                                                        ? basePath + element.Attribute(FilePathAttribute).Value
                                                        : string.Empty;
                                      return new ActivatorConverter<MemoryBlockId, string>(pair.Key, filePath);
                                  })
                                  .Where(option => !string.IsNullOrEmpty(option.path))
                                  .ToDictionary(option => new IndexedMemoryBlockId(option.target, index),
                                                option => option.path);
                           })
                           .ToDictionary(pair => pair.Key, pair => pair.Value);
                }
            }
            catch (OverflowException ex)
            {
                innerException = ex;
            }
            catch (FormatException ex)
            {
                innerException = ex;
            }
            catch (ArgumentNullException ex)
            {
                innerException = ex;
            }
            catch (NullReferenceException ex)
            {
                innerException = ex;
            }

            // Also reached when the root or targets element is missing; in that case the inner
            // exception is null.
            throw new ArgumentException(FormatError, "xDocument", innerException);
        }
    }
}
