// Stand-in for the Blend SDK assembly System.Windows.Interactivity, which cannot be had:
// only IAttachedObject, which 047_PRIRORAGUIUtils implements.
using System.Windows;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// An object that can be attached to another object.
    /// </summary>
    public interface IAttachedObject
    {
        /// <summary>The object this one is attached to.</summary>
        DependencyObject AssociatedObject { get; }

        /// <summary>Attaches to the given object.</summary>
        void Attach(DependencyObject dependencyObject);

        /// <summary>Detaches from the associated object.</summary>
        void Detach();
    }
}
