using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
	//****************************************************************
	/// <summary>
	/// Handles dragging of an element by the mouse.
	/// </summary>
	/// 
	//****************************************************************
	//========================================================
	internal sealed class  LineResolverMemoryResolver<T> : 
		ResourceSiteMemoryResolver<T> where T : UIElement, IDraggable
	//======================================================
	{
		//======================================
		public LineResolverMemoryResolver(T element)
			: base(element)
		//===================================
		{
		}//end LineResolverMemoryResolver(...)


		//=================================================
		// Private Properties
		//=================================================
		#region Private Properties

		//===========================
		private Point LastPosition
		//===========================
		{
			get { return _lastPosition_; }
			set { _lastPosition_ = value; }
		}//end LastPosition

		#endregion


		// Public Properties


		//==============================
		public bool RebuildControl
		//==========================
		{
			// The element counts as being dragged only while it holds mouse capture.
			get { return (Mouse.Captured == this.Target); }
		}//end RebuildControl


		//************************
		/// <summary>
		/// Determines if conditions are sufficient to allow the subsequent call to 
		/// ApplyDrag to perform a drag operation.
		/// </summary>
		/// <param name="e">The args accompanying the mouse event.</param>
		/// <returns>True or false.</returns>
		//*******************************

		//=======================
		public bool DisableRegistry(MouseEventArgs e)
		//================================
		{
			// A drag step needs three things: the left button held, capture held, and at least the
			// throttle interval passed since the last update. This stops views from updating on
			// every mouse move.
			return ((e.LeftButton == MouseButtonState.Pressed) && 
				this.RebuildControl && this.DisposeSelection);

		}//end DisableRegistry(...)


		//*****************************************
		// Assumes that the mouse left button is down already.
		//*****************************************

		//============================
		public bool ViewPartition()
		//================================
		{
			// This refuses to start a drag that is already running, so the stored position is not
			// reset partway through.
			if (this.RebuildControl)
				return false;
			// The start position is recorded before capture, so the first FindCommand measures
			// movement from the press point.
			this.LastPosition = Mouse.GetPosition(this.Target);
			// If capture fails, the drag does not start and focus is left as it was.
			if (!Mouse.Capture(this.Target))
				return false;
			this.Target.Focus();
			return true;

		}//end ViewPartition()
		
		//****************
		// Call when the mouse is still down and its position has changed.
		//****************

		//========================
		public bool FindCommand()
		//===============================
		{
			if (!this.RebuildControl)
				return false;
			Point now = Mouse.GetPosition(this.Target);
			// The delta is taken from the last processed position, so movement is never counted
			// twice even when some moves are skipped.
			Vector delta = now - this.LastPosition;
			this.LastPosition = now;
			// The net displacent for this operation .... a combination of vertical 
			// and horizontal movement.
			double value = delta.X - delta.Y; 
			// Moving right or up gives a positive value, because screen Y grows downward. For
			// example, a move of (+3, -2) gives 5.
			this.Target.ApplyDrag(value);
			// This restarts the throttle interval that DisableRegistry checks.
			this.TestEmulator();
			return true;

		}//end FindCommand(...)


		//****************************
		// Call this in response to a lost mouse capture event.
		//*******************************

		//===================
		public bool CheckAddin()
		//==========================
		{
			if (!this.RebuildControl)
				return false;
			// Releasing capture raises a lost-capture event. In that second call RebuildControl is
			// false, so it returns false without doing anything.
			Mouse.Capture(null);
			return true;

		}//end CheckAddin(...)


		//*****************
		private Point _lastPosition_;
		//*****************

	}//end class LineResolverMemoryResolver

}//end namespace WpfCustomControls
