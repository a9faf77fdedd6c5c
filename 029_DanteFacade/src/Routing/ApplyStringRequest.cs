/*
 * Carries a string for a request together with a native char pointer converted from it, which
 * RxChannel.SetName passes to the native set-name call.
 */
using System;
using msclr.interop;

namespace DanteFacade.Routing
{
    public class ApplyStringRequest : RequestWithCallback<ApplyStringRequest>
    {
        string m_string = null;
        /// <summary>
        /// Owns the memory behind m_stringChars, so the pointer is usable only while this request
        /// is alive.
        /// </summary>
        marshal_context m_marshalContext = new marshal_context();

        unsafe SByte* m_stringChars = null;

        public unsafe ApplyStringRequest(string value)
        {
            m_string = value;
            m_stringChars = m_marshalContext.marshal_as(value);
        }

        public string String
        {
            get
            {
                return m_string;
            }
        }

        public unsafe SByte* StringChars
        {
            get
            {
                return m_stringChars;
            }
        }
    }
}
