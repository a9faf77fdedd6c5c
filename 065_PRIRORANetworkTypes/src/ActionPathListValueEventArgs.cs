using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <inheritdoc />
	/// <summary>
	/// This class is used by LevelAssigner Init With Path or Salvo Apply With Path when requesting Switcher
	/// to construct a path or apply a Path in a layer from a PathList.  When constructing a path, the default
	/// action (Replace) should be used.
	/// </summary>
	[ProtoContract(ImplicitFields = ImplicitFields.None)]
	[DataContract]
	public class ActionPathListValueEventArgs : PathListValueEventArgs
	{
		/// <summary>
		/// The default enum value is Replace, which is also what the parameterless constructor
		/// uses.
		/// </summary>
		public enum ValueAction
		{
			Replace,
			Add,
			Remove
		}

		/// <summary>
		/// Tag 1 here belongs to the subtype's own message, so it does not clash with the base
		/// class's tag 1; the base links to this type through ProtoInclude 100.
		/// </summary>
		[DataMember, ProtoMember(1)] private readonly ValueAction m_pathAction;

		public ActionPathListValueEventArgs(ValueAction pathAction, IEnumerable<PathId> pathIds) : base(pathIds)
		{
			m_pathAction = pathAction;
		}

		// For ProtoBuf
		public ActionPathListValueEventArgs() : this(ValueAction.Replace, Enumerable.Empty<PathId>())
		{
		}

		public ValueAction PathAction => m_pathAction;

		public override string ToString()
		{
			return base.ToString() + " " + m_pathAction;
		}
	}
}
