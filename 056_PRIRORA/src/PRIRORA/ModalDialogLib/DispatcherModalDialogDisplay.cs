/*
 * Shows at most one modal dialog at a time on a WPF dispatcher thread. Display and Hide only queue
 * work with BeginInvoke, so callers on any thread return at once. The queued DisplayDialog
 * replaces the current dialog when the id differs and updates it in place when the id matches.
 * Subclasses build the concrete dialog wrapper, and this base forwards the dialog's responses to
 * its own ResponseCallback subscribers. It raises status changes with the shown data when a dialog
 * opens and with null once OpenDialog ends. Subscriber lists change through a lock-free
 * compare-exchange loop.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;
using PRIRORA.Severity;

namespace PRIRORA.ModalDialogLib
{
	public abstract class DispatcherModalDialogDisplay : IModalDialogDisplay
	{
		protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DispatcherModalDialogDisplay", SourceLevels.Warning);

		private readonly Dispatcher m_dispatcher;
		/// <summary>
		/// The dialog now shown, or null; only the dispatcher-queued methods read or write it.
		/// </summary>
		private DataWrapper m_currentData;
		private DialogStatusChangeEventHandler m_onDialogStatusChange;
		private EventHandler<DialogResponseDataEventArgs> m_onResponseCallback;
		private EventHandler m_onDialogOpening;

		public event DialogStatusChangeEventHandler DialogStatusChange
		{
			add
			{
				// Lock-free add: combine onto the value just read, then store the result only if
				// the field still holds that value. If another thread changed it meanwhile, retry
				// with the value CompareExchange returned. The other add and remove accessors
				// repeat this pattern.
				DialogStatusChangeEventHandler prevHandler = m_onDialogStatusChange;
				DialogStatusChangeEventHandler oldValue;
				DialogStatusChangeEventHandler newValue;
				do
				{
					oldValue = prevHandler;
					newValue = (DialogStatusChangeEventHandler)Delegate.Combine(oldValue, value);
					prevHandler = Interlocked.CompareExchange(ref m_onDialogStatusChange, newValue, oldValue);
				}
				while (prevHandler != oldValue);
			}
			remove
			{
				DialogStatusChangeEventHandler prevHandler = m_onDialogStatusChange;
				DialogStatusChangeEventHandler oldValue;
				DialogStatusChangeEventHandler newValue;
				do
				{
					oldValue = prevHandler;
					newValue = (DialogStatusChangeEventHandler)Delegate.Remove(oldValue, value);
					prevHandler = Interlocked.CompareExchange(ref m_onDialogStatusChange, newValue, oldValue);
				}
				while (prevHandler != oldValue);
			}
		}

		public event EventHandler<DialogResponseDataEventArgs> ResponseCallback
		{
			add
			{
				EventHandler<DialogResponseDataEventArgs> prevHandler = m_onResponseCallback;
				EventHandler<DialogResponseDataEventArgs> oldValue;
				EventHandler<DialogResponseDataEventArgs> newValue;
				do
				{
					oldValue = prevHandler;
					newValue = (EventHandler<DialogResponseDataEventArgs>)Delegate.Combine(oldValue, value);
					prevHandler = Interlocked.CompareExchange(ref m_onResponseCallback, newValue, oldValue);
				}
				while (prevHandler != oldValue);
			}
			remove
			{
				EventHandler<DialogResponseDataEventArgs> prevHandler = m_onResponseCallback;
				EventHandler<DialogResponseDataEventArgs> oldValue;
				EventHandler<DialogResponseDataEventArgs> newValue;
				do
				{
					oldValue = prevHandler;
					newValue = (EventHandler<DialogResponseDataEventArgs>)Delegate.Remove(oldValue, value);
					prevHandler = Interlocked.CompareExchange(ref m_onResponseCallback, newValue, oldValue);
				}
				while (prevHandler != oldValue);
			}
		}

		public event EventHandler DialogOpening
		{
			add
			{
				EventHandler prevHandler = m_onDialogOpening;
				EventHandler oldValue;
				EventHandler newValue;
				do
				{
					oldValue = prevHandler;
					newValue = (EventHandler)Delegate.Combine(oldValue, value);
					prevHandler = Interlocked.CompareExchange(ref m_onDialogOpening, newValue, oldValue);
				}
				while (prevHandler != oldValue);
			}
			remove
			{
				EventHandler prevHandler = m_onDialogOpening;
				EventHandler oldValue;
				EventHandler newValue;
				do
				{
					oldValue = prevHandler;
					newValue = (EventHandler)Delegate.Remove(oldValue, value);
					prevHandler = Interlocked.CompareExchange(ref m_onDialogOpening, newValue, oldValue);
				}
				while (prevHandler != oldValue);
			}
		}

		protected DispatcherModalDialogDisplay(Dispatcher dispatcher)
		{
			m_dispatcher = dispatcher;
		}

		protected abstract DataWrapper CreateDialogDisplayWrapper(DisplayData displayData);

		protected abstract bool AppDisplayShowing();

		#region IModalDialogDisplay

		void IModalDialogDisplay.Display(DisplayData data)
		{
			// The data is copied before it is queued, so if the caller later changes HideButtons,
			// its one settable property, the queued dialog does not see it.
			m_dispatcher.BeginInvoke(new Action<DisplayData>(DisplayDialog), new DisplayData(data));
		}

		void IModalDialogDisplay.Hide(Guid dataId)
		{
			// Queued at ApplicationIdle, below the Normal priority that Display uses, so any
			// pending Display runs first. A hide for an id that has since been replaced is then
			// only logged.
			m_dispatcher.BeginInvoke(new Action<Guid>(HideDialog), DispatcherPriority.ApplicationIdle, dataId);
		}
		#endregion

		#region Impl

		private void DisplayDialog(DisplayData data)
		{
			// Example: if dialog A is showing, Display(B) hides A and opens B, while Display(A)
			// with new text updates A in place.
			if (m_currentData != null)
			{
				if (m_currentData.Data.DataId != data.DataId)
				{
					HideDialog(m_currentData.Data.DataId);

					DisplayDialogImpl(data);
				}
				else
				{
					UpdateDialog(data);
				}
			}
			else
			{
				DisplayDialogImpl(data);
			}
		}

		private void DisplayDialogImpl(DisplayData data)
		{
			try
			{
				m_currentData = CreateDialogDisplayWrapper(data);

				RaiseDialogOpeningEvent();

				// Subscribed after the opening event and before OpenDialog, so that the dialog's
				// responses reach this class's ResponseCallback; HideDialog removes the handler
				// again.
				m_currentData.Dialog.ResponseCallback += OnDialogResponseCallback;

				// Subscribers get the shown data here and null in the finally block, whether
				// OpenDialog returns or throws.
				RaiseDialogStatusChangeEvent(data);

				m_currentData.Dialog.OpenDialog();

				OnDialogShowEnded();
			}
			catch (Exception e)
			{
				// Exceptions are logged and not rethrown into the dispatcher.
				s_trace.TraceEvent(TraceEventType.Error, 0, "OpenDialog threw: {0}", e);
			}
			finally
			{
				RaiseDialogStatusChangeEvent(null);
			}
		}

		/// <summary>
		/// Stores the new data even when the dialog is not showing, but passes it to the dialog
		/// only while DialogShowing is true.
		/// </summary>
		private void UpdateDialog(DisplayData data)
		{
			if (m_currentData != null)
			{
				m_currentData.Data = data;

				if (m_currentData.Dialog.DialogShowing)
				{
					m_currentData.Dialog.UpdateDialog(m_currentData.Data);
				}
			}
		}

		/// <summary>
		/// With no current dialog this does nothing. An id other than the current dialog's is only
		/// logged, which covers a hide that arrives after a newer dialog has taken its place.
		/// </summary>
		private void HideDialog(Guid dataId)
		{
			if (m_currentData != null)
			{
				if (m_currentData.Data.DataId == dataId)
				{
					// The handler is removed before CloseDialog, so a response raised while
					// closing does not reach this display's subscribers.
					m_currentData.Dialog.ResponseCallback -= OnDialogResponseCallback;
					m_currentData.Dialog.CloseDialog();
					m_currentData = null;
				}
				else
				{
					s_trace.TraceEvent(TraceEventType.Information, 0, "CloseDialog cannot close the dialog with this Id {0}", dataId);
				}
			}
		}

		/// <summary>
		/// Forwards a dialog's response to subscribers and logs any exception a subscriber throws,
		/// so it does not propagate back into the dialog.
		/// </summary>
		protected void OnDialogResponseCallback(object sender, DialogResponseDataEventArgs e)
		{
			try
			{
				if (m_onResponseCallback != null)
				{
					m_onResponseCallback(sender, e);
				}
			}
			catch (Exception exception)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, string.Format("OnDialogResponseCallback threw {0}", exception));
			}
		}

		private void RaiseDialogStatusChangeEvent(DisplayData data)
		{
			try
			{
				// Each raise gets its own copy of the data, or null once showing has ended.
				var args = data == null ? null : new DisplayData(data);
				if (m_onDialogStatusChange != null)
				{
					m_onDialogStatusChange(args);
				}
			}
			catch (Exception exception)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, string.Format("OnDialogResponseCallback threw {0}", exception));
			}
		}

		private void RaiseDialogOpeningEvent()
		{
			try
			{
				if (m_onDialogOpening != null)
				{
					m_onDialogOpening(this, EventArgs.Empty);
				}
			}
			catch (Exception exception)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, string.Format("OnDialogOpening threw {0}", exception));
			}
		}

		/// <summary>
		/// Hook for subclasses, called only after OpenDialog returns without throwing; empty by
		/// default.
		/// </summary>
		protected virtual void OnDialogShowEnded()
		{
		}
		#endregion

		#region Nested type: DataWrapper

		/// <summary>
		/// Pairs the concrete dialog with the data it shows; UpdateDialog replaces Data while
		/// Dialog stays fixed.
		/// </summary>
		protected class DataWrapper
		{
			private readonly IDialog m_dialog;
			private DisplayData m_data;

			public DataWrapper(IDialog dialog, DisplayData data)
			{
				m_dialog = dialog;
				Data = data;
			}

			public IDialog Dialog { get { return m_dialog; } }

			public DisplayData Data { get { return m_data; } set { m_data = value; } }
		}
		#endregion
	}
}
