/*
 * Pairs a fixed name with a settable string value and renders the pair either as a CSV row or as a
 * colon-separated label.
 */
using PRIRORA.Severity;
using System.Xml.Serialization;
using System.Management;

namespace PRIRORA.TalbeVik
{
    public class HardwareInformationItem
    {
        private readonly string name;
        private string value;

        public HardwareInformationItem(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }

        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public string GetCsv()
        {
            // Each row ends with a trailing comma and newline, so name CPU with value x gives
            // CPU,x, followed by a line break.
            return Name + "," + Value + ",\n";
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}", Name, Value);
        }
    }
}
