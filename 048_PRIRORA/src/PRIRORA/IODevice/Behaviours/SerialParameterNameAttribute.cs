/*
 * Holds a serial parameter name and whether it is indexed; for an indexed name the index is placed
 * in front of the name.
 */
using System;

namespace PRIRORA.IODevice.Behaviours
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class SerialParameterNameAttribute : Attribute
    {
        public SerialParameterNameAttribute(string parameterName, bool isIndexed = false)
        {
            m_parameterName = parameterName;
            m_isIndexed = isIndexed;
        }

        public string GetParameterName(int index = 0)
        {
            if(!m_isIndexed)
            {
                return m_parameterName;
            }
            // With index 2 and name "GAIN" this gives "2 GAIN"; when the attribute is not indexed
            // the index argument is ignored.
            return string.Format(@"{0} {1}", index, m_parameterName);
        }

        private readonly string m_parameterName;
        private readonly bool m_isIndexed;
    }
}
