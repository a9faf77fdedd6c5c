using System.Runtime.CompilerServices;
using System.Windows;

namespace PRIRORA.GUIUtils
{
	/// <summary>
	/// Freezable subclass so an instance declared in resources inherits the data context and can
	/// carry a binding where the visual tree does not reach.
	/// </summary>
	public class BindingProxy : Freezable
	{
		/// <summary>
		/// Freezable requires this factory for cloning; it must return the same concrete type.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new BindingProxy();
		}

		public object Data
		{
			get
			{
				return base.GetValue(BindingProxy.DataProperty);
			}
			set
			{
				base.SetValue(BindingProxy.DataProperty, value);
			}
		}

		// Note: using a DependencyProperty as the backing store for Data.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));  
	}
}
