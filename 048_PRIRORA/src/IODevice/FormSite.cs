using System;
using PRIRORA.SolraLor;
using PRIRORA.IODevice;

namespace IODevice
{
	/// <summary>
	/// Base class for a context that specifies the local host environment.
	/// Neither property is supported by this base.
	///	</summary>
	internal abstract class FormSite : ISpecifiesLocalHostEnvironment
	{
		/// <summary>
		/// Only derived classes can be made; they must supply any support they need, since this
		/// base throws for both properties.
		/// </summary>
		protected FormSite() {}

        /// <summary>
		///	Not supported.
		///	</summary>
        HostID ISpecifiesLocalHostEnvironment.LocalHostId
        {
            // Explicit implementation, so the throw is reached only through the interface.
            get { throw new NotSupportedException(); }
        }

        /// <summary>
		///	Not supported.
		///	</summary>
        SampleRateStatus ISpecifiesLocalHostEnvironment.SampleRateStatus
        {
            // Also throws NotSupportedException on every read.
            get { throw new NotSupportedException(); }
        }
    }
}
