/*
 * Wraps a text setting that holds an address and starts from a default value. It raises nextUri
 * with the new address whenever UpdateHardware finds the current value differs from the last one
 * reported.
 */
using System;
using PRIRORA.TalbeVik.Cryptography;
using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib;

namespace TempestDante
{
    internal class BuilderConverter : PRIRORA.GenericFunctionLib.EncryptedTextGenericFunction
    {
        #region Variables

        /// <summary>
        /// Last address reported. It starts at the default, so an unchanged default raises no
        /// event.
        /// </summary>
        string strSourceName;

        #endregion

        #region Constructors

        public BuilderConverter(FunctionId id, string strDefaultIp, string[] arrIps)
			: base(new TextValueEventArgs(strDefaultIp), id.Name, ProtectionScope.LocalMachine)
		{
			strSourceName = strDefaultIp;
			SetFunctions(
				new PRIRORA.GenericFunctionLib.EncryptedTextGenericAssignerFunction(id, arrIps, this),
				new UserStorageGenericStorage(this),
				new NoGenericGrouping(this));
		}

        #endregion

        #region Methods

        protected override void UpdateHardware()
		{
			string strAddress = CurrentTextValue.TxtValue;

			if (strAddress != strSourceName)
			{
				strSourceName = strAddress;
				nextUri?.Invoke(this, strAddress);
			}
		}

        #endregion

        #region Events
        public event EventHandler<string> nextUri;

        #endregion

        #region Methods
        /// <summary>
        /// Calls ForceLoad only when the storage is a FileStorageGenericStorage; otherwise it does
        /// nothing.
        /// </summary>
        public void ExtractResource()
		{
			(GenericStorage as FileStorageGenericStorage)?.ForceLoad();
		}
        #endregion
    }
}
