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

        /// <summary>The id of the flow on its device; zero once the flow is let go.</summary>
        internal override unsafe UInt16 DanteId
        {
            get
            {
                ushort id = 0;
                if (GetId() != IntPtr.Zero) NativeMethods.dr_rxflow_get_id((dr_handle*)GetId().ToPointer(), &id);
                return id;
            }
        }

        /// <summary>The API reports no format for a flow; its channels carry the formats.</summary>
        public override Format GetFormat()
        {
            return null;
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

        /// <summary>Transmit flows carry no id of their own through the API.</summary>
        internal override UInt16 DanteId
        {
            get { return 0; }
        }

        /// <summary>The API reports no format for a flow; its channels carry the formats.</summary>
        public override Format GetFormat()
        {
            return null;
        }
    }
}
