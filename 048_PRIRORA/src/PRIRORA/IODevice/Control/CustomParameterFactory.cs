namespace PRIRORA.IODevice.Control
{
	using System.ComponentModel.Composition;


	/// <summary>
	/// Exported as ParameterFactory so BookmarkProvider receives derived types in its ImportMany
	/// list.
	/// </summary>
	[InheritedExport(typeof(ParameterFactory))]
	/// <summary>
	/// Create a <see cref="CustomParameterFactory"/> to allow additional <see cref="ParameterFactory"/> types to be
	/// discoverable via MEF.
	/// </summary>
	public abstract class CustomParameterFactory : ParameterFactory
	{
		protected CustomParameterFactory()
		{
		}
	}
}
