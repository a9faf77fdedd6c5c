/*
 * Stage box device specification. The four channel counts default to zero and are passed to the
 * base. Every stage box is then fixed at seven temperature sensors, two fans, two PSUs, and
 * support for the PriroraConMon protocol.
 */
using PRIRORA.TempestDante.IODevice.Construction;

namespace PRIRORA.DanteStageBox.Driver
{
	public class StageBoxSpecificationAttribute : DeviceSpecificationAttribute
	{
		public StageBoxSpecificationAttribute(ushort audioInputCount = 0,
                                              ushort audioOutputCount = 0,
                                              ushort gpiInputCount = 0,
                                              ushort gpiOutputCount = 0)
			: base(audioInputCount, audioOutputCount, gpiInputCount, gpiOutputCount)
		{
		    this.TemperatureSensorCount = 7;
			this.FanCount = 2;
			this.PsuCount = 2;
			this.ImplementsPriroraConMonProtocol = true;
		}
	}
}
