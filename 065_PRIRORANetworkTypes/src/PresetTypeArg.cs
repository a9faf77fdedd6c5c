/*
 * Carries the options of a preset save or load request: the data type, the path element, and, for
 * inserts and auto grouping, the extra rack and regularity values. All state sits in [DataMember]
 * fields behind plain get/set properties, so the fields alone decide what is serialized. ToString
 * writes every value on one line for logging.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Argument which specifies what kind of preset to save or load
    /// Also specifying the PresetArg specifies the current consoles PathElem type
    /// only needed on Save
    /// </summary>
    [DataContract]
    public class PresetTypeArg
    {
        /// <summary>
        /// Nothing is initialised here: the enums start at their zero value, the int at 0, and both
        /// lists at null until assigned.
        /// </summary>
        public PresetTypeArg()
        {
        }

        // What is saved or loaded?
        public PresetDataType CurrentPresetDataType
        {
            get { return m_presetDataType; }
            set { m_presetDataType = value; }
        }


        // What kind of path element type preset is this?
        public PresetPathElem PathElemType
        {
            get { return m_PathElemType; }
            set { m_PathElemType = value; }
        }

        // FxElemType *only* used for insert rack path elements
        public EffectsRackType PresetFxType
        {
            get { return m_PresetFXElem; }
            set { m_PresetFXElem = value; }
        }

        // generic *only* used for replacing auto grouping
        public AssignerRegularity PresetRegularity // default value is 0
        {
            get { return m_presetRegularity; }
            set { m_presetRegularity = value; }
        }

        public int PresetRegular
        {
            get { return m_presetRegular; }
            set { m_presetRegular = value; }
        }

        /// <summary>
        /// May be null, so readers must check before enumerating, as ToString does.
        /// </summary>
        public List<int> PresetRackSlotRegulars
        {
            get { return m_presetRackSlotRegulars; }
            set { m_presetRackSlotRegulars = value; }
        }

        public List<int> PresetRackRegulars
        {
            get { return m_presetRackRegulars; }
            set { m_presetRackRegulars = value; }
        }

        /// <summary>
        /// Null lists print as "[]", just like empty ones, and each number is followed by a space,
        /// so a list of 1 and 2 prints "[1 2 ]".
        /// </summary>
        public override string ToString()
        {
            var ret = new StringBuilder();
            ret.Append("DataType:").Append(CurrentPresetDataType);
            ret.Append(" PathElemType:").Append(PathElemType);
            ret.Append(" PresetRegularity ").Append(PresetRegularity);
            ret.Append(" PresetRegular ").Append(PresetRegular);
            ret.Append(" PresetFxType: ").Append(PresetFxType);
            ret.Append(" PresetRackSlotRegulars:[");
            if (PresetRackSlotRegulars != null)
            {
                foreach (int val in PresetRackSlotRegulars)
                {
                    ret.Append(val).Append(" ");
                }
            }
            ret.Append("]");

            ret.Append(" PresetRackRegulars:[");
            if (PresetRackRegulars != null)
            {
                foreach (int val in PresetRackRegulars)
                {
                    ret.Append(val).Append(" ");
                }
            }
            ret.Append("]");
            return ret.ToString();
        }

        /// <summary>
        /// These field names differ from the property names, and because no Name is given, the
        /// serializer uses the field names as the contract member names.
        /// </summary>
        [DataMember] private PresetDataType m_presetDataType;
        [DataMember] private PresetPathElem m_PathElemType;
        [DataMember] private EffectsRackType m_PresetFXElem;
        [DataMember] private AssignerRegularity m_presetRegularity;
        [DataMember] private int m_presetRegular;
        [DataMember] private List<int> m_presetRackSlotRegulars;
        [DataMember] private List<int> m_presetRackRegulars;
    }
}
