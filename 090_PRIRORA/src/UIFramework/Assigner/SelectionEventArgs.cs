/*
 * Abstract Updater subtype that hands its version data cache to the Updater constructor and
 * refuses to report a versioned component type.
 */
#nullable enable
using System;
using Assigner;
using PRIRORA.Assigner.Versioning;
using PRIRORA.GUIUtils;
using PRIRORA.ModalDialog.Core;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.TalbeVik;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework.Assigner.Versioning;
using PRIRORA.Utils;
using PRIRORA.Utils.FileSystem;

namespace UIFramework.Assigner
{
	internal abstract class SelectionEventArgs : Updater
	{
		protected SelectionEventArgs( VersionDataCache rootVersion ) : base ( rootVersion )
		{
		}

		/// <summary>
		/// Every read throws NotSupportedException, so subclasses must override this before
		/// anything queries it.
		/// </summary>
		public override Type VersionedComponentType
		{
			get
			{
				throw new NotSupportedException();
			}
		}
	}
}
