/*
 * Turns a parameter into a ClientConverter. SearchServer derives display legends from the
 * parameter's name and packs them, with the function id, into an EmulatorQueue. Each subclass's
 * DetachMenu then turns that request into its own kind of controller. Each subclass reports
 * through RebuildNode the parameter type it serves. The non-generic subclasses are exported
 * through MEF as BuilderStream, and ResourceProvider<T> covers enum parameters.
 */
namespace SolraLor.GenericControl
{
	using System;
	using System.ComponentModel.Composition;

	using PRIRORA.SolraLor.Parameters;
	using PRIRORA.NetworkTypes;

	public abstract class BuilderStream
	{
		public const int childHandler = 4;

		protected BuilderStream()
		{
		}

		internal ClientConverter SearchServer(
			Parameter childHandler,
			FunctionId sessionPosition )
		{
			// Only the last entry of a dotted parameter name is used,
			// unless the name ends with a dot.
			string name = childHandler.Name;
			int lastDot;
			string shortName;
			string[] legends;
			global::SolraLor.GenericControl.BuilderStream.EmulatorQueue request;
			// For example, "Gain.Level" gives lastDot 4 and shortName "Level". "Mute" has no dot
			// and "a.b." ends in one, so both keep the whole name.
			lastDot = name.LastIndexOfAny( new char[] { '.' } );
			shortName = lastDot == -1 ||
				lastDot == name.Length - 1
				? name
				: name.Substring( ( lastDot + 1 ) );
			// Names longer than four characters get two legends: a form from CloseConfig first,
			// then the short name itself. "Level" (5 characters) takes this branch, while "Mute"
			// (4) gets a single legend.
			if ( shortName.Length > 4 )
			{
				string[] twoLegends = new string[2];
				twoLegends[0] = Utils.XmlFileEventArgsPaneSite.CloseConfig(shortName, (Utils.DriveInvokerPaneSite)6, 4);
				twoLegends[1] = shortName;
				legends = twoLegends;
			}
			else
			{
				string[] oneLegend = new string[1];
				oneLegend[0] = shortName;
				legends = oneLegend;
			}
			request = new global::SolraLor.GenericControl.BuilderStream.EmulatorQueue();
			request.FunctionId = sessionPosition;
			request.Legends = legends;
			// The subclass turns this request into its own controller kind.
			return DetachMenu(request);
		}

		/// <summary>
		/// Names the parameter type for which this builder's DetachMenu produces a controller.
		/// </summary>
		protected internal abstract Type RebuildNode
		{
			get;
		}

		protected abstract ClientConverter DetachMenu(
			EmulatorQueue childHandler );

		/// <summary>
		/// Carries the function id and legends from SearchServer to DetachMenu.
		/// </summary>
		protected class EmulatorQueue
		{
			private FunctionId childHandler;
			private string[] sessionPosition;

			public EmulatorQueue()
			{
			}

			public FunctionId FunctionId
			{
				get
				{
					return childHandler;
				}
				set
				{
					childHandler = value;
				}
			}

			public string[] Legends
			{
				get
				{
					return sessionPosition;
				}
				set
				{
					sessionPosition = value;
				}
			}
		}
	}

	[Export( typeof( BuilderStream ) )]
	public class ActivatorQueue
		:
		BuilderStream
	{

		public ActivatorQueue()
		{
		}

		protected internal override Type RebuildNode
		{
			get
			{
				return typeof( FloatGainParameter );
			}
		}

		protected override ClientConverter DetachMenu(
			EmulatorQueue childHandler )
		{
			// Float gain controllers are built from the function id alone; the computed legends
			// are not passed on.
			return new PaneScope( childHandler.FunctionId, AutoSection.Value );
		}
	}

	[Export( typeof( BuilderStream ) )]
	public class ActionDictionary
		:
		BuilderStream
	{
		public ActionDictionary()
		{
		}

		protected internal override Type RebuildNode
		{
			get
			{
				return typeof( BoolParameter );
			}
		}

		protected override ClientConverter DetachMenu(
			EmulatorQueue childHandler )
		{
			return new BitmapResolver(
				new BitmapResolver.ActionManager(
					childHandler.FunctionId,
					childHandler.Legends,
					AutoSection.Value,
					false ) );
		}
	}

	/// <summary>
	/// Base for enum parameters. Both overrides are sealed, so the reported parameter type and the
	/// built controller always use the same struct type.
	/// </summary>
	public abstract class ResourceProvider<childHandler>
		:
		BuilderStream
		where childHandler : struct
	{
		protected ResourceProvider()
		{
		}

		protected internal sealed override Type RebuildNode
		{
			get
			{
				return typeof( EnumParameter<childHandler> );
			}
		}

		protected sealed override ClientConverter DetachMenu( EmulatorQueue request )
		{
			// The controller starts from default(T), which for an enum is the member with value
			// zero, or zero itself if no such member exists.
			return new PcitureHelper<childHandler>(
				new PcitureHelper<childHandler>.ConditionSet(
					request.FunctionId,
					request.Legends,
					AutoSection.Value,
					new EnumValueEventArgs<childHandler>( default( childHandler ) ) ) );
		}
	}

	[Export( typeof( BuilderStream ) )]
	public class DatabaseOptions
		:
		BuilderStream
	{
		public DatabaseOptions()
		{
		}

		protected internal override Type RebuildNode
		{
			get
			{
				return typeof( StringParameter );
			}
		}

		protected override ClientConverter DetachMenu( EmulatorQueue childHandler )
		{
			return new StubToken( new StubToken.ViewCollection(
				childHandler.FunctionId,
				childHandler.Legends,
				AutoSection.Value,
				"" ) );
		}
	}
}
