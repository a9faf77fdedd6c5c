/*
 * Holds the process-wide protobuf-net type model and lets callers register subtypes for base types
 * before that model is used. AddExtraBaseType and AddExtraSubType record types in a dictionary
 * under one lock. IncludeExtraTypesInModel then writes them into RuntimeTypeModel.Default with
 * fresh field numbers and compiles the model, after which every add throws. All registrations must
 * therefore happen before the first IncludeExtraTypesInModel call, which ProtoBufBehaviourReplacer
 * makes when it rewrites a contract.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ProtoBuf.Meta;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils
{
  #region using

  #endregion

  public class ProtoBufTypeModelUtils : Singleton<ProtoBufTypeModelUtils>
  {
    private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("ProtoBufTypesUtils", SourceLevels.Error);

    private readonly RuntimeTypeModel model;
    private bool includedExtraTypes;
    /// <summary>
    /// Keyed by the base type's ToString text, so two Type objects with the same text share one
    /// entry.
    /// </summary>
    private Dictionary<string, ExtraTypeSet> extraTypes = new Dictionary<string, ExtraTypeSet>();

    private readonly Object lockObject = new Object();

    public ProtoBufTypeModelUtils()
    {
      this.model = RuntimeTypeModel.Default;
    }

    public RuntimeTypeModel Model
    {
      get { return this.model; }
    }

    public bool ExtraTypesIncluded
    {
      get { return this.includedExtraTypes; }
    }

    public void AddExtraSubType(Type baseType, Type extraSubType)
    {
      lock (this.lockObject)
      {
        TraceSource.TraceEvent(TraceEventType.Information, 0, "AddExtraSubType \"{0}\" for \"{1}\"", extraSubType, baseType);

        if (this.includedExtraTypes)
          throw new InvalidOperationException("Too late to add extra types for ProtoBuf!");

        AddExtraBaseType(baseType);

        if (this.extraTypes.ContainsKey(baseType.ToString()))
        {
          var ets = this.extraTypes[baseType.ToString()];

          // A subtype already listed for this base is not added twice.
          if (!ets.SubTypes.Contains(extraSubType))                      
            ets.SubTypes.Add(extraSubType);
        }
      }
    }

    public void AddExtraBaseType(Type baseType)
    {
      lock (this.lockObject)
      {
        if (this.includedExtraTypes)
          throw new InvalidOperationException("Too late to add extra types for ProtoBuf!");

        // Adding a base type again keeps its existing set and subtypes.
        if (!this.extraTypes.ContainsKey(baseType.ToString()))        
          this.extraTypes.Add(baseType.ToString(), new ExtraTypeSet { BaseType = baseType });        
      }
    }

    public void IncludeExtraTypesInModel()
    {
      lock (this.lockObject)
      {
        // Later calls do nothing, so the types are included only once.
        if (this.includedExtraTypes)
          return;

        foreach (var types in this.extraTypes.Values)
        {
          TraceSource.TraceEvent(TraceEventType.Information, 0, "IncludeExtraTypesInModel for {0}", types.BaseType.ToString());

          // Uses the base type's existing meta type if the model has one, otherwise adds it with
          // default behaviour applied.
          var metaType = this.model[types.BaseType] ?? this.model.Add(types.BaseType, true);

          // Subtypes take consecutive numbers from this start; with a highest existing number of 8
          // and two subtypes, they get 9 and 10.
          int index = GetNextSubTypeIndex(metaType);

          foreach (var t in types.SubTypes)
          {
            TraceSource.TraceEvent(TraceEventType.Information, 0, "IncludeExtraTypesInModel adding subtype {0} for {1}", t.ToString(), types.BaseType.ToString());
            metaType.AddSubType(index++, t);
          }
        }

        this.includedExtraTypes = true;

        CompileAndTest();
      }
    }

    private void CompileAndTest()
    {
      var startTicks = Environment.TickCount;
      this.model.CompileInPlace();

      // Looks up, in the freshly compiled model, the meta type of each type that
      // ValueEventArgs.GetKnownTypes returns.
      ValueEventArgs.GetKnownTypes()
        .Select(GetMetaType)
        .Aggregate(0, (hash, metaType) => hash + metaType.GetHashCode());

      TraceSource.TraceEvent(TraceEventType.Information, 0, "CompileAndTest Took {0}", Environment.TickCount - startTicks);
    }

    private int GetNextSubTypeIndex(MetaType metaType)
    {
      // Starting at 1 makes the first free number at least 2. For example, existing subtype or member
      // numbers 3 and 7 give 8, and none gives 2.
      int highest = 1;
      // Subtype numbers and member numbers share one number space within the type, so both lists
      // are scanned.
      foreach (SubType subType in metaType.GetSubtypes())
      {
        if (subType.FieldNumber > highest)
          highest = subType.FieldNumber;
      }
      foreach (ValueMember member in metaType.GetFields())
      {
        if (member.FieldNumber > highest)
          highest = member.FieldNumber;
      }
      return highest + 1;
    }

    private MetaType GetMetaType(Type type)
    {
      return this.model[type];
    }

    #region Nested type: ExtraTypeSet

    /// <summary>
    /// One base type with the subtypes registered for it; the constructor starts with an empty list
    /// so AddExtraSubType can add to it at once.
    /// </summary>
    private class ExtraTypeSet
    {
      private Type baseType;
      private List<Type> subTypes;

      public ExtraTypeSet()
      {
        this.SubTypes = new List<Type>();
      }

      public Type BaseType
      {
        get { return this.baseType; }
        set { this.baseType = value; }
      }

      public List<Type> SubTypes
      {
        get { return this.subTypes; }
        set { this.subTypes = value; }
      }
    }

    #endregion
  }
}
