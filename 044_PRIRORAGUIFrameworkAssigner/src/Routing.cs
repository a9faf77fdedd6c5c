using System.Windows;
using System.Windows.Controls;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.GUIFramework.Assigner
{
	/// <summary>
	/// Attached-property holder that any element in the routing assigner can read to find the
	/// routing point it acts on.
	/// </summary>
	public static class Routing
	{
		/// <summary>
		/// Gets the subject routing point of the given framework element
		/// </summary>
		public static IoRoutingPoint GetSubjectRoutingPoint(FrameworkElement element)
		{
			// Returns IoRoutingPoint.Invalid, the registered default, when the property was never
			// set on this element or inherited.
			return (IoRoutingPoint)element.GetValue(SubjectRoutingPointProperty);
		}

		/// <summary>
		/// Sets the subject routing point of the given framework element
		/// </summary>
		public static void SetSubjectRoutingPoint(FrameworkElement element, IoRoutingPoint subjectRoutingPoint)
		{
			element.SetValue(SubjectRoutingPointProperty, subjectRoutingPoint);
		}

		/// <summary>
		/// This dependency property will be accessible by all items in the routing assigner
		/// to allow them to locate their subject routing point.
		/// </summary>
		public static readonly DependencyProperty SubjectRoutingPointProperty =
			DependencyProperty.RegisterAttached("SubjectRoutingPoint", typeof(IoRoutingPoint), typeof(Routing),
			new PropertyMetadata(IoRoutingPoint.Invalid));
	}
}
