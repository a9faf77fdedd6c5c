/*
 * Immutable pairing of a 16-bit label id with a display name, both fixed at construction and
 * exposed read-only.
 */
namespace PRIRORA.SolraLor.Labelling
{
    public class Label
    {
        private readonly ushort m_id;
        private readonly string m_name;

        public Label(ushort id, string name)
        {
            m_id = id;
            m_name = name;
        }

        public ushort Id { get { return m_id; } }

        public string Name { get { return m_name; } }

    }
}
