using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using ProtoBuf.Meta;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Collects base types and subtypes, then adds them all to the model and compiles it once. Any
    /// registration after that throws.
    /// </summary>
    public class ProtoBufTypeModelUtils : Singleton<ProtoBufTypeModelUtils>
    {
        public ProtoBufTypeModelUtils()
        {
            // RuntimeTypeModel.Default is process-wide, so these additions affect every
            // protobuf-net user in the process.
            model = RuntimeTypeModel.Default;
        }

        public RuntimeTypeModel Model => model;
        public bool ExtraTypesIncluded => extraTypesIncluded;

        /// <summary>
        ///  Can add any other types to be serialised as part of the ValueEventArgs, though the base type (ValueEventArgs) must already be included.
        /// This is because we need to compile the whole model for runtime efficiency once all type information is known.
        /// </summary>
        public void AddExtraSubType(Type baseType, Type extraSubType)
        {
            lock (syncLock)
            {
                trace.TraceEvent(TraceEventType.Information, 0, "AddExtraSubType \"{0}\" for \"{1}\"", extraSubType, baseType);
                if (extraTypesIncluded)
                    throw new InvalidOperationException("Too late to add extra types for ProtoBuf!");
                AddExtraBaseType(baseType);
                // AddExtraBaseType has just ensured that this entry exists.
                if (_typeTrees.ContainsKey(baseType.ToString()) == true)
                {
                    // Arrives here if a subclass of ValueEventArgs is added using ValueEventArgs.AddKnownType; will NOT be attempting to serialise subtypes of subtypes (but they could potentially be added this way if desired)
                    var typeTree = _typeTrees[baseType.ToString()];
                    // Duplicates are ignored, so a subtype never gets two field numbers.
                    if (typeTree.SubTypes.Contains(extraSubType) == false)
                    {
                        typeTree.SubTypes.Add(extraSubType);
                    }
                }
            }
        }
        public void AddExtraBaseType(Type baseType)
        {
            lock (syncLock)
            {
                if (extraTypesIncluded)
                    throw new InvalidOperationException("Too late to add extra types for ProtoBuf!");
                // Keyed by Type.ToString(), so two types with the same full name from different
                // assemblies share one entry.
                if (_typeTrees.ContainsKey(baseType.ToString()) == false)
                {
                    _typeTrees.Add(baseType.ToString(), new TypeTree() { BaseType = baseType });
                }
            }
        }
        /// <summary>
        /// call ONCE per execution for each process.
        /// </summary>
        public void IncludeExtraTypesInModel()
        {
            lock (syncLock)
            {
                // Repeat calls return with no effect.
                if (extraTypesIncluded)
                    return;
                foreach (var typeTree in _typeTrees.Values)
                {
                    trace.TraceEvent(TraceEventType.Information, 0, "IncludeExtraTypesInModel for {0}", typeTree.BaseType.ToString());
                    var metaType = model[typeTree.BaseType] ?? model.Add(typeTree.BaseType, applyDefaultBehaviour: true);
                    // Subtype field numbers start one past the highest existing field or subtype
                    // number. For example, fields 1–3 and a subtype at 9 give new subtypes 10, 11
                    // and so on, in registration order. Peers must register the same subtypes in
                    // the same order to agree on the wire.
                    var nextFieldNumber = GetNextSubTypeFieldNumber(metaType); // These typically start from 10 onwards in release versions of prirora.
                    foreach (var subType in typeTree.SubTypes)
                    {
                        trace.TraceEvent(TraceEventType.Information, 0, "IncludeExtraTypesInModel adding subtype {0} for {1}", subType.ToString(), typeTree.BaseType.ToString());
                        metaType.AddSubType(nextFieldNumber++, subType);
                    }
                }
                // Set before compiling, so if CompileAndTest throws there is no retry and later
                // registrations still throw.
                extraTypesIncluded = true;
                CompileAndTest();
            }
        }

        private void CompileAndTest()
        {
            // TickCount is in milliseconds, so the logged duration is in milliseconds.
            var startTime = Environment.TickCount;
            model.CompileInPlace(); // compilation must occur here for efficient and rapid changing of metadata over execution.
            var hashCode = ValueEventArgs.GetKnownTypes().Select(GetMetaType).Aggregate(0, (current, metaType) => current + metaType.GetHashCode());
            trace.TraceEvent(TraceEventType.Information, 0, "CompileAndTest Took {0}", Environment.TickCount - startTime);
        }
        private int GetNextSubTypeFieldNumber(MetaType metaType)
        {
            // Starting at 1 means a type with no fields or subtypes gives 2.
            var endPoint = 1;
            foreach (var subType in metaType.GetSubtypes())
            {
                if (subType.FieldNumber > endPoint)
                    endPoint = subType.FieldNumber;
            }
            foreach (var member in metaType.GetFields())
            {
                if (member.FieldNumber > endPoint)
                    endPoint = member.FieldNumber;
            }
            return endPoint + 1;
        }
        private MetaType GetMetaType(Type type)
        {
            return model[type];
        }
        private class TypeTree
        {
            public TypeTree()
            {
                SubTypes = new List<Type>();
            }

            /// <summary>
            /// TypeModel is guaranteed to include the serialisation of base objects of the appropriate types this way. BaseType is the base class for the type of ValueEventArg passed over the wire
            /// </summary>
            public Type BaseType { get; set; }
            /// <summary>
            /// SubTypes of base classes that are to be serialised by the model when serialising the base type. So if you subscribe to a known ValueEventArgs subtype, you may need to add that subtype also.
            /// </summary>
            public List<Type> SubTypes { get; set; }
        }
        private readonly RuntimeTypeModel model;
        private readonly object syncLock = new object();
        private static SeverityTraceSource trace = new SeverityTraceSource("ProtoBufTypesUtils", SourceLevels.Error);
        private bool extraTypesIncluded = false;
        private Dictionary<string, TypeTree> _typeTrees = new Dictionary<string, TypeTree>();
    }
}
