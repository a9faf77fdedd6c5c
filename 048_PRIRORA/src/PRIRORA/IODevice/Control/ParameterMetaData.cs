namespace PRIRORA.IODevice.Control
{
    // Structure to help keep the factory and its behaviours locked
    internal sealed class ParameterMetaData
    {
        /// <summary>
        /// A shared empty instance; its fields are writable, so a change to it shows everywhere it
        /// is used.
        /// </summary>
        public static readonly ParameterMetaData Empty = new ParameterMetaData();

        // The parameter factory which will be used to create the parameter
        // May be null if specified as such in the meta data
        private ParameterFactory m_factory;
        // An array of behavioural attributes to be passed at the time of creation
        private object[] m_behaviours;

        public ParameterFactory Factory
        {
            get { return m_factory; }
            set { m_factory = value; }
        }

        public object[] Behaviours
        {
            get { return m_behaviours; }
            set { m_behaviours = value; }
        }
    }
}
