using System;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary> Exports a plugin factory, which creates wrappers around all enumeration parameters with the enum type. </summary>
    /// <typeparam name="queryID"> The enum type wrapped. </typeparam>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification="Might not be able to avoid it, depending on how it's registered")]
    [SuppressMessage("Microsoft.Design", "CA1005:AvoidExcessiveParametersOnGenericTypes", Justification="Oh, well")]
    public abstract class Addin<queryID> : ReferenceEventArgs where queryID : struct
    {
        /// <summary> Creates a new plugin factory. </summary>
        protected Addin() { }

        /// <summary>
        /// Sealed so that every subclass handles exactly EnumParameter of its own enum type.
        /// </summary>
        protected internal sealed override Type AttachFile
        {
            get { return typeof(EnumParameter<queryID>); }
        }
        
        protected sealed override ComponentResolver ReduceSelection(MethodDictionary dictionary)
        {
            // The block starts at default(queryID), the enum value whose underlying number is
            // zero, which may not be a named member.
            return new ClientConverter<queryID>(new ClientConverter<queryID>.BuilderSerializer(dictionary.FunctionId,dictionary.Legends, AutoSection.None, new EnumValueEventArgs<queryID>(default(queryID))));
        }
    }
}
