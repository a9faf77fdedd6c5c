/*
 * Touch version of the drag token, tracking one touch device at a time. AllocateStore claims and
 * captures a device, CleanClient turns movement since the last touch point into an accelerated
 * ApplyDrag amount, and ListStream releases and forgets the device. Unlike the mouse token, it
 * refreshes the timestamp before applying the drag.
 */
using PRIRORA.WpfCustomControls.Modification;
using System;
using System.Windows;
using System.Windows.Input;

namespace WpfCustomControls
{
	internal sealed class SolutionFactoryReferenceToken<TDragElement> : DirectoryDesignerReferenceToken<TDragElement> where TDragElement : UIElement, IDraggable
	{
		private const double accelerationThreshold = 40;
		private const double accelerationStep = 10;
		private const double dragDivisor = 6;

		private TouchPoint m_LastTouchPoint;
		private TouchDevice m_CurrentTouchDevice;

		public SolutionFactoryReferenceToken(TDragElement dragElement) : base(dragElement)
		{
		}
		
		private TouchPoint LastTouchPoint
		{
			get
			{
				return m_LastTouchPoint;
			}
			set
			{
				m_LastTouchPoint = value;
			}
		}

		private TouchDevice CurrentTouchDevice
		{
			get
			{
				return m_CurrentTouchDevice;
			}
			set
			{
				m_CurrentTouchDevice = value;
			}
		}

		public bool DisableDirectory(TouchEventArgs eventArgs)
		{
			// Only events from the owning device pass, and only once 20 ms have passed since the
			// last update.
			return CurrentTouchDevice != null && CurrentTouchDevice.Id == eventArgs.TouchDevice.Id && ReduceAddin >= OrderMenu;
		}

		public bool AllocateStore(TouchDevice touchDevice)
		{
			if (CurrentTouchDevice != null)
			{
				return false;
			}
			LastTouchPoint = touchDevice.GetTouchPoint(Target);
			if (!touchDevice.Capture(Target))
			{
				return false;
			}
			// Set only after capture succeeds, so a failed capture leaves the token free for
			// another device.
			CurrentTouchDevice = touchDevice;
			Target.Focus();
			return true;
		}

		public bool CleanClient()
		{
			if (CurrentTouchDevice == null)
			{
				return false;
			}
			TouchPoint touchPoint = CurrentTouchDevice.GetTouchPoint(Target);
			Vector vector = touchPoint.Position - LastTouchPoint.Position;
			LastTouchPoint = touchPoint;
			ReduceForm();
			double drag = vector.X - vector.Y;
			double magnitude = Math.Abs(drag);
			double acceleration = 1.0;
			// Moves above 40 units gain 0.1 per extra unit: 60 gives 3 × 60 / 6 = 30, while 30
			// gives just 30 / 6 = 5.
			if (magnitude > accelerationThreshold)
			{
				acceleration += (magnitude - accelerationThreshold) / accelerationStep;
			}
			double delta = acceleration * drag / dragDivisor;
			Target.ApplyDrag(delta);
			return true;
		}

		public bool ListStream()
		{
			if (CurrentTouchDevice == null)
			{
				return false;
			}
			CurrentTouchDevice.Capture(null);
			CurrentTouchDevice = null;
			return true;
		}
	}
}
