/*
 * Holds the serializable record of one modal dialog. It is built either from a client's
 * RequestData plus that client's identification and a creation time, or copied field by field from
 * another DialogData. Every field is a DataContract member. Only the title, body and progress can
 * be changed from outside the class after construction. IsTargetedToComponent decides whether a
 * given application component should show the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ModalDialogLib {
	[DataContract]
	public class DialogData {
		/// <summary>
		/// The two lists are reference types, so the copy shares the same TargetApps and
		/// IpAddressList instances as the source. Changing one list's contents changes it in both
		/// objects.
		/// </summary>
		public DialogData(DialogData other) {
			SourceId            = other.SourceId;
			DialogId            = other.DialogId;
			Component           = other.Component;
			CreationTime        = other.CreationTime;
			CreationIpAddress   = other.CreationIpAddress;
			CreationNetworkGroupName = other.CreationNetworkGroupName;
			DialogType          = other.DialogType;
			DialogDisplayScope  = other.DialogDisplayScope;
			TargetApps          = other.TargetApps;
			ButtonType          = other.ButtonType;
			ButtonDisplayScope  = other.ButtonDisplayScope;
			IpAddressList       = other.IpAddressList;
			TitleText           = other.TitleText;
			BodyText            = other.BodyText;
			Progress            = other.Progress;
		}

		/// <summary>
		/// Origin fields (source GUID, component, IP address, network group) come from the sending
		/// client. Content and scope fields come from the request.
		/// </summary>
		public DialogData(RequestData requestData, ClientIdentification clientIdentData, DateTime creationTime) {
			SourceId            = clientIdentData.ClientGuid;
			DialogId            = requestData.DialogId;
			Component           = clientIdentData.CompType;
			CreationTime        = creationTime;
			CreationIpAddress   = clientIdentData.IpAddr;
			CreationNetworkGroupName = clientIdentData.NetworkGroupName;
			DialogType          = requestData.DialogType;
			DialogDisplayScope  = requestData.DialogDisplayScope;
			TargetApps          = requestData.TargetApps;
			ButtonType          = requestData.ButtonType;
			ButtonDisplayScope  = requestData.ButtonDisplayScope;
			IpAddressList       = requestData.IpAddressList;
			TitleText           = requestData.TitleText;
			BodyText            = requestData.BodyText;
			Progress            = requestData.Progress;
		}

		[DataMember]
		public Guid SourceId { get; private set; }
		[DataMember]
		public Guid DialogId { get; private set; }
		[DataMember]
		public ComponentType Component { get; private set; }
		[DataMember]
		public DateTime CreationTime { get; private set; }
		[DataMember]
		public string CreationIpAddress { get; private set; }
		[DataMember]
		public string CreationNetworkGroupName { get; private set; }
		[DataMember]
		public DialogType DialogType { get; private set; }
		[DataMember]
		public NetworkDisplayScope DialogDisplayScope { get; private set; }
		/// <summary>
		/// An empty list means the dialog is meant for every component, not for none.
		/// </summary>
		[DataMember]
		public List<ComponentType> TargetApps { get; private set; }
		[DataMember]
		public UserPromptButtonType ButtonType { get; private set; }
		[DataMember]
		public NetworkDisplayScope ButtonDisplayScope { get; private set; }
		[DataMember]
		public List<string> IpAddressList { get; private set; }
		/// <summary>
		/// Public setter so the text can be refreshed on an existing dialog without creating a new
		/// record.
		/// </summary>
		[DataMember]
		public string TitleText { get; set; }
		[DataMember]
		public string BodyText { get; set; }
		[DataMember]
		public float Progress { get; set; }

		/// <summary>
		/// Returns true if the component is listed or the list is empty. For example, an empty list
		/// gives true for any component, while a list holding only SetupMenu gives true for
		/// SetupMenu alone.
		/// </summary>
		public bool IsTargetedToComponent(ComponentType comp) {
			return TargetApps.Contains(comp) || !TargetApps.Any();
		}

		public override string ToString() {
			return $"src=[{CreationIpAddress}-{Component}]:id={DialogId}:{TitleText}:{DialogType}:{Progress}";
		}
	}
}
