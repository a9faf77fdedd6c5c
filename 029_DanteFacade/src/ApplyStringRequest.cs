/*
 * Request that carries a string and a native char pointer to it; the pointed-to characters belong
 * to this object's marshal_context.
 */
using System;

using msclr.interop;

namespace DanteFacade
{
    public class ApplyStringRequest : RequestWithCallback<ApplyStringRequest>
    {
        public string String
        {
            get { return m_string; }
        }

        public unsafe SByte* StringChars
        {
            get { return m_stringChars; }
        }

        string m_string;
        marshal_context m_marshalContext = new marshal_context();
        unsafe SByte* m_stringChars;
    }
}
