/*
 * Abstract IHandlesProgress implementation whose HandleProgress throws NotSupportedException for
 * every argument, so progress events cannot be delivered to it.
 */
#nullable enable
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner.Versioning;

namespace UIFramework.Assigner
{
	internal abstract class StubProvider : IHandlesProgress
	{
		protected StubProvider(  )
		{
		}

		public void HandleProgress( ProgressPopupValueEventArgs progressArgs )
		{
			throw new NotSupportedException();
		}
	}
}
