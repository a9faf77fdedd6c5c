/*
 * Walks the WPF visual tree: it lazily lists descendants of a type depth-first, finds the nearest
 * ancestor of a type, and tests whether an object lies within a bounded number of parent steps.
 * Content elements, which are not visuals, are first mapped to a visual that hosts them.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace PRIRORA.WpfCustomControls
{
	public static class DependencyObjectExtensions
	{
		public static IEnumerable<T> GetChildrenOfType<T>(this DependencyObject source) where T : DependencyObject
		{
			// Order is pre-order: a match is yielded before its own descendants.
			for (var i = 0; i < VisualTreeHelper.GetChildrenCount(source); i++)
			{
				var child = VisualTreeHelper.GetChild(source, i);

				if (child is T)
				{
					yield return child as T;
				}

				// Recursion also continues below a match, so nested matches are all returned.
				foreach (var childOfChild in child.GetChildrenOfType<T>())
				{
					yield return childOfChild;
				}
			}
		}


		public static T GetFirstAncestorOfType<T>(this DependencyObject source) where T : DependencyObject
		{
			// The source itself is never tested, and the result is null when no visual can be
			// found for it.
			var visual = GetDependencyObjectAsVisual(source);
			if (visual != null)
			{
				var parent = VisualTreeHelper.GetParent(visual);
				while (parent != null)
				{
					if (parent is T) return parent as T;

					parent = VisualTreeHelper.GetParent(parent);
				}
			}

			return default(T);
		}


		public static bool VisualTreeContainsAncestor(this DependencyObject source, DependencyObject ancestor, int maxGenerations = int.MaxValue)
		{
			var visual = GetDependencyObjectAsVisual(source);

			var loopCount = 0;
			if (visual != null)
			{
				var parent = VisualTreeHelper.GetParent(visual);
				while (parent != null)
				{
					// With maxGenerations 1, only the direct parent is compared; with 0, none is.
					if (loopCount++ >= maxGenerations) break;
					if (parent.Equals(ancestor)) return true;

					parent = VisualTreeHelper.GetParent(parent);
				}
			}

			return false;
		}

		/// <summary>
		/// A FrameworkContentElement maps to its logical parent if that is a Visual, and otherwise
		/// to its content parent.
		/// </summary>
		private static Visual GetDependencyObjectAsVisual(DependencyObject source)
		{
			var visual = source as Visual;
			var contentElement = source as FrameworkContentElement;
			if (contentElement != null)
			{
				var parent = contentElement.Parent as Visual;
				if (parent != null)
				{
					visual = parent;
				}
				else
				{
					visual = ContentOperations.GetParent(contentElement) as Visual;
				}
			}

			return visual;
		}
	}
}
