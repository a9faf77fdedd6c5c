/*
 * Holds a protected text setting for one function id, wired to an assigner, per-user storage and
 * no grouping; ForceLoad reloads it from storage, and each hardware update raises ValueChanged
 * only when the text differs from the last one seen.
 */
using System;

using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.Cryptography;

namespace TempestDante
{
	internal class EncryptedTextFunction : EncryptedTextGenericFunction
	{
		public event EventHandler<string> ValueChanged;

		private string activeId;

		public EncryptedTextFunction(FunctionId functionId, string initialId, params string[] assignerNames) : 
			base(new TextValueEventArgs(initialId), functionId.Name, ProtectionScope.PerProductPerUserPerMachine)
		{
			// Seeding here means an unchanged initial value raises no event.
			activeId = initialId;
			SetFunctions(
				new EncryptedTextGenericAssignerFunction(functionId, assignerNames, this),
				new UserStorageGenericStorage(this),
				new NoGenericGrouping(this));
		}

		public void ForceLoad()
		{
			(GenericStorage as UserStorageGenericStorage)?.ForceLoad();
		}

		protected override void UpdateHardware()
		{
			var text = CurrentTextValue.TxtValue;
			if (text != activeId)
			{
				activeId = text;
				ValueChanged?.Invoke(this, text);
			}
		}
	}
}
