/*
 * Sits between a generic function and a parameter. It keeps whether input and output are allowed,
 * raises an event when either flag changes, and applies each flag to the function's assigner as
 * validity. When the function's grouping is an AddinLoader, the flags are shared across its
 * ClientSite members. When one member calls RebuildMethod, ChangeDrive or ConnectView, each member
 * asks whether any member of its own group has the flag set, and then applies that answer to
 * itself.
 */
namespace SolraLor.GenericControl
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Diagnostics;
	using System.Linq;

	using GenericFunction;
	using PRIRORA.AssignerLib;
	using PRIRORA.GenericFunctionLib;
	using PRIRORA.Severity;

	using Domain = PRIRORA.SolraLor.Domains.Domain;
	using NameChangedEventArgs = PRIRORA.SolraLor.NameChangedEventArgs;

	public abstract class ClientConverter
	{
		protected ClientConverter(
			DialogCollection childHandler )
		{
			// The field must be stored before the next line, which reaches the assigner through
			// DeployMenuItem. Every controller starts with validity off.
			userDataAvailable = childHandler;
			DeployMenuItem.GenericAssignerFunction.SetValidity( false );
		}

		/// <summary>
		/// One trace source is shared by every controller, including derived classes.
		/// </summary>
		protected static SeverityTraceSource idInstance = new SeverityTraceSource( "ParameterController", true );

		public DialogCollection DeployMenuItem
		{
			get
			{
				return userDataAvailable;
			}
		}

		/// <summary>
		/// Set only through ChangeDomain; a change raises firstVersion.
		/// </summary>
		public bool ExtractFunction
		{
			get
			{
				return containerInstance;
			}
			private set
			{
				if ( containerInstance == value )
				{
					return;
				}
				containerInstance = value;
				UncheckProject();
			}
		}

		/// <summary>
		/// Set only through DeployDisk; a change raises nameLength.
		/// </summary>
		public bool SortContext
		{
			get
			{
				return nameHandle;
			}
			private set
			{
				if ( nameHandle == value )
				{
					return;
				}

				nameHandle = value;
				ChangePane();
			}
		}

		/// <summary>
		/// A derived controller may return true to keep output allowed while its parameter is
		/// disabled.
		/// </summary>
		protected virtual bool ExtractToolbar
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Call <paramref name="childHandler"/> for every
		/// <see cref="ClientConverter"/> of the grouped sites.
		/// </summary>
		/// <param name="childHandler"></param>
		private void ChangeGroup(
			Action<ClientConverter> childHandler )
		{
			AddinLoader loader = DeployMenuItem.GenericGrouping as AddinLoader;
			if ( loader == default( AddinLoader ) )
			{
				return;
			}

			// Members come from CleanReference, whereas EditConfig reads NavigateActivator. With
			// no AddinLoader, nothing runs.
			foreach ( ClientSite site in loader.CleanReference().OfType<ClientSite>() )
			{
				childHandler( site.DeleteMethod );
			}
		}

		/// <summary>
		/// Pass to <paramref name="sessionPosition"/> whether
		/// <paramref name="childHandler"/> holds for any
		/// <see cref="ClientConverter"/> of the grouped sites.
		/// </summary>
		/// <param name="childHandler"></param>
		/// <param name="sessionPosition"></param>
		private void EditConfig(
			Func<ClientConverter, bool> childHandler,
			Action<bool> sessionPosition )
		{
			bool result = false;

			AddinLoader loader = DeployMenuItem.GenericGrouping as AddinLoader;
			if ( loader != default( AddinLoader ) )
			{
				IEnumerable<ClientSite> sites =
					loader.NavigateActivator().OfType<ClientSite>();
				// Any stops at the first member that passes. With no AddinLoader, or no ClientSite
				// members, false is passed on.
				result = sites.Select( SearchPackage ).Any( childHandler );
			}

			sessionPosition( result );
		}

		protected void RebuildMethod()
		{
			ChangeGroup( SelectDevice );
		}

		protected void ChangeDrive()
		{
			ChangeGroup( CloseSelection );
		}

		private void SplitControl()
		{
			EditConfig(
				HideXmlFile,
				ChangeDomain );
		}

		private void GenerateSymbol()
		{
			EditConfig(
				RegisterContext,
				DeployDisk );
		}

		protected void ConnectView()
		{
			ChangeGroup( ViewIcon );
		}

		private void ReplacePage()
		{
			EditConfig(
				PrintFile,
				BatchBuildRegistry );
		}

		protected void BatchBuildRegistry(
			bool childHandler )
		{
			SnapshotStorageGenericStorage storage = DeployMenuItem.GenericStorage as SnapshotStorageGenericStorage;
			if ( storage == null )
			{
				return;
			}

			idInstance.TraceEvent( TraceEventType.Verbose, 0, "{0} SetSnapshotValuePlayoutAllowed to {1}", this, childHandler );
			// The storage receives the negated flag, so true from the group gives
			// JoinReference(false). Without a SnapshotStorageGenericStorage nothing happens.
			storage.JoinReference( !childHandler );
		}

		/// <summary>
		/// Recomputes both of this controller's flags from its group. With no AddinLoader, both end
		/// up false and both validities Ignored.
		/// </summary>
		public void DetachPlugin()
		{
			SplitControl();
			GenerateSymbol();
		}

		protected void ChangeDomain(
			bool childHandler )
		{
			// firstVersion fires here, before the assigner's input validity is updated.
			ExtractFunction = childHandler;
			DeployMenuItem.GenericAssignerFunction.SetInputValidity(
				childHandler
				? InputValidity.FirstSelectable
				: InputValidity.Ignored,
				true );
		}

		protected void DeployDisk(
			bool childHandler )
		{
			SortContext = childHandler;
			DeployMenuItem.GenericAssignerFunction.SetOutputValidity(
				childHandler
				? OutputValidity.FirstSelectable
				: OutputValidity.Ignored,
				true );
		}

		public event EventHandler firstVersion;

		private void UncheckProject()
		{
			// Copying the delegate first keeps the null check and the call on the same subscriber
			// list.
			EventHandler handler = firstVersion;
			if ( handler == default( EventHandler ) )
			{
				return;
			}
			handler( this, EventArgs.Empty );
		}

		public event EventHandler nameLength;

		private void ChangePane()
		{
			EventHandler handler = nameLength;
			if ( handler == default( EventHandler ) )
			{
				return;
			}
			handler( this, EventArgs.Empty );
		}

		private static ClientConverter SearchPackage(
			ClientSite childHandler )
		{
			return childHandler.DeleteMethod;
		}

		/// <summary>
		/// These static adapters let ChangeGroup and EditConfig reach private members of each
		/// grouped controller.
		/// </summary>
		private static void SelectDevice(
			ClientConverter childHandler )
		{
			childHandler.SplitControl();
		}

		private static void CloseSelection(
			ClientConverter childHandler )
		{
			childHandler.GenerateSymbol();
		}

		private static bool HideXmlFile(
			ClientConverter childHandler )
		{
			return childHandler.ExtractFunction;
		}

		private static bool RegisterContext(
			ClientConverter childHandler )
		{
			return childHandler.SortContext;
		}

		private static void ViewIcon(
			ClientConverter childHandler )
		{
			childHandler.ReplacePage();
		}

		private static bool PrintFile(
			ClientConverter childHandler )
		{
			return childHandler.DisableBookmark;
		}

		protected abstract bool OrderTreeNode
		{
			get;
		}

		protected abstract bool DisableBookmark
		{
			get;
		}

		private readonly DialogCollection userDataAvailable;

		private bool containerInstance;
		private bool nameHandle;
	}
}
