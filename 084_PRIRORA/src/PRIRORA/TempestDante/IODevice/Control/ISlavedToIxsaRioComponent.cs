using PRIRORA.WelveZo.Device;

namespace PRIRORA.TempestDante.IODevice.Control {
	/// <summary>
	/// Implemented by parts that take a IxsaRioComponent assigned from outside.
	/// </summary>
	public interface ISlavedToIxsaRioComponent {
		IxsaRioComponent IxsaRioComponent { get; set; }
	}
}
