/*
 * Keeps a text function and a Domain's name in step both ways. Name changes on the attached domain
 * are pushed into the function's value, and the value written through UpdateHardware is written
 * back as the domain's name. Input is enabled only when a domain is attached and
 * IsUserConfigurable is true; output is enabled whenever a domain is attached.
 */
namespace PRIRORA.SolraLor.GenericControl
{
	using GenericFunctionLib;
	using NetworkTypes;
	using PRIRORA.SolraLor.Domains;

	/// <summary>A text function that shows and edits the name of a <see cref="Domain" />.</summary>
	public class DomainNameFunction: TextGenericFunction
	{
		private Domain domain;
		private bool isUserConfigurable;
		private readonly object syncRoot = new object ();

		/// <summary>Construct.</summary>
		/// <param name="functionId">The function id.</param>
		/// <param name="defaultName">The default name.</param>
		public DomainNameFunction(FunctionId functionId, string defaultName)
			: base(new TextValueEventArgs(defaultName), false)
		{
			// UpdateValidity reads GenericAssignerFunction, so it must run after SetFunctions.
			SetFunctions(new TextGenericAssignerFunction(functionId, new[] { "Name" }, this),
				new ShowfileStorageGenericStorage(this, GenericStorageProjectItemType.TEXTFILES),
				new NoGenericGrouping(this));
			// Domain is still null here, so input and output validity both start at None.
			UpdateValidity();
		}

		/// <summary>The domain whose name is shown.</summary>
		public Domain Domain
		{
			get
			{
				lock (syncRoot)
				{
					return domain;
				}
			}

			set
			{
				lock (syncRoot)
				{
					// Returning early on the same domain keeps HandleDomainNameChanged from being
					// subscribed twice.
					if (domain == value)
					{
						return;
					}
					if (domain != null)
					{
						domain.NameChanged -= HandleDomainNameChanged;
					}
					domain = value;
					if (domain != null)
					{
						domain.NameChanged += HandleDomainNameChanged;
					}
					UpdateValidity();
				}
			}
		}

		/// <summary>True if the user may change the name.</summary>
		public bool IsUserConfigurable
		{
			get
			{
				return isUserConfigurable;
			}

			set
			{
				if (isUserConfigurable == value)
				{
					return;
				}
				isUserConfigurable = value;
				UpdateValidity();
			}
		}

		private void UpdateValidity()
		{
			bool hasDomain;
			// The assignment is the left operand, so hasDomain is always set. For example, with a
			// domain attached but not configurable, input is None and output is AlwaysOn.
			var isInputValidityAvailable = (hasDomain = Domain != null) && IsUserConfigurable;
			GenericAssignerFunction.SetInputValidity(isInputValidityAvailable ? InputValidity.FaderOnly : InputValidity.None, true);
			GenericAssignerFunction.SetOutputValidity(hasDomain ? OutputValidity.AlwaysOn : OutputValidity.None, true);
		}

		/// <inheritdoc />
		protected override void UpdateHardware()
		{
			// The domain is copied into a local so a concurrent Domain change between the null
			// check and the write cannot cause a null dereference.
			var domain = this.Domain;
			if (domain == null)
			{
				return;
			}
			var arg = CurrentValue as TextValueEventArgs;
			if (arg == null)
			{
				return;
			}
			domain.Name = arg.TxtValue;
		}

		private void HandleDomainNameChanged(object sender, NameChangedEventArgs e)
		{
			var domain = this.Domain;
			if (domain == null)
			{
				return;
			}
			SetValue(new TextValueEventArgs(domain.Name), false, default(FunctionNewValueOrigin));
		}
	}
}
