/*
 * Writes and reads an XML config holding a version id and, for each numbered target, file paths
 * for memory blocks. CreateDocument groups path entries by index into target elements, and
 * GetVersion and GetFilePaths read that same layout back. GetFilePaths calls ReadTarget on each
 * target, which prefixes every path with a directory. Any malformed layout is reported as an
 * ArgumentException.
 */
using PRIRORA.SerialUpdate;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SerialUpdate
{
    static class ConfigXml
    {
        const string configElement = "config";
        const string versionElement = "version";
        const string targetsElement = "targets";
        const string targetElement = "target";
        const string indexAttribute = "index";
        const string filePathAttribute = "filepath";
        const string idAttribute = "id";

        const string formatErrorMessage = "Config is not formatted correctly.";

        /// <summary>
        /// Writing and reading both use this map, so element names match in both directions;
        /// ReadTarget tries each of these three names on every target.
        /// </summary>
        static readonly Dictionary<MemoryBlockId, string> nameMap = new Dictionary<MemoryBlockId, string> { { MemoryBlockId.Nios, "nios" }, { MemoryBlockId.Fpga, "fpga" }, { MemoryBlockId.LookupTable, "lookuptable" } };

        /// <summary>
        /// Entries that share an index become one target element; for example, index 2 with fpga
        /// and nios paths gives one target holding two child elements.
        /// </summary>
        public static XDocument CreateDocument(uint version, Dictionary<IndexedMemoryBlockId, string> filePaths) => new XDocument(
                new XElement(configElement,
                    new XElement(versionElement, new XAttribute(idAttribute, version)),
                    new XElement(targetsElement,
                        filePaths
                            .GroupBy(pair => pair.Key.Index)
                            .Select(group => new XElement(targetElement, CreateTargetContent(group.Key, group).ToArray<object>())))));

        /// <summary>
        /// Yields the index attribute first, then one child element per block, and all of these
        /// become content of the target element.
        /// </summary>
        static IEnumerable<XObject> CreateTargetContent(ushort index, IEnumerable<KeyValuePair<IndexedMemoryBlockId, string>> filePaths)
        {
            yield return new XAttribute(indexAttribute, index);

            foreach (var filePath in filePaths)
            {
                yield return new XElement(nameMap[filePath.Key.MemoryBlockId], new XAttribute(filePathAttribute, filePath.Value));
            }
        }

        public static uint GetVersion(XDocument xDocument)
        {
            try
            {
                var idValue = xDocument.Element(configElement)?.Element(versionElement)?.Attribute(idAttribute);
                if (idValue != null)
                {
                    // A present but non-numeric id yields 0 rather than an error; only a missing
                    // element or attribute throws.
                    return uint.TryParse(idValue.Value, out var version) ? version : 0;
                }

                throw new ArgumentException(formatErrorMessage, nameof(xDocument));
            }
            catch (NullReferenceException nullReferenceException)
            {
                // A null document fails at the first Element call and is reported as the same
                // format error.
                throw new ArgumentException(formatErrorMessage, nameof(xDocument), nullReferenceException);
            }
        }

        public static Dictionary<IndexedMemoryBlockId, string> GetFilePaths(XDocument xDocument, string directory)
        {
            // This stays null when config or targets is absent, so the final throw then carries no
            // inner exception.
            Exception innerException = null;

            try
            {
                XElement config = xDocument.Element(configElement);

                if (config != null)
                {
                    XElement targets = config.Element(targetsElement);

                    if (targets != null)
                    {
                        // An empty targets element gives an empty dictionary.
                        return targets
                        .Elements(targetElement)
                        .SelectMany(target => ReadTarget(target, directory))
                        .ToDictionary(pair => pair.Key, pair => pair.Value);
                    }
                }
            }
            catch (OverflowException overflowException)
            {
                innerException = overflowException;
            }
            catch (FormatException formatException)
            {
                innerException = formatException;
            }
            catch (ArgumentNullException argumentNullException)
            {
                innerException = argumentNullException;
            }
            catch (NullReferenceException nullReferenceException)
            {
                innerException = nullReferenceException;
            }

            throw new ArgumentException(formatErrorMessage, nameof(xDocument), innerException);
        }

        static IEnumerable<KeyValuePair<IndexedMemoryBlockId, string>> ReadTarget(XElement target, string directory)
        {
            // A missing index attribute throws NullReferenceException, and a value such as 70000
            // throws OverflowException; the catches in GetFilePaths wrap both.
            ushort index = ushort.Parse(target.Attribute(indexAttribute).Value);

            return nameMap
                .Select(pair =>
                {
                    XElement block = target.Element(pair.Value);
                    // The directory is prefixed with no separator, so "fw/" and "a.bin" give
                    // "fw/a.bin"; a block element without filepath throws NullReferenceException.
                    string path = block != null ? directory + block.Attribute(filePathAttribute).Value : string.Empty;
                    return new TargetAndPath<MemoryBlockId, string>(pair.Key, path);
                })
                .Where(entry => !string.IsNullOrEmpty(entry.path))
                .ToDictionary(entry => new IndexedMemoryBlockId(entry.target, index), entry => entry.path);
        }
    }
}
