/*
 * Mouse version of the drag token. AllocateStore captures the mouse to the target and records the
 * start point. CleanClient turns each movement since the last point into one ApplyDrag call, and
 * ListStream releases capture. Whether the target holds mouse capture decides if each step
 * proceeds or returns false.
 */
using PRIRORA.WpfCustomControls.Modification;
using System.Windows;
using System.Windows.Input;

namespace WpfCustomControls
{
	internal sealed class OutlineStreamReferenceToken<T0> : DirectoryDesignerReferenceToken<T0> where T0 : UIElement, IDraggable
	{
		private Point m_LastPosition;

		public OutlineStreamReferenceToken(T0 target) : base(target)
		{
			
		}

		private Point LastPosition
		{
			get
			{
				return m_LastPosition;
			}
			set
			{
				m_LastPosition = value;
			}
		}

		public bool JoinView
		{
			get
			{
				return (Mouse.Captured == Target);
			}
		}

		public bool DisableDirectory(MouseEventArgs eventArgs)
		{
			return (eventArgs.LeftButton == MouseButtonState.Pressed) && (JoinView && ReplaceDomain);
		}

		public bool AllocateStore()
		{
			if (JoinView)
			{
				return false;
			}
			LastPosition = Mouse.GetPosition(Target);
			if (!Mouse.Capture(Target))
			{
				return false;
			}
			Target.Focus();
			return true;
		}

		public bool CleanClient()
		{
			if (!JoinView)
			{
				return false;
			}
			Point mousePosition = Mouse.GetPosition(Target);
			Vector vector = mousePosition - LastPosition;
			LastPosition = mousePosition;
			// Right and up both count as positive: moving 5 right and 3 up gives a vector of (5,
			// -3) and d = 8.
			double d = vector.X - vector.Y;
			Target.ApplyDrag(d);
			ReduceForm();
			return true;
		}

		public bool ListStream()
		{
			if (Mouse.Captured != Target)
			{
				return false;
			}
			Mouse.Capture(null);
			return true;
		}
	}
}
