/*
 * Holds one console hardware layout (tiles, screens, DSP resource figures, name, model and format
 * version) in a form shaped for XML serialization. Callers read OrderedTiles for a row-major view
 * of the tiles. Records older than format 2 are brought forward after deserialization by deriving
 * Model from Name. ToString gives a multi-line text dump for logs.
 */
namespace PRIRORA.TalbeVik
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Xml.Serialization;
    using System.Runtime.Serialization;

    using PRIRORA.NetworkTypes;

    [Serializable]
    [Obsolete("This class is deprecated, please use PriroraCommon.ConsoleHardwareConfig instead")]
    public class HardwareConfiguration
    {
        /// <summary>
        /// Format version written by current code; OnDeserialized upgrades anything lower.
        /// </summary>
        public const int CurrentVersion = 2;

        [XmlElement(ElementName = "Tile")]
        public Tile[] Tiles;

        [XmlElement(ElementName = "Screen")]
        public Screen[] Screens;

        public DSP DSP;

        public HardwareConfiguration()
        {
        }

        [XmlAttribute]
        public int Version { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public Model Model { get; set; }

        /// <summary>
        /// Gets an array of tiles sorted by Row, highest value first,
        /// then by Column, lowest value first.
        /// </summary>
        [XmlIgnore]
        public Tile[] OrderedTiles
        {
            get
            {
                // The array is copied first so sorting never reorders the Tiles field itself. With
                // the default layout the result is Fader Tile 2 (1,0), Fader Tile 1 (1,1), Master
                // Tile (1,2), Fader Tile 3 (0,0), Control Tile (0,2).
                Tile[] tiles = Tiles.ToArray();
                // Array.Sort is not stable, so tiles that share both Row and Column come back in
                // no fixed order.
                Array.Sort(tiles, (t1, t2) => 
                    {
                        if (t1.Row > t2.Row)
                            return -1;
                        else if (t1.Row < t2.Row)
                            return 1;
                        else if (t1.Column < t2.Column)
                            return -1;
                        else if (t1.Column > t2.Column)
                            return 1;

                        return 0;
                    });

                return tiles;
            }
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Only pre-version-2 data is touched, and the Version value itself is left as read.
            if (Version < 2)
            {
                // Derive Model from Name.
                switch (Name)
                {
                    case "L500":
                        Model = Model.L500;
                        break;

                    case "L100":
                        Model = Model.L100;
                        break;

                    case "L200":
                        Model = Model.L200;
                        break;

                    case "L300":
                        Model = Model.L300;
                        break;

                    case "L350":
                        Model = Model.L350;
                        break;

                    case "L550":
                        Model = Model.L550;
                        break;

                    // Any name outside the six known strings, including null, maps to Unknown.
                    default:
                        Model = Model.Unknown;
                        break;
                }

                // Nothing with hardware variant 2 has been released, so assume variant 1.
                DSP.HardwareVariant = 1;
            }
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendFormat("Name={0}", Name);
            builder.AppendLine();
            builder.AppendFormat("DSP TotalAvailableResource={0}", DSP.TotalAvailableResource);
            builder.AppendLine();

            builder.AppendLine("Tiles:");
            // Tile entries are appended with no line breaks between them, so all tiles share one
            // line, each led by a space; the screens below follow the same pattern.
            Tiles.ToList().ForEach(
                (tile) => builder.AppendFormat(
                    " {0}::id={1}:row={2}:col={3}", tile.Name, tile.HexID, tile.Row, tile.Column));
            builder.AppendLine();

            builder.AppendLine("Screens:");
            Screens.ToList().ForEach(
                (screen) => builder.AppendFormat(" row={0}:col={1}", screen.Row, screen.Column));
            builder.AppendLine();

            return builder.ToString();
        }
    }
}
