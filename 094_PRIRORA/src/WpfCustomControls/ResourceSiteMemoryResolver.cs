using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Diagnostics;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
	//================================================
	/// <summary>
	/// Provides common timing operations for dragging a draggable element.
	/// </summary>
	/// 
	//================================================
	//============================================
	internal abstract class ResourceSiteMemoryResolver<T> : IDisposable
		where T : UIElement, IDraggable
	//=================================
	{
		//===================================
		protected ResourceSiteMemoryResolver(T element)
		//=======================================
		{
			// Setting the timestamp at construction means the first drag step must wait a full
			// throttle interval.
			this.Target = element;
			this.TestEmulator();
		}//end ResourceSiteMemoryResolver(...)


		// Public Properties

		#region Properties

		//======================
		public T Target
		//===========================
		{
			get { return _target_; }
			private set { _target_ = value; }
		}//end Target


		//=========================
		public long TimeOfLastUpdateInTicks
		//=========================
		{
			get { return _timeOfLastUpdateInTicks_; }
			private set { _timeOfLastUpdateInTicks_ = value; }
		}//end TimeOfLastUpdateInTicks


		//================
		public static long JoinMemory
		//==========================
		{
			// This is a raw Stopwatch tick count. Its unit depends on Stopwatch.Frequency, not on
			// TimeSpan ticks.
			get { return Stopwatch.GetTimestamp(); }
		}//end JoinMemory

		//==================
		public static double SaveView
		//==============================
		{
			// This is 0.02 seconds in Stopwatch ticks, which is 20 ms and allows at most about 50
			// updates per second.
			get { return Stopwatch.Frequency * 0.02; }
		}//end SaveView
		
		
		//****************************
		public long FindCondition
		//==================================
		{
			// This is the time passed since the last TestEmulator call, measured in Stopwatch
			// ticks.
			get { return ResourceSiteMemoryResolver<T>.JoinMemory - this.TimeOfLastUpdateInTicks; }
		}//end FindCondition
		

		//***************************
		public bool DisposeSelection
		//===================================
		{
			get { return (this.FindCondition >= ResourceSiteMemoryResolver<T>.SaveView); }
		}//end DisposeSelection

		#endregion

		
		//=======================
		protected void TestEmulator()
		//=======================
		{
			this.TimeOfLastUpdateInTicks = ResourceSiteMemoryResolver<T>.JoinMemory;
		}//end TestEmulator()


		#region Default - Clean Up

		//********************
		/// <summary>
		/// The destructor entry.
		/// </summary>
		//********************

		//=======================
		~ResourceSiteMemoryResolver()
		//=====================================
		{
			// Called from the finalizer with false, so no managed state is touched.
			this.ListConnection(false);

		}//end Finalizer destructor


		//**********************
		/// <summary>
		/// Clean up entry.
		/// </summary>
		//**********************

		//================
		public void Dispose()
		//==============================
		{
			this.ListConnection(true);
			// The object has already been cleaned up, so the finalizer has nothing left to do.
			GC.SuppressFinalize(this);

		}//end Dispose()


		//**********************
		/// <summary>
		/// Clean up entry
		/// </summary>
		/// <param name="disposeEntry">
		/// True if the clean up was invoked manually through Dispose,
		/// false if it was invoked by the Garbage Collector through
		/// the destructor.
		/// </param>
		//*************************
		[SuppressMessage("Microsoft.Usage", "CA2215:DisposeMethodsShouldCallBaseClassDispose", 
			Justification="Dispose and Destructor use common cleanup routine (ListConnection).")]
		//=======================================
		protected virtual void ListConnection(bool disposeEntry)
		//==========================================
		{
			// On the finalizer path, the target may already have been collected, so it is not
			// touched.
			if (!disposeEntry)
				return;
			this.Target = null;
		}//end ListConnection

		#endregion


		//*****************
		private T _target_;
		private long _timeOfLastUpdateInTicks_;
		//*****************

	}//end class ResourceSiteMemoryResolver

}//end namespace WpfCustomControls
