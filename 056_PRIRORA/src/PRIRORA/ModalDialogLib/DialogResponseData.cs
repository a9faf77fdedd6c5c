/*
 * Serializable user response to a dialog, keyed by the dialog's GUID. It comes with an EventArgs
 * wrapper that carries it through ResponseCallback events.
 */
using System;
using System.Runtime.Serialization;

namespace PRIRORA.ModalDialogLib
{
	[DataContract]
	public class DialogResponseData
	{
		[DataMember]
		public Guid DialogId { get; private set; }
		[DataMember]
		public ResponseType Type { get; private set; }
		[DataMember]
		public string ResponseString { get; private set; }

		/// <summary>
		/// When the caller gives no text, ResponseString is empty rather than null.
		/// </summary>
		public DialogResponseData(Guid guid, ResponseType type, string response = "")
		{
			DialogId = guid;
			Type = type;
			ResponseString = response;
		}

		public override string ToString()
		{
			return string.Format("Type={0} message='{1}' DialogID={2}", Type, ResponseString, DialogId);
		}
	}

	public class DialogResponseDataEventArgs : EventArgs
	{
		public DialogResponseData ResponseData { get; private set; }

		public DialogResponseDataEventArgs(DialogResponseData data)
		{
			ResponseData = data;
		}
	}
}
