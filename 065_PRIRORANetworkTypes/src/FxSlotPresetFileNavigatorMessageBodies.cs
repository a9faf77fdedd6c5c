using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
using Utils;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Jagged string table in which every row is padded to the longest row's width. HashId combines
    /// the row hashes, each weighted by its row position.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class CsvDataArray
    {
        [DataMember, ProtoMember(1)]
        int m_hashId;

        [ProtoMember(2), DataMember]
        private readonly List<ArrayContainer> m_rows = new List<ArrayContainer>();

        public CsvDataArray(List<string[]> rowData)
        {
            // Do this calculation first, to get the 2nd dimension of the data array.
            NumColumns = rowData.Select(d => d.Length).DefaultIfEmpty(0).Max();

            int count = 1;

            foreach (string [] data in rowData)
            {
                // Row hashes are weighted by a 1-based position, so swapping two rows changes the
                // total. For example, rows with hashes 5 and 7 give 1*5+2*7=19, while the reverse
                // order gives 17. Unchecked int arithmetic lets the total wrap around.
                m_hashId += count++ * AddRowData(data);
            }
        }

        // Serialised constructor
        private CsvDataArray()
        {
            m_rows = new List<ArrayContainer>();
        }

        public int HashId => m_hashId;

        /// <summary>
        /// Rebuilds the outer array on each call, but the inner row arrays are shared with the
        /// stored rows.
        /// </summary>
        public string[][] Data => m_rows.Select(r => r.TheArray).ToArray();

        /// <summary>
        /// Gets the number of rows. Dimension 1 of the underlying array.
        /// </summary>
        /// <value>The size of 1st dimension.</value>
        public int NumRows => m_rows.Count;

        /// <summary>
        /// Gets the number of columns. Dimension 2 of the underlying array.
        /// </summary>
        /// <value>The size of 2nd dimension.</value>
        [ProtoMember(3), DataMember]
        public int NumColumns { get; private set; }

        private int AddRowData(string[] rowData)
        {
            // Resize creates a new array, so the caller's shorter row is left unchanged. Rows that
            // are already full width are stored by reference.
            int numElements = rowData.Length;

            // Now we can finally check for padding at the row level, and adjust rows accordingly.
            if (numElements < NumColumns)
            {
                // Get extra space...
                Array.Resize(ref rowData, NumColumns);

                // ...and fill with emptiness. We don't want nulls.
                for (int i = numElements; i < NumColumns; i++)
                {
                    // Padding with "" rather than null keeps the element hash in ArrayContainer
                    // from throwing.
                    rowData[i] = "";
                }
            }

            var row = new ArrayContainer(rowData);
            m_rows.Add(row);

            return row.HashId;
        }

        #region Public methods

        /// <summary>
        /// The hash is computed once at construction. It relies on HashId being serialised, because
        /// the deserialising path never recomputes it.
        /// </summary>
        public override int GetHashCode()
        {
            return HashId;
        }

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();

            foreach (ArrayContainer storageArray in m_rows)
            {
                foreach (string val in storageArray.TheArray)
                {
                    // Each cell is wrapped in dashes so that empty cells stay visible in the
                    // output.
                    sb.Append("-" + val + "-");
                }

                sb.AppendLine();
            }

            return sb.ToString();
        }

        #endregion Public methods

        [ProtoContract, DataContract]
        private class ArrayContainer
        {
            public ArrayContainer(string[] array)
            {
                TheArray = array;

                int hashId = 0;

                if (TheArray != null)
                {
                    for (int i = 0; i < TheArray.Length; i++)
                    {
                        // Elements are weighted by their 1-based column index. A null element
                        // throws here. String.GetHashCode is not guaranteed to match between
                        // processes, so HashId is only comparable within one run.
                        hashId += TheArray[i].GetHashCode() * (i + 1);
                    }
                }

                HashId = hashId;
            }

            // Serialised constructor
            public ArrayContainer() : this(Array.Empty<string>())
            {
            }

            [DataMember, ProtoMember(1)]
            public string[] TheArray { get; private set; }

            [DataMember, ProtoMember(2)]
            public int HashId { get; set; }

            public override int GetHashCode()
            {
                return HashId;
            }
        }
    }

    [DataContract]
    [ProtoContract]
    public class FxSlotPresetFileMetadata : FileMetadata
    {
        public FxSlotPresetFileMetadata()
        {
        }

        [DataMember, ProtoMember(1)]
        public EffectsRackType SavedEffectsRackSlotType { get; set; }

        public override string ToString()
        {
            return base.ToString() + " " + SavedEffectsRackSlotType;
        }
    }

    [ProtoContract, DataContract]
    public class FxRackSlotPresetFileMetadata : FileMetadata
    {
        public FxRackSlotPresetFileMetadata()
        {
        }

        [DataMember, ProtoMember(1)]
        public int NumSavedRackPresets { get; set; }

        [DataMember, ProtoMember(2)]
        public int NumSavedSlotPresets { get; set; }

        public override string ToString()
        {
            return string.Format("{0} {1} {2}", base.ToString(), NumSavedRackPresets, NumSavedSlotPresets);
        }
    }

    /// <summary>
    /// Display information sent by the a Machine describing a PresetFileMetaData
    /// </summary>
    [DataContract, ProtoContract]
    public class PathPresetFileMetadata : FileMetadata
    {
        public PathPresetFileMetadata()
        {
            // The list starts empty, and its setter is private, so the add methods never meet a
            // null list on local instances.
            SavedPresetUISectionList = new List<PresetUISection>();
        }

        /// <summary>
        /// Superseded by SavedPresetUISectionList
        /// </summary>
        /// <value>The saved preset UI section.</value>
        [Obsolete("Superseded by SavedPresetUISectionList")]
        [ProtoMember(1), DataMember]
        public PresetUISection SavedPresetUISection { get; set; }

        [DataMember, ProtoMember(2)]
        public AssignerRegularity SavedPresetPathRegularity { get; set; }

        [DataMember, ProtoMember(3)]
        public List<PresetUISection> SavedPresetUISectionList { get; private set; }

        /// <summary>
        /// Adds the preset UI section to the list of subsections If no duplicates exists.
        /// </summary>
        /// <param name="sectionToAdd">The section to add.</param>
        public void AddPresetUISectionToList(PresetUISection sectionToAdd)
        {
            // Contains uses PresetUISection's own equality, which decides what counts as a
            // duplicate.
            if (SavedPresetUISectionList.Contains(sectionToAdd))
            {
                return;
            }

            SavedPresetUISectionList.Add(sectionToAdd);
        }

        /// <summary>
        /// Adds preset UI sections to the list of subsection.
        /// </summary>
        /// <param name="sectionsToAdd">The sections to add.</param>
        public void AddPresetUISectionsToList(IEnumerable<PresetUISection> sectionsToAdd)
        {
            foreach (PresetUISection uiSection in sectionsToAdd)
            {
                AddPresetUISectionToList(uiSection);
            }
        }

        public override string ToString()
        {
            return string.Format("{0} {1} {2}", base.ToString(), SavedPresetPathRegularity, string.Join(",", SavedPresetUISectionList));
        }
    }
}
