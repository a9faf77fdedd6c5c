/*
 * Lets an implementer be handed a ConMon Client by a single setter method.
 */
using PRIRORA.DanteDotNet.ConMon;

namespace TempestDante.IODevice {
	interface IConMonClientUser {
		void SetConMonClient(Client client);
	}
}
