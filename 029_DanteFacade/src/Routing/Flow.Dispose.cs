using System;

namespace DanteFacade.Routing
{
    public abstract partial class RxFlow
    {
        protected RxFlow(IntPtr id) : base(id)
        {
        }

        /// <summary>Lets go of the native flow: the id reads zero from here on.</summary>
        void MarshalledDispose()
        {
            ProcessIdInvalidated();
        }
    }

    public abstract partial class TxFlow
    {
        protected TxFlow(IntPtr id) : base(id)
        {
        }

        /// <summary>Lets go of the native flow: the id reads zero from here on.</summary>
        void MarshalledDispose()
        {
            ProcessIdInvalidated();
        }
    }
}
