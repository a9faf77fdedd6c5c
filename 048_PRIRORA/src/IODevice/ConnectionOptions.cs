namespace IODevice
{
	using PRIRORA.IODevice.Control;


	/// <summary>
	/// Represent hardware interface configuration information.
	/// </summary>
	/// <remarks>
	/// <see cref="ConnectionOptions"/> pairs the <see cref="Factory"/> that builds a parameter with the remaining
	/// attributes declared on an enumeration member, exposed as <see cref="Behaviours"/>.
	/// </remarks>
	/// <seealso cref="ParameterFactory"/>
	internal sealed class ConnectionOptions
	{
		/// <summary>
		/// Both fields start null until set.
		/// </summary>
		ParameterFactory factory;
		object[] behaviours;

		/// <summary>
		/// A single shared empty instance; its properties are settable, so changes are seen by
		/// every holder.
		/// </summary>
		public static readonly ConnectionOptions activePath = new ConnectionOptions();

		/// <value>
		/// The parameter factory used to create the parameter instance that will house this instance.
		/// </value>
		/// <seealso cref="ParameterFactory"/>
		/// <seealso cref="PRIRORA.IODevice.Parameter.DeviceParameter"/>
		public ParameterFactory Factory
		{
			get { return factory; }
			set { factory = value; }
		}
		/// <value>
		/// Gets or sets behaviours to be used by the <see cref="ParameterFactory"/>
		/// </value>
		/// <seealso cref="ParameterFactory"/>
		public object[] Behaviours
		{
			get { return behaviours; }
			set { behaviours = value; }
		}
	}
}
