/*
 * Serializable list of dialogs, tagged with the GUID of its source and a sequence number.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIRORA.ModalDialogLib
{
	[DataContract]
	public class DialogListData
	{
		[DataMember]
		public int SeqNo { get; private set; }

		[DataMember]
		public Guid SourceId { get; private set; }

		[DataMember] 
		public List<DialogData> Dialogs { get; private set; }

		public DialogListData(Guid originatorGuid, int seqNo, List<DialogData> dialogDatas)
		{
			SourceId = originatorGuid;
			SeqNo = seqNo;
			// A null list becomes an empty one, so Dialogs.Count in ToString does not throw.
			Dialogs = dialogDatas ?? new List<DialogData>();
		}

		public override string ToString()
		{
			return string.Format("Source ID={0} Seq={1} count={2}", SourceId, SeqNo, Dialogs.Count);
		}
	}
}
