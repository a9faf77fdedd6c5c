/*
 * Binds one typed Parameter<T> to a generic function through a ConnectionTable<T>. The parameter
 * is attached, detached and refreshed through paired Begin and End calls. Between them
 * UndergoingConfiguration is set and enabled or active notifications are dropped, and each End
 * call re-runs SearchPath. SearchPath derives output, input and snapshot flags from the parameter,
 * spreads them across the group, and then copies the value one way. It goes from function to
 * parameter when this is the sole controller and input is allowed, otherwise from parameter to
 * function when output is allowed. The activeOptions flag keeps a value from bouncing between the
 * two sides.
 */
namespace SolraLor.GenericControl
{
	using System;
	using System.ComponentModel.Composition;
	using System.Diagnostics;
	using System.Linq;

	using PRIRORA.AssignerLib;
	using PRIRORA.SolraLor;
	using PRIRORA.SolraLor.Parameters;
	using PRIRORA.NetworkTypes;

	using Domain = PRIRORA.SolraLor.Domains.Domain;

	public abstract class ToolbarList<childHandler>
		:
		ClientConverter,
		IControlsParameter<childHandler>,
		IMonitorsParameter<childHandler>,
		IMapsToParameter
	{
		/// <summary>
		/// The table is linked both ways: it is stored here, it gets this instance as DeleteMethod,
		/// and it receives ToggleAssistant, which writes function-side values into the parameter.
		/// </summary>
		protected ToolbarList(
			ConnectionTable<childHandler> table )
			:
			base( table.JoinAspect )
		{
			ParameterControllerFunction = table;
			table.DeleteMethod = this;

			table.ClearClient( ToggleAssistant );
		}

		private ConnectionTable<childHandler> ParameterControllerFunction
		{
			get
			{
				return handlerSet;
			}
			set
			{
				handlerSet = value;
			}
		}

		#region EditMapping

		string IMapsToParameter.Name
		{
			get
			{
				return DeployMenuItem.GenericAssignerFunction.Name;
			}
		}

		Parameter IMapsToParameter.Parameter
		{
			get
			{
				return CloseMethod;
			}
		}

		bool IMapsToParameter.BeginAttaching( Parameter parameter )
		{
			object lockObject = null;
			Parameter<childHandler> typedParameter;

			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter( lockObject = parentWindow , ref lockTaken);
				// Only one parameter can be attached at a time. A second BeginAttaching, or one
				// whose parameter is not a Parameter<T>, returns false and changes nothing.
				if ( syncObjectCount != default( Parameter<childHandler> ) )
				{
					return false;
				}

				typedParameter = parameter as Parameter<childHandler>;
				if ( typedParameter == default( Parameter<childHandler> ) )
				{
					return false;
				}

				// From here until EndAttaching, enabled and active notifications are ignored.
				UndergoingConfiguration = true;
				syncObjectCount = typedParameter;

				return true;
			}
			finally
			{
				if ( lockTaken )
				{
					System.Threading.Monitor.Exit( lockObject );
				}
			}
		}

		bool IMapsToParameter.EndAttaching( Parameter parameter )
		{
			object lockObject = null;
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter( lockObject = parentWindow , ref lockTaken);
				// Each End call must pass the very instance that the Begin call stored. Any other
				// reference, or no attached parameter, returns false and leaves all state as it
				// was.
				if ( syncObjectCount == default( Parameter<childHandler> ) ||
					!object.ReferenceEquals( syncObjectCount, parameter ) )
				{
					return false;
				}

				UndergoingConfiguration = false;
			}
			finally
			{
				if ( lockTaken )
				{
					System.Threading.Monitor.Exit( lockObject );
				}
			}

			// SearchPath runs outside the lock; each of its steps takes the lock again itself.
			SearchPath();

