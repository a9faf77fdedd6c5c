/*
 * Writes and reads an XML update configuration: a config root holding a version element with an id
 * attribute, and a targets element with one target per index. Each target's child elements are
 * named after memory blocks and carry a filepath attribute. FreePartition builds that document
 * from a version and a map of indexed memory blocks to paths, and CopyTemplate and QuoteLine read
 * the version and the map back. The memoryBlockNames table maps block ids to element names in both
 * directions, and format problems reach callers as ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PRIRORA.SerialUpdate;

namespace SerialUpdate
{
    internal static class PathDictionary
    {
        const string ConfigElement = "config";
        const string VersionElement = "version";
        const string TargetsElement = "targets";
        const string TargetElement = "target";

        const string IndexAttribute = "index";
        const string FilePathAttribute = "filepath";

        const string IdAttribute = "id";

        const string FormatErrorMessage = "Config is not formatted correctly.";

        #region TargetPolicy_Association

        /// <summary>
        /// A block id missing from this table makes FreePartition throw KeyNotFoundException, and
        /// QuoteLine never reads elements for that block.
        /// </summary>
        static readonly Dictionary<MemoryBlockId, string> memoryBlockNames
            = new Dictionary<MemoryBlockId, string>
                {
                    { MemoryBlockId.Nios, "nios" },
                    { MemoryBlockId.Fpga, "fpga" },
                    { MemoryBlockId.LookupTable, "lookuptable" },
                };
        #endregion TargetPolicy_Association

        /// <summary>
        /// Entries are grouped by index, so two blocks with index 1 become a single target element
        /// with index="1" and two children.
        /// </summary>
        public static XDocument FreePartition(uint version, Dictionary<IndexedMemoryBlockId, string> targets)
        {
            return new XDocument
                   (
                       new XElement
                       (
                           ConfigElement,
                           new XElement(VersionElement, new XAttribute(IdAttribute, version)),
                           new XElement
                           (
                               TargetsElement,
                               from target in targets
                               group target by target.Key.Index into tpGroup
                               select new XElement(TargetElement, CreateTargetContent(tpGroup.Key, tpGroup).ToArray<object>())
                           )
                       )
                   );
        }

        private static IEnumerable<XObject> CreateTargetContent(ushort index, IEnumerable<KeyValuePair<IndexedMemoryBlockId, string>> targets)
        {
            yield return new XAttribute(IndexAttribute, index);
            foreach ( var target in targets )
            {
                yield return new XElement(memoryBlockNames[target.Key.MemoryBlockId],
                                          new XAttribute(FilePathAttribute, target.Value));
            }
        }

        /// <summary>
        /// Returns 0 when the id attribute exists but is not a valid uint. Throws ArgumentException
        /// when the config element, version element or id attribute is missing.
        /// </summary>
        public static uint CopyTemplate(XDocument xDocument)
        {
            try
            {
                XElement configElement = xDocument.Element(ConfigElement),
                         versionElement = configElement?.Element(VersionElement);

                var idAttribute = versionElement?.Attribute(IdAttribute);
                if ( idAttribute != null )
                {
                    return uint.TryParse(idAttribute.Value, out uint version) ? version : 0u;
                }
            }
            catch ( NullReferenceException nullReferenceException )
            {
                throw new ArgumentException(FormatErrorMessage, nameof(xDocument), nullReferenceException);
            }

            throw new ArgumentException(FormatErrorMessage, nameof(xDocument));
        }

        /// <summary>
        /// Parses each target element's index attribute as a ushort. Each child named in
        /// memoryBlockNames gives an entry keyed by that block and index, whose value is basePath
        /// joined directly to the filepath with no separator added, so basePath must end with its
        /// own separator.
        /// </summary>
        public static Dictionary<IndexedMemoryBlockId, string> QuoteLine(XDocument xDocument, string basePath)
        {
            Exception exception = null;
            try
            {
                var configElement = xDocument.Element(ConfigElement);
                var targetsElement = configElement?.Element(TargetsElement);

                if ( targetsElement != null )
                {
                    return targetsElement.Elements(TargetElement)
                                   .SelectMany(node =>
                                   {
                                       var policy = ushort.Parse(node.Attribute(IndexAttribute).Value);
                                       // A block with no child element maps to an empty path and
                                       // is dropped by the Where filter. An empty filepath is
                                       // dropped the same way when basePath is also empty.
                                       return (from targetPolicyAssociation in memoryBlockNames
                                               let element = node.Element(targetPolicyAssociation.Value)
                                               let keyValue = element == null
                                                                ? string.Empty
                                                                : basePath + element.Attribute(FilePathAttribute).Value
                                               select new PartitionQueue<MemoryBlockId, string>(targetPolicyAssociation.Key, keyValue))
                                              .Where(target => !string.IsNullOrEmpty(target.path))
                                              .ToDictionary(target => new IndexedMemoryBlockId(target.target, policy), target => target.path);
                                   })
                                   .ToDictionary(memory => memory.Key, memory => memory.Value);
                }
            }
            catch ( OverflowException overflowException )
            {
                exception = overflowException;
            }
            catch ( FormatException formatException )
            {
                exception = formatException;
            }
            catch ( ArgumentNullException argumentNullException )
            {
                exception = argumentNullException;
            }
            catch ( NullReferenceException nullReferenceException )
            {
                exception = nullReferenceException;
            }
            // Reached after a caught parse or lookup exception, which becomes the inner exception,
            // or when the config or targets element is missing, with no inner exception. Two
            // target elements with the same index make ToDictionary throw an ArgumentException
            // that passes straight out.
            throw new ArgumentException(FormatErrorMessage, nameof(xDocument), exception);
        }
    }
}
