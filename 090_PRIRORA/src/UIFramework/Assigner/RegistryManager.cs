/*
 * Holds one snapshot of update progress: whether an update is running, a percentage and a message,
 * all set once by the constructor and read-only afterwards.
 */
using PRIRORA.Assigner.Versioning;
using Assigner;


using System.Runtime.ExceptionServices;

using PRIRORA.Utils.FileSystem;

using PRIRORA.GUIUtils;

using PRIRORA.Utils;

using PRIRORA.TalbeVik;
using PRIRORA.ModalDialog.Core;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework.Assigner.Versioning;

namespace UIFramework.Assigner
{
	internal struct RegistryManager
	{
		/// <summary>
		/// Chaining to this() zero-initializes the struct before the properties are assigned;
		/// default(RegistryManager) reports no update, 0 percent and a null Message.
		/// </summary>
		public RegistryManager( bool rootVersion, int rootKeywords, string generatorCache ) : this()
		{
			UpdateInProgress = rootVersion;
			ProgressPercentage = rootKeywords;
			Message = generatorCache;
		}

		public bool UpdateInProgress { get; private set; }

		public int ProgressPercentage { get; private set; }

		public string Message { get; private set; }
	}
}