			return true;
		}

		bool IMapsToParameter.BeginDetaching( Parameter parameter )
		{
			object lockObject = null;
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter( lockObject = parentWindow , ref lockTaken);
				if ( syncObjectCount == default( Parameter<childHandler> ) ||
					!object.ReferenceEquals( syncObjectCount, parameter ) )
				{
					return false;
				}

				// The parameter stays attached while detaching; it is dropped only in
				// EndDetaching.
				UndergoingConfiguration = true;
				return true;
			}
			finally
			{
				if ( lockTaken )
				{
					System.Threading.Monitor.Exit( lockObject );
				}
			}
		}

		bool IMapsToParameter.EndDetaching( Parameter parameter )
		{
			object lockObject = null;
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter( lockObject = parentWindow , ref lockTaken);
				if ( syncObjectCount == default( Parameter<childHandler> ) ||
					!object.ReferenceEquals( syncObjectCount, parameter ) )
				{
					return false;
				}
				// CloseMethod is now null, so SearchPath below starts from output and input off
				// and DisableBookmark true.
				syncObjectCount = null;
				UndergoingConfiguration = false;
			}
			finally
			{
				if ( lockTaken )
				{
					System.Threading.Monitor.Exit( lockObject );
				}
			}

			SearchPath();

			return true;
		}

		bool IMapsToParameter.BeginRefreshingAttachment( Parameter parameter )
		{
			object lockObject = null;
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter( lockObject = parentWindow , ref lockTaken);
				if ( syncObjectCount == default( Parameter<childHandler> ) ||
					!object.ReferenceEquals( syncObjectCount, parameter ) )
				{
					return false;
				}

				// Refreshing keeps the parameter and only suspends notifications until
				// EndRefreshingAttachment.
				UndergoingConfiguration = true;
			}
			finally
			{
				if ( lockTaken )
				{
					System.Threading.Monitor.Exit( lockObject );
				}
			}

			return true;
		}

		bool IMapsToParameter.EndRefreshingAttachment( Parameter parameter )
		{
			object lockObject = null;
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter( lockObject = parentWindow , ref lockTaken);
				if ( syncObjectCount == default( Parameter<childHandler> ) ||
					!object.ReferenceEquals( syncObjectCount, parameter ) )
				{
					return false;
				}

				UndergoingConfiguration = false;
			}
			finally
			{
				if ( lockTaken )
				{
					System.Threading.Monitor.Exit( lockObject );
				}
			}

			SearchPath();

			return true;
		}

		#endregion

		/// <summary>
		/// True only when this is the parameter's sole controller (ControllerCount 1) and
		/// OrderTreeNode holds. With two controllers it is false, so RebuildServer does not push
		/// function values into the parameter.
		/// </summary>
		private bool IncreaseServer
		{
			get
			{
				object lockObject = null;
				bool lockTaken = false;
				try
				{
					System.Threading.Monitor.Enter( lockObject = parentWindow , ref lockTaken);
					if ( syncObjectCount == default( Parameter<childHandler> ) )
					{
						return false;
					}

					// control only if it's unique
					return syncObjectCount.ControllerCount == 1 &&
						OrderTreeNode;
				}
				finally
				{
					if ( lockTaken )
					{
						System.Threading.Monitor.Exit( lockObject );
					}
				}
			}
		}

		/// <summary>
		/// Control needs both an attached parameter and the RequestSetValue delegate supplied
		/// through IControlsParameter.
		/// </summary>
		protected override sealed bool OrderTreeNode
		{
			get
			{
				return CloseMethod != default( Parameter<childHandler> ) &&
					RequestSetValue != default( Parameter<childHandler>.RequestSetValue );
			}
		}

		public bool UndergoingConfiguration
		{
			get
			{
				return reasonPosition;
			}
			private set
			{
				reasonPosition = value;
			}
		}

		protected Parameter<childHandler> CloseMethod
		{
			get
			{
				return syncObjectCount;
			}
		}

		/// <summary>
		/// Update input validity and control availability
		/// </summary>
		protected virtual void SearchPath()
		{
			// Output is settled before input and the snapshot flag. RebuildServer comes last
			// because it reads ExtractFunction and SortContext as they were just updated.
			AddDomain();
			DeleteRegistry();
			AttachSelection();
			RebuildServer();
		}

		#region RequestSetValue

		public Parameter<childHandler>.RequestSetValue RequestSetValue
		{
			get
			{
				return idInitialized;
			}
			private set
			{
				idInitialized = value;
			}
		}

		void IControlsParameter<childHandler>.SetRequestSetValueDelegate( Parameter<childHandler>.RequestSetValue requestSetValue )
		{
			RequestSetValue = requestSetValue;
		}

		#endregion

		#region IMonitorsParameter<childHandler>

		void IMonitorsParameter<childHandler>.ParameterValueUpdated( object sender, ParameterValueEventArgs<childHandler> sessionPosition )
		{
			Parameter<childHandler> current = CloseMethod;
			// Values from any parameter other than the attached one are traced as errors and
			// dropped; the check is by reference.
			if ( sender != (object)current )
			{
				idInstance.TraceEvent( TraceEventType.Error, 0, "Got updated value from \"{0}\", but my parameter is \"{1}\"", sender, current != default( Parameter<childHandler> ) ? current.ToString() : "NULL" );
				return;
			}

			// This path is not gated by UndergoingConfiguration. While activeOptions is set,
			// ToggleAssistant returns at once, so a value forwarded here that comes back through
			// the table is not written to the parameter again.
			if ( !activeOptions )
			{
				activeOptions = true;
				ParameterControllerFunction.ExitStream( sessionPosition.Value );
				activeOptions = false;
			}
		}

		void IMonitorsParameter<childHandler>.ParameterIsEnabledChanged( object sender, EventArgs sessionPosition )
		{
			// Changes during configuration are dropped; the matching End call re-runs SearchPath
			// instead.
			if ( UndergoingConfiguration )
			{
				idInstance.TraceEvent( TraceEventType.Information, 0, "Not processing updated enabled state because undergoing configuration" );
				return;
			}

			Parameter<childHandler> current = CloseMethod;
			if ( sender != (object)current )
			{
				idInstance.TraceEvent( TraceEventType.Error, 0, "Got updated enabled state from \"{0}\", but parameter should be \"{1}\"", sender, current != default( Parameter<childHandler> ) ? current.ToString() : "NULL" );
				return;
			}

			// Unlike SearchPath, this order refreshes input before output and leaves the snapshot
			// flag untouched.
			DeleteRegistry();
			AddDomain();
			RebuildServer();
		}

		void IMonitorsParameter<childHandler>.ParameterIsActiveChanged( object sender, EventArgs sessionPosition )
		{
			if ( UndergoingConfiguration )
			{
				idInstance.TraceEvent( TraceEventType.Information, 0, "Not processing updated activity because undergoing configuration" );
				return;
			}

			Parameter<childHandler> current = CloseMethod;
			if ( sender != (object)current )
			{
				idInstance.TraceEvent( TraceEventType.Error, 0, "Got updated activity from \"{0}\", but parameter should be \"{1}\"", sender, current != default( Parameter<childHandler> ) ? current.ToString() : "NULL" );
				return;
			}

			DeleteRegistry();
			AddDomain();
			RebuildServer();
		}

		#endregion

		/// <summary>
		/// Update whether the function is editable
		/// </summary>
		private void DeleteRegistry()
		{
			bool lockTaken = false;

			object lockObject = null;
			try
			{
				System.Threading.Monitor.Enter( lockObject = parentWindow , ref lockTaken);

				// For example, a parameter that is attached and enabled but has no RequestSetValue
				// delegate gives ChangeDomain(false), so input is Ignored.
				ChangeDomain(
					syncObjectCount != default( Parameter<childHandler> )
					&& syncObjectCount.IsEnabled
					&& OrderTreeNode );
				// Every grouped controller recomputes its input flag from the group while this
				// lock is still held.
				RebuildMethod();
			}
			finally
			{
				if ( lockTaken )
				{
					System.Threading.Monitor.Exit( lockObject );
				}
			}
		}

		/// <summary>
		/// Update the output validity
		/// </summary>
		private void AddDomain()
		{
			bool lockTaken = false;

			object lockObject = null;
			try
			{
				System.Threading.Monitor.Enter( lockObject = parentWindow , ref lockTaken);

				// A disabled parameter still allows output when ExtractToolbar is true. With no
				// parameter attached the result is always false.
				DeployDisk(
					syncObjectCount != default( Parameter<childHandler> )
					&& ( ExtractToolbar
							|| syncObjectCount.IsEnabled ) );
				ChangeDrive();
			}
			finally
			{
				if ( lockTaken )
				{
					System.Threading.Monitor.Exit( lockObject );
				}
			}
		}

		protected override bool DisableBookmark
		{
			get
			{
				// True when nothing is attached or the parameter is controllable;
				// BatchBuildRegistry passes the negation to the snapshot storage.
				return CloseMethod == null
					|| OrderTreeNode;
			}
		}

		private void AttachSelection()
		{
			bool lockTaken = false;

			object lockObject = null;
			try
			{
				System.Threading.Monitor.Enter( lockObject = parentWindow , ref lockTaken);

				BatchBuildRegistry( DisableBookmark );
				// Each grouped controller then recomputes the snapshot flag from the whole group.
				ConnectView();
			}
			finally
			{
				if ( lockTaken )
				{
					System.Threading.Monitor.Exit( lockObject );
				}
			}
		}

		private void RebuildServer()
		{
			// When this is the sole controller and input is allowed, the table's
			// DisconnectActivity value is pushed into the parameter. Otherwise, if output is
			// allowed, the parameter's value is pulled into the table.
			if ( ExtractFunction
				 && IncreaseServer )
			{
				ReplacePlugin( ParameterControllerFunction.DisconnectActivity );
				return;
			}

			if ( SortContext )
			{
				UncheckDisk();
			}
		}

		protected void ToggleAssistant(
			childHandler value )
		{
			// Skips values that arrive while this controller is itself forwarding a value.
			if ( activeOptions )
			{
				return;
			}

			// ignore notification if we haven't set our parameter yet
			if ( CloseMethod == default( Parameter<childHandler> ) )
			{
				return;
			}

			if ( ReplacePlugin( value ) )
			{
				return;
			}

			// Reached when ReplacePlugin returns false, for example when there is no
			// RequestSetValue delegate or GetValue fails.
			idInstance.TraceEvent( TraceEventType.Verbose, 0, "{0} failed to align parameter to function value {1}.", this, value );
		}

		/// <summary>
		/// Update the parameter's value such that it is
		/// equivalent to the specified value
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		private bool ReplacePlugin(
			childHandler value )
		{
			object lockObject = null;
			// The delegate and the parameter are copied to locals, so the request itself runs
			// outside the lock.
			Parameter<childHandler>.RequestSetValue requestSetValue =
				RequestSetValue;
			if ( requestSetValue == default( Parameter<childHandler>.RequestSetValue ) )
			{
				return false;
			}

			Parameter<childHandler> parameter;
			childHandler currentValue;

			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter( lockObject = parentWindow , ref lockTaken);
				if ( syncObjectCount == default( Parameter<childHandler> ) )
				{
					return false;
				}

				parameter = syncObjectCount;
			}
			finally
			{
				if ( lockTaken )
				{
					System.Threading.Monitor.Exit( lockObject );
				}
			}

			if ( !parameter.GetValue( out currentValue ) )
			{
				return false;
			}

			// Don't attemp update if it already has value
			if ( object.Equals( currentValue, value ) )
			{
				return true;
			}

			// Avoid update looping
			if ( !activeOptions )
			{
				activeOptions = true;
				requestSetValue( value );
				activeOptions = false;
			}

			return true;
		}

		/// <summary>
		/// Update the <see cref="ConnectionTable{childHandler}"/>
		/// </summary>
		/// <returns></returns>
		private bool UncheckDisk()
		{
			object lockObject = null;
			Parameter<childHandler> parameter;
			childHandler currentValue;

			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter( lockObject = parentWindow , ref lockTaken);
				if ( syncObjectCount == default( Parameter<childHandler> ) )
				{
					return false;
				}
				parameter = syncObjectCount;
			}
			finally
			{
				if ( lockTaken )
				{
					System.Threading.Monitor.Exit( lockObject );
				}
			}

			// Avoid update looping
			if ( !activeOptions )
			{
				// The guard covers the ExitStream call, so a value echoed back through
				// ToggleAssistant is not written to the parameter.
				activeOptions = true;
				if ( parameter.GetValue( out currentValue ) )
				{
					ParameterControllerFunction.ExitStream( currentValue );
				}
				activeOptions = false;
			}
			return true;
		}

		/// <summary>
		/// The attached parameter. It is read and written only under parentWindow, except for reads
		/// through CloseMethod.
		/// </summary>
		private Parameter<childHandler> syncObjectCount;
		private readonly object parentWindow = new object();

		/// <summary>
		/// Guard set while a value is being forwarded in either direction. It is a plain field and
		/// is not protected by parentWindow.
		/// </summary>
		private bool activeOptions;

		private ConnectionTable<childHandler> handlerSet;

		/// <summary>
		/// Are we in logic configuration
		/// </summary>
		private bool reasonPosition;
		private Parameter<childHandler>.RequestSetValue idInitialized;
	}
}
