using System;
using System.Windows;
using System.Windows.Input;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
	//****************************************************************
	/// <summary>
	/// Handles dragging of an element by touch.
	/// </summary>
	/// 
	//****************************************************************
	//===============================================================
	internal sealed class TreeNodeHelperMemoryResolver<T> : ResourceSiteMemoryResolver<T> where T : UIElement, IDraggable
	//========================================================
	{
			//=======================================
			public TreeNodeHelperMemoryResolver(T element)
				: base(element)
			//===================================
			{
			}//end TreeNodeHelperMemoryResolver(...)


			#region Constants

			//***********************
			private const double AccelerationThreshold = 40;
			/// <summary>
			/// Every 10 units above the threshold add 1 to the multiplier.
			/// </summary>
			private const double AccelerationDivisor = 10;
			/// <summary>
			/// The final drag amount is divided by 6 to slow touch dragging down.
			/// </summary>
			private const double DragDivisor = 6;
			//***********************

			#endregion


			//=================================================
			// Private Properties
			//=================================================
			#region Private Properties

			//===================================
			private TouchPoint LastTouchPoint
			//===========================
			{
				get { return _lastTouchPoint_; }
				set { _lastTouchPoint_ = value; }
			}//end LastTouchPoint


			//=======================================
			private TouchDevice CurrentTouchDevice
			//===========================
			{
				get { return _currentTouchDevice_; }
				set { _currentTouchDevice_ = value; }
			}//end CurrentTouchDevice

			#endregion

			
			// Public Properties


			//=====================
			/// <summary>
			/// Determines if conditions are sufficient to allow the subsequent call to 
			/// ApplyDrag to perform a drag operation.
			/// </summary>
			/// <param name="e">The args accompanying the touch event.</param>
			/// <returns>True or false.</returns>
			//*******************************
			public bool DisableRegistry(TouchEventArgs e)
			//================================
			{
				// Only the device that started the drag can drive it, so a second finger is
				// ignored. The throttle interval must also have passed.
				return ((this.CurrentTouchDevice != null) && 
						(this.CurrentTouchDevice.Id == e.TouchDevice.Id) &&
						(this.FindCondition >= ResourceSiteMemoryResolver<T>.SaveView)
						);

			}//end DisableRegistry(...)


			//***************************************************
			// Assumes that the touch was just committed
			//**************************************************

			//=========================================
			public bool ViewPartition(TouchDevice device)
			//=================================================
			{
				// Only one touch device can own the drag at a time.
				if (this.CurrentTouchDevice != null)
					return false;
				this.LastTouchPoint = device.GetTouchPoint(this.Target);
				// The device is stored only after capture succeeds, so a failed start leaves no
				// half-set state.
				if (!device.Capture(this.Target))
					return false;
				this.CurrentTouchDevice = device;
				this.Target.Focus();
				return true;

			}//end ViewPartition(...)
			
			//****************
			// Call when the touch is still down and its position has changed.
			//*************

			//========================
			public bool FindCommand()
			//===============================
			{
				if (this.CurrentTouchDevice == null)
					return false;
				TouchPoint now = this.CurrentTouchDevice.GetTouchPoint(this.Target);
				Vector delta = now.Position - this.LastTouchPoint.Position;
				this.LastTouchPoint = now;
				// The timestamp is updated before the drag is applied. Unlike the mouse version,
				// it is reset even when the value is small.
				this.TestEmulator();

				// The net displacement combines horizontal and vertical motion;
				// fast motions beyond a threshold are accelerated.
				double value = delta.X - delta.Y;
				// Acceleration grows linearly above the threshold. For example, a value of 60
				// gives a multiplier of 1 + (60 - 40) / 10 = 3, and an amount of 3 * 60 / 6 = 30.
				// A value of 40 or less gives value / 6.
				double absValue = Math.Abs(value);
				double multiplier = 1.0;
				if (absValue > AccelerationThreshold)
					multiplier += (absValue - AccelerationThreshold) / 
						AccelerationDivisor;
				double userVariable = multiplier * value / 
					TreeNodeHelperMemoryResolver<T>.DragDivisor;
				// divide by six, otherwise it moves way too fast
				this.Target.ApplyDrag(userVariable);
				return true;

			}//end FindCommand(...)


			//****************************
			// Call this in response to a lost touch capture event.
			//*******************************

			//======================
			public bool CheckAddin()
			//==========================
			{
				if (this.CurrentTouchDevice == null)
					return false;
				// The device is cleared after releasing capture, so a new touch can start a drag
				// afterwards.
				this.CurrentTouchDevice.Capture(null);
				this.CurrentTouchDevice = null;
				return true;

			}//end CheckAddin(...)


			//*****************
			private TouchPoint _lastTouchPoint_;
			private TouchDevice _currentTouchDevice_;
			//*****************

	}//end class TreeNodeHelperMemoryResolver

}//end namespace WpfCustomControls
