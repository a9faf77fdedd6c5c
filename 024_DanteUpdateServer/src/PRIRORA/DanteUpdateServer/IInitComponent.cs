namespace PRIRORA.DanteUpdateServer
{
	/// <summary>
	/// A component of the update server, composed by MEF and started by UpdateServerBootstrapper.
	/// </summary>
	public interface IInitComponent
	{
	}
}
