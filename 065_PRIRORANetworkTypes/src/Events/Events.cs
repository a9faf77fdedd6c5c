/*
 * Defines serializable message objects that describe events, their sources and destinations, the
 * cue actions linked to them and the module paths they use. Every type carries both DataContract
 * and ProtoContract attributes, so it can travel through DataContractSerializer or protobuf-net.
 * An EventValueEventArgs holds lists of EventSourceValueEventArgs and
 * EventDestinationValueEventArgs, and each of those wraps one settings object. The settings types
 * derive from two abstract bases that share EventModuleSettingsValueEventArgs for the event and
 * module routing ids, and their runtime subtype is recovered on deserialization through the
 * ProtoInclude and KnownType lists on those bases. Constructors or the serializers fill the
 * fields, and properties only read them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.NetworkTypes.EventManagement.Display;
using ProtoBuf;
using System.Runtime.Serialization;


namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>
    /// Cue destination settings name a cue by its unique id and one of its input actions by index.
    /// On the protobuf wire this type is the ProtoInclude 100 branch of
    /// EventDestinationSettingsValueEventArgs.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class CueEventDestinationSettingsValueEventArgs : EventDestinationSettingsValueEventArgs{

        /// <summary>
        /// Proto field 1 here lives in this subtype's own nested message, because protobuf-net
        /// writes each inheritance level separately, so it does not clash with field 1 of the base
        /// classes.
        /// </summary>
        [ProtoMember(1), DataMember] private int m_cueUniqueId;

        [ProtoMember(2), DataMember] private int m_inputActionIndex;

        /// <summary>
        /// Only the two routing ids go to the base, so the creation type stays at its Unknown
        /// default.
        /// </summary>
        public CueEventDestinationSettingsValueEventArgs(int eventRoutingId, int destinationRoutingId, int cueUniqueId, int inputActionIndex)
            : base(eventRoutingId, destinationRoutingId)
        {
            m_cueUniqueId = cueUniqueId;
            m_inputActionIndex = inputActionIndex;
        }

        /// <summary>
        /// Parameterless constructor for the serializers; both cue fields stay 0 until read from
        /// the stream.
        /// </summary>
        public CueEventDestinationSettingsValueEventArgs()
            : base()
        {
        }

        /// <summary>
        /// Each concrete settings type returns its own class name without the ValueEventArgs
        /// suffix, here "CueEventDestinationSettings".
        /// </summary>
        public override string SettingsClassName
        {
            get { return "CueEventDestinationSettings"; }
        }

        public int CueUniqueId
        {
            get { return m_cueUniqueId; }
        }

        public int InputActionIndex
        {
            get { return m_inputActionIndex; }
        }
    }

    /// <summary>
    /// Abstract base for every destination settings type. The ProtoInclude numbers tag the subtype
    /// in protobuf data, so renumbering or reusing one breaks data already written. KnownType lists
    /// the same five types for DataContractSerializer, so a new subtype needs an entry in both
    /// lists.
    /// </summary>
    [DataContract]
    [ProtoContract]
    [ProtoInclude(100, typeof(CueEventDestinationSettingsValueEventArgs))]
    [ProtoInclude(101, typeof(GpiEventDestinationSettingsValueEventArgs))]
    [ProtoInclude(102, typeof(MidiEventDestinationSettingsValueEventArgs))]
    [ProtoInclude(103, typeof(FunctionEventDestinationSettingsValueEventArgs))]
    [ProtoInclude(105, typeof(AfvEventDestinationSettingsValueEventArgs))]
    [KnownType(typeof(MidiEventDestinationSettingsValueEventArgs))]
    [KnownType(typeof(CueEventDestinationSettingsValueEventArgs))]
    [KnownType(typeof(GpiEventDestinationSettingsValueEventArgs))]
    [KnownType(typeof(FunctionEventDestinationSettingsValueEventArgs))]
    [KnownType(typeof(AfvEventDestinationSettingsValueEventArgs))]
    public abstract class EventDestinationSettingsValueEventArgs : EventModuleSettingsValueEventArgs{

        /// <summary>
        /// creationType defaults to Unknown; among the destination subtypes shown, only the MIDI
        /// one passes its own value.
        /// </summary>
        protected EventDestinationSettingsValueEventArgs(int eventRoutingId, int destinationRoutingId, ModuleCreationType creationType = ModuleCreationType.Unknown) : base(eventRoutingId, destinationRoutingId, creationType)
        {
        }

        protected EventDestinationSettingsValueEventArgs()
            : base()
        {
        }
    }

    /// <summary>
    /// Function destination settings store a NetworkFunctionId split into five plain fields, plus a
    /// display name, an option and a flag for ignoring the regular value.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class FunctionEventDestinationSettingsValueEventArgs : EventDestinationSettingsValueEventArgs
    {
        /// <summary>
        /// The initializer runs in every constructor, so the name is "" and not null when
        /// functionId is null or when the parameterless constructor builds the object.
        /// </summary>
        [ProtoMember(1), DataMember] private readonly string m_name = "";

        [ProtoMember(2), DataMember] private readonly AssignerRegularity m_regularity;

        [ProtoMember(3), DataMember] private readonly int m_regular;

        [ProtoMember(4), DataMember] private readonly int m_index;

        [DataMember, ProtoMember(5)] private readonly AssignerFunctionLocation m_location;

        [DataMember, ProtoMember(6)] private readonly String m_displayName;

        /// <summary>
        /// FollowOn applies only to objects built by the parameterless constructor; the main
        /// constructor always overwrites it with its option argument.
        /// </summary>
        [DataMember, ProtoMember(7)] private readonly FunctionDestinationOption m_option = FunctionDestinationOption.FollowOn;

        [DataMember, ProtoMember(8)] private readonly bool m_ignoreRegular;

        /// <summary>
        /// With a null functionId, the five function fields keep their defaults ("" for the name, 0
        /// or the default enum value for the rest), while the display name, option and ignore flag
        /// are still stored.
        /// </summary>
        public FunctionEventDestinationSettingsValueEventArgs(int eventRoutingId, int destinationRoutingId, NetworkFunctionId functionId, string displayName, FunctionDestinationOption option, bool ignoreRegular)
            : base(eventRoutingId, destinationRoutingId)
        {
            if (functionId != null)
            {
                this.m_name = functionId.Name;
                this.m_regularity = functionId.Regularity;
                this.m_regular = functionId.Regular;
                this.m_index = functionId.Index;
                this.m_location = functionId.Location;
            }
            this.m_displayName = displayName;
            this.m_option = option;
            this.m_ignoreRegular = ignoreRegular;
        }

        public FunctionEventDestinationSettingsValueEventArgs()
            : base()
        {
        }

        public override string SettingsClassName
        {
            get { return "FunctionEventDestinationSettings"; }
        }

        /// <summary>
        /// Each read builds a new NetworkFunctionId from the five stored fields, so two reads
        /// return different objects. After a null functionId at construction, it returns an id with
        /// "" and default values, not null.
        /// </summary>
        public NetworkFunctionId FunctionId
        {
            get { return new NetworkFunctionId(this.m_name, this.m_regularity, this.m_regular, this.m_index, this.m_location); }
        }

        public String DisplayName
        {
            get { return this.m_displayName; }
        }

        public FunctionDestinationOption Option
        {
            get { return this.m_option; }
        }

        public bool IgnoreRegular
        {
            get { return this.m_ignoreRegular; }
        }

    }

    /// <summary>
    /// GPI destination settings hold the output action and whether it is inverted. This type is the
    /// ProtoInclude 101 branch of the destination base.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class GpiEventDestinationSettingsValueEventArgs : EventDestinationSettingsValueEventArgs{
        [ProtoMember(1), DataMember] private GpiOutputAction m_action;

        [ProtoMember(2), DataMember] private bool m_inverted;

        public GpiEventDestinationSettingsValueEventArgs(int eventRoutingId, int destinationRoutingId, GpiOutputAction action, bool inverted)
            : base(eventRoutingId, destinationRoutingId)
        {
            m_action = action;
            m_inverted = inverted;
        } 
        
        public GpiEventDestinationSettingsValueEventArgs()
            : base()
        {
        }

        public override string SettingsClassName
        {
            get { return "GpiEventDestinationSettings"; }
        }

        public GpiOutputAction Action
        {
            get { return m_action; }
        }

        public bool Inverted
        {
            get { return m_inverted; }
        }
        
    }

    /// <summary>
    /// MIDI destination settings hold one message and an all-channels flag. This is the
    /// ProtoInclude 102 branch and the only destination type here that forwards a creation type.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class MidiEventDestinationSettingsValueEventArgs : EventDestinationSettingsValueEventArgs
    {
        /// <summary>
        /// Written as a member by both serializers, so MidiMessage must itself be serializable by
        /// each of them.
        /// </summary>
        [DataMember, ProtoMember(1)] private readonly MidiMessage m_message;

        [DataMember, ProtoMember(2)] private readonly bool m_sendToAllChannels;

        /// <summary>
        /// creationType is optional and passed through to EventModuleSettingsValueEventArgs, where
        /// CreationType returns it.
        /// </summary>
        public MidiEventDestinationSettingsValueEventArgs(int eventRoutingId, int destinationRoutingId, MidiMessage message, bool sendToAllChannels, ModuleCreationType creationType = ModuleCreationType.Unknown)
            : base(eventRoutingId, destinationRoutingId, creationType)
        {
            this.m_message = message;
            this.m_sendToAllChannels = sendToAllChannels;
        }

        public MidiEventDestinationSettingsValueEventArgs()
            : base()
        {
        }

        public override string SettingsClassName
        {
            get { return "MidiEventDestinationSettings"; }
        }

        public MidiMessage Message
        {
            get { return this.m_message; }
        }

        public bool SendToAllChannels
        {
            get { return m_sendToAllChannels; }
        }
    }

    /// <summary>
    /// Wraps a list of cue actions so that the list can be sent as one value.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class EventCueActionListValueEventArgs : ValueEventArgs{
        [ProtoMember(1), DataMember] private List<EventCueActionValueEventArgs> m_cueActionList;

        /// <summary>
        /// Keeps the caller's list reference without copying it, so later changes by the caller
        /// show here; a null list is stored as null.
        /// </summary>
        public EventCueActionListValueEventArgs(List<EventCueActionValueEventArgs> cueActionList)
            : base()
        {
            m_cueActionList = cueActionList;
        }

        /// <summary>
        /// Starts with an empty list because protobuf-net runs this constructor and writes no
        /// entries for an empty list; without this default, an empty list would come back as null.
        /// </summary>
        public EventCueActionListValueEventArgs()
            : base()
        {
            m_cueActionList = new List<EventCueActionValueEventArgs>();
        }

        public List<EventCueActionValueEventArgs> CueActionList
        {
            get { return m_cueActionList; }
        }
    }

    /// <summary>
    /// Links one event to one cue action, given by the cue's unique id and the action's index
    /// within that cue.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class EventCueActionValueEventArgs : ValueEventArgs{
        [ProtoMember(1), DataMember] private int m_eventUniqueId;

        [ProtoMember(2), DataMember] private int m_cueUniqueId;

        [ProtoMember(3), DataMember] private int m_actionIndex;

        public EventCueActionValueEventArgs(int eventUniqueId, int cueUniqueId, int actionIndex)
            : base()
        {
            m_eventUniqueId = eventUniqueId;
            m_cueUniqueId = cueUniqueId;
            m_actionIndex = actionIndex;
        }

        public EventCueActionValueEventArgs()
            : base()
        {
        }

        public int EventUniqueId
        {
            get { return m_eventUniqueId; }
        }

        public int CueUniqueId
        {
            get { return m_cueUniqueId; }
        }

        public int ActionIndex
        {
            get { return m_actionIndex; }
        }
    }

    /// <summary>
    /// One destination of an event: its unique id, its type and its settings object.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class EventDestinationValueEventArgs : ValueEventArgs{

        [ProtoMember(1), DataMember] private int m_uniqueId;

        /// <summary>
        /// The type is stored apart from the settings object's runtime subtype, and nothing here
        /// checks that the two agree.
        /// </summary>
        [ProtoMember(2), DataMember] private EventDestinationType m_type;

        /// <summary>
        /// Declared as the abstract base; the concrete subtype survives serialization through the
        /// ProtoInclude and KnownType lists on that base.
        /// </summary>
        [ProtoMember(3), DataMember] private EventDestinationSettingsValueEventArgs m_settings;

        public EventDestinationValueEventArgs(int uniqueId, EventDestinationType type, EventDestinationSettingsValueEventArgs settings)
            : base()
        {
            m_uniqueId = uniqueId;
            m_type = type;
            m_settings = settings;
        }

        public EventDestinationValueEventArgs()
            : base()
        {
        }

        public int UniqueId
        {
            get { return m_uniqueId; }
        }

        public EventDestinationType Type
        {
            get { return m_type; }
        }

        public EventDestinationSettingsValueEventArgs Settings
        {
            get { return m_settings; }
        }
    }

    /// <summary>
    /// Describes an event linked to a cue, with the names and cue number used for display and by
    /// ToString.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class EventLinkableEventArgs : ValueEventArgs
    {
        [ProtoMember(1), DataMember] private int m_eventUniqueId;

        [ProtoMember(2), DataMember] private int m_cueUniqueId;

        [ProtoMember(3), DataMember] private string m_eventName;

        [ProtoMember(4), DataMember] private string m_sceneName;

        [ProtoMember(5), DataMember] private string m_cueNumber;

        /// <summary>
        /// The cueName argument is stored in m_sceneName and comes back as SceneName.
        /// </summary>
        public EventLinkableEventArgs(int eventId, int cueId, string eventName, string cueName, string cueNumber)
            : base()
        {
            m_eventUniqueId = eventId;
            m_cueUniqueId = cueId;
            m_eventName = eventName;
            m_sceneName = cueName;
            m_cueNumber = cueNumber;
        }

        public EventLinkableEventArgs()
            : base()
        {
        }

        public int EventUniqueId
        {
            get { return m_eventUniqueId; }
        }

        public int CueUniqueId
        {
            get { return m_cueUniqueId; }
        }

        public string EventName
        {
            get { return m_eventName; }
        }

        public string SceneName
        {
            get { return m_sceneName; }
        }

        public string CueNumber
        {
            get { return m_cueNumber; }
        }

        /// <summary>
        /// Appends labelled fields to the base text. For example, event 3 "Go" with cue 7, number
        /// "1.5" and name "Intro" gives the base text followed by " Event Id 3 Name Go Cue Id 7
        /// Scene Number 1.5 Name Intro". A null string adds nothing after its label.
        /// </summary>
        public override string ToString()
        {
            StringBuilder output = new StringBuilder(base.ToString());
            output.Append(" Event Id ");
            output.Append(this.EventUniqueId);
            output.Append(" Name ");
            output.Append(this.EventName);
            output.Append(" Cue Id ");
            output.Append(this.CueUniqueId);
            output.Append(" Scene Number ");
            output.Append(this.CueNumber);
            output.Append(" Name ");
            output.Append(this.SceneName);
            return output.ToString();
        }
        
    }

    /// <summary>
    /// Wraps a list of events so that the list can be sent as one value.
    /// </summary>
    [ProtoContract]
    [DataContract]
    public class EventListValueEventArgs : ValueEventArgs{
        [DataMember, ProtoMember(1)] private List<EventValueEventArgs> m_eventList;

        /// <summary>
        /// The cueList argument holds events and is stored by reference, not copied.
        /// </summary>
        public EventListValueEventArgs(List<EventValueEventArgs> cueList)
            : base()
        {
            m_eventList = cueList;
        }

        /// <summary>
        /// Empty default list, for the same protobuf-net reason as the other list wrappers: an
        /// empty list deserializes as empty and not null.
        /// </summary>
        public EventListValueEventArgs()
            : base()
        {
            m_eventList = new List<EventValueEventArgs>();
        }

        public List<EventValueEventArgs> EventList
        {
            get { return m_eventList; }
        }
    }

    /// <summary>
    /// Wraps a list of module path entries so that the list can be sent as one value.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class EventModulePathListValueEventArgs : ValueEventArgs{
        [DataMember, ProtoMember(1)] private List<EventModulePathValueEventArgs> m_modulePathList;

        /// <summary>
        /// Stores the caller's list by reference; null is kept as null.
        /// </summary>
        public EventModulePathListValueEventArgs(List<EventModulePathValueEventArgs> modulePathList)
            : base()
        {
            m_modulePathList = modulePathList;
        }

        /// <summary>
        /// Empty default list so that protobuf-net deserialization of an empty list leaves a
        /// non-null list.
        /// </summary>
        public EventModulePathListValueEventArgs()
            : base()
        {
            m_modulePathList = new List<EventModulePathValueEventArgs>();
        }

        public List<EventModulePathValueEventArgs> ModulePathList
        {
            get { return m_modulePathList; }
        }
    }

    /// <summary>
    /// Identifies a path used by one module of one event, given by regularity, regular value and
    /// control index.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class EventModulePathValueEventArgs : ValueEventArgs{

        [DataMember, ProtoMember(1)] private int m_eventUniqueId;

        [DataMember, ProtoMember(2)] private int m_moduleUniqueId;

        [ProtoMember(3), DataMember] private AssignerRegularity m_pathRegularity;

        [ProtoMember(4), DataMember] private int m_pathRegular;

        [DataMember, ProtoMember(5)] private int m_pathControlIndex;

        /// <summary>
        /// This overload fixes the control index at 0.
        /// </summary>
        public EventModulePathValueEventArgs(int eventUniqueId, int moduleUniqueId, AssignerRegularity pathRegularity, int pathRegular)
            : base()
        {
            m_eventUniqueId = eventUniqueId;
            m_moduleUniqueId = moduleUniqueId;
            m_pathRegularity = pathRegularity;
            m_pathRegular = pathRegular;
            m_pathControlIndex = 0;
        }

        /// <summary>
        /// The four-argument constructor runs first and sets the index to 0; this body then
        /// overwrites it, so the order gives the given index.
        /// </summary>
        public EventModulePathValueEventArgs(int eventUniqueId, int moduleUniqueId, AssignerRegularity pathRegularity, int pathRegular, int pathControlIndex) 
            : this(eventUniqueId, moduleUniqueId, pathRegularity, pathRegular)
        {
            m_pathControlIndex = pathControlIndex;
        }

        /// <summary>
        /// Serializer constructor; all fields stay at their defaults until read.
        /// </summary>
        public EventModulePathValueEventArgs()
            : base()
        {
        }

        public int EventUniqueId
        {
            get { return m_eventUniqueId; }
        }

        public int ModuleUniqueId
        {
            get { return m_moduleUniqueId; }
        }

        public AssignerRegularity PathRegularity
        {
            get { return m_pathRegularity; }
        }

        public int PathRegular
        {
            get { return m_pathRegular; }
        }

        public int PathControlIndex
        {
            get { return m_pathControlIndex; }
        }
    }

    /// <summary>
    /// Root of the settings hierarchy: ProtoInclude 100 leads to the source settings and 101 to the
    /// destination settings, each encoded by protobuf-net as a nested message under that tag. The
    /// three fields here are shared by every settings subtype.
    /// </summary>
    [DataContract]
    [ProtoContract]
    [ProtoInclude(100, typeof(EventSourceSettingsValueEventArgs))]
    [ProtoInclude(101, typeof(EventDestinationSettingsValueEventArgs))]
    [KnownType(typeof(EventSourceSettingsValueEventArgs))]
    [KnownType(typeof(EventDestinationSettingsValueEventArgs))]
    public abstract class EventModuleSettingsValueEventArgs : ValueEventArgs{

        [DataMember, ProtoMember(1)] private int m_eventRoutingId;

        /// <summary>
        /// Protected, unlike the event routing id, so that subclasses can read or set it directly.
        /// </summary>
        [DataMember, ProtoMember(2)] protected int m_moduleRoutingId;

        [DataMember, ProtoMember(3)] protected ModuleCreationType m_creationType;

        protected EventModuleSettingsValueEventArgs(int eventRoutingId, int moduleRoutingId, ModuleCreationType creationType = ModuleCreationType.Unknown)
            : base()
        {
            m_eventRoutingId = eventRoutingId;
            m_moduleRoutingId = moduleRoutingId;
            m_creationType = creationType;
        }

        /// <summary>
        /// Public here while the derived bases use protected constructors; because the class is
        /// abstract, it still runs only as part of a subclass.
        /// </summary>
        public EventModuleSettingsValueEventArgs()
            : base()
        {
        }

        public int EventRoutingId
        {
            get { return m_eventRoutingId; }
        }

        public int ModuleRoutingId
        {
            get { return m_moduleRoutingId; }
        }

        public ModuleCreationType CreationType
        {
            get { return m_creationType; }
        }

        /// <summary>
        /// Every concrete subtype returns a fixed string naming its settings class.
        /// </summary>
        public abstract string SettingsClassName { get; }
    }

    /// <summary>
    /// One source of an event: its unique id, type, settings, and whether this source can serve as
    /// the event's tally.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class EventSourceValueEventArgs : ValueEventArgs
    {

        [DataMember, ProtoMember(1)] private int m_uniqueId;

        [DataMember, ProtoMember(2)] private EventSourceType m_type;

        [DataMember, ProtoMember(3)] private EventSourceSettingsValueEventArgs m_settings;

        [DataMember, ProtoMember(4)] private bool m_eventSourceCanBeTally;

        /// <summary>
        /// The tally flag comes before the settings argument, which differs from the field order.
        /// </summary>
        public EventSourceValueEventArgs(int uniqueId, EventSourceType type, bool eventSourceCanBeTally, EventSourceSettingsValueEventArgs settings)
            : base()
        {
            m_uniqueId = uniqueId;
            m_type = type;
            m_eventSourceCanBeTally = eventSourceCanBeTally;
            m_settings = settings;
        }

        public EventSourceValueEventArgs()
            : base()
        {
        }

        public int UniqueId
        {
            get { return m_uniqueId; }
        }

        public EventSourceType Type
        {
            get { return m_type; }
        }

        public EventSourceSettingsValueEventArgs Settings
        {
            get { return m_settings; }
        }

        public bool EventSourceCanBeTally
        {
            get { return m_eventSourceCanBeTally; }
        }
    }

    /// <summary>
    /// Full description of one event: its identity, its trigger, its current sources and
    /// destinations, whether they may be altered, and which source and destination types may be
    /// added.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class EventValueEventArgs : ValueEventArgs{

        [DataMember, ProtoMember(1)] private int m_uniqueId;

        [DataMember, ProtoMember(2)] private int m_routingId;

        [DataMember, ProtoMember(3)] private string m_name;

        [DataMember, ProtoMember(4)] private EventType m_type;

        [DataMember, ProtoMember(5)] private List<EventSourceValueEventArgs> m_sources;

        [DataMember, ProtoMember(6)] private List<EventDestinationValueEventArgs> m_destinations;

        [DataMember, ProtoMember(7)] private bool m_canAlterSources;

        [DataMember, ProtoMember(8)] private bool m_canAlterDestinations;

        [DataMember, ProtoMember(9)] private List<EventSourceType> m_availableEventSourceTypes;

        [DataMember, ProtoMember(10)] private List<EventDestinationType> m_availableEventDestinationTypes;

        [DataMember, ProtoMember(11)] private EventTriggerType m_triggerType ;

        [DataMember, ProtoMember(12)] private int m_eventTallySourceId;

        /// <summary>
        /// Sources and destinations always start empty here. The two available-type lists are
        /// stored as passed, without copying, so null stays null.
        /// </summary>
        public EventValueEventArgs(int uniqueId, int routingId, string name, EventType type, EventTriggerType triggerType, bool canAlterSources, bool canAlterDestinations, List<EventSourceType> availableEventSourceTypes, List<EventDestinationType> availableEventDestinationTypes, int eventTallySourceId)
            : base()
        {
            m_uniqueId = uniqueId;
            m_routingId = routingId;
            m_name = name;
            m_type = type;
            m_triggerType = triggerType;
            m_sources = new List<EventSourceValueEventArgs>();
            m_destinations = new List<EventDestinationValueEventArgs>();
            m_canAlterSources = canAlterSources;
            m_canAlterDestinations = canAlterDestinations;
            m_availableEventSourceTypes = availableEventSourceTypes;
            m_availableEventDestinationTypes = availableEventDestinationTypes;
            m_eventTallySourceId = eventTallySourceId;
            
        }

        /// <summary>
        /// All four lists are created so that protobuf-net deserialization of empty lists still
        /// leaves non-null collections.
        /// </summary>
        public EventValueEventArgs()
            : base()
        {
            m_destinations = new List<EventDestinationValueEventArgs>();
            m_sources = new List<EventSourceValueEventArgs>();
            m_availableEventSourceTypes = new List<EventSourceType>();
            m_availableEventDestinationTypes = new List<EventDestinationType>();
        }

        public int UniqueId
        {
            get { return m_uniqueId; }
        }

        public int RoutingId
        {
            get { return m_routingId; }
        }

        public string Name
        {
            get { return m_name; }
        }

        public EventType Type
        {
            get { return m_type; }
        }

        /// <summary>
        /// Returns the live list, so adding or removing entries changes this event.
        /// </summary>
        public List<EventSourceValueEventArgs> Sources
        {
            get { return m_sources; }
        }

        /// <summary>
        /// Returns the live list, as Sources does, so changes to it change this event.
        /// </summary>
        public List<EventDestinationValueEventArgs> Destinations
        {
            get { return m_destinations; }
        }

        public bool CanAlterSources
        {
            get { return m_canAlterSources; }
        }

        public bool CanAlterDestinations
        {
            get { return m_canAlterDestinations; }
        }

        /// <summary>
        /// Exposed as IEnumerable, but the underlying object is still the stored list, and it can
        /// be null if the constructor received null.
        /// </summary>
        public IEnumerable<EventSourceType> AvailableEventSourceTypes
        {
            get { return m_availableEventSourceTypes; }
        }

        public IEnumerable<EventDestinationType> AvailableEventDestinationTypes
        {
            get { return m_availableEventDestinationTypes; }
        }

        public EventTriggerType TriggerType
        {
            get { return m_triggerType; }
        }

        public int EventTallySourceId
        {
            get { return m_eventTallySourceId; }
        }
    }

    /// <summary>
    /// Cue source settings name a cue by its unique id and one of its output actions by index. This
    /// type is the ProtoInclude 100 branch of the source base.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class CueEventSourceSettingsValueEventArgs : EventSourceSettingsValueEventArgs{

        [ProtoMember(1), DataMember] private int m_cueUniqueId;

        [DataMember, ProtoMember(2)] private int m_outputActionIndex;

        /// <summary>
        /// The named argument skips creationType, which stays Unknown. The tally flags stay false,
        /// and only the ignore flag is passed on.
        /// </summary>
        public CueEventSourceSettingsValueEventArgs(int eventRoutingId, int sourceRoutingId, int cueUniqueId, int outputActionIndex, bool sourceStatusIsIgnored)
            : base(eventRoutingId, sourceRoutingId, sourceStatusIsIgnored: sourceStatusIsIgnored)
        {
            m_cueUniqueId = cueUniqueId;
            m_outputActionIndex = outputActionIndex;
        }

        /// <summary>
        /// Serializer constructor; the cue id, action index and all flags stay at their defaults.
        /// </summary>
        public CueEventSourceSettingsValueEventArgs()
            : base()
        {
        }

        public override string SettingsClassName
        {
            get { return "CueEventSourceSettings"; }
        }

        public int CueUniqueId
        {
            get { return m_cueUniqueId; }
        }

        public int OutputActionIndex
        {
            get { return m_outputActionIndex; }
        }
    }

    /// <summary>
    /// Abstract base for the seven source settings types. ProtoInclude tags 100 to 106 identify
    /// each subtype in protobuf data and must stay stable. KnownType repeats the same seven types
    /// for DataContractSerializer.
    /// </summary>
    [DataContract]
    [ProtoContract]
    [ProtoInclude(100, typeof(CueEventSourceSettingsValueEventArgs))]
    [ProtoInclude(101, typeof(GpiEventSourceSettingsValueEventArgs))]
    [ProtoInclude(102, typeof(MidiEventSourceSettingsValueEventArgs))]
    [ProtoInclude(103, typeof(UserKeyEventSourceSettingsValueEventArgs))]
    [ProtoInclude(104, typeof(FunctionEventSourceSettingsValueEventArgs))]
    [ProtoInclude(105, typeof(FaderStartEventSourceSettingsValueEventArgs))]
    [ProtoInclude(106, typeof(PathControlEventSourceSettingsValueEventArgs))]
    [KnownType(typeof(CueEventSourceSettingsValueEventArgs))]
    [KnownType(typeof(MidiEventSourceSettingsValueEventArgs))]
    [KnownType(typeof(GpiEventSourceSettingsValueEventArgs))]
    [KnownType(typeof(UserKeyEventSourceSettingsValueEventArgs))]
    [KnownType(typeof(FunctionEventSourceSettingsValueEventArgs))]
    [KnownType(typeof(FaderStartEventSourceSettingsValueEventArgs))]
    [KnownType(typeof(PathControlEventSourceSettingsValueEventArgs))]
    public abstract class EventSourceSettingsValueEventArgs : EventModuleSettingsValueEventArgs
    {

        /// <summary>
        /// Proto field 1 here belongs to the source level's own nested message, apart from field 1
        /// in EventModuleSettingsValueEventArgs.
        /// </summary>
        [DataMember, ProtoMember(1)] private bool m_sourceStatusIsIgnored;

        [DataMember, ProtoMember(2)] private bool m_sourceIsEventTally;

        [DataMember, ProtoMember(3)] private bool m_switchFollowsEventTally;

        /// <summary>
        /// All three flags default to false, so subclasses pass only the ones they need, by name,
        /// as the cue source constructor does.
        /// </summary>
        protected EventSourceSettingsValueEventArgs(int eventRoutingId, int sourceRoutingId, ModuleCreationType creationType = ModuleCreationType.Unknown, bool sourceStatusIsIgnored = false, bool sourceIsEventTally = false, bool switchFollowsEventTally = false)
            : base(eventRoutingId, sourceRoutingId, creationType)
        {
            this.m_sourceStatusIsIgnored = sourceStatusIsIgnored;
            this.m_sourceIsEventTally = sourceIsEventTally;
            this.m_switchFollowsEventTally = switchFollowsEventTally;
        }

        protected EventSourceSettingsValueEventArgs()
            : base()
        {
        }

        public bool SourceStatusIsIgnored
        {
            get { return this.m_sourceStatusIsIgnored; }
        }

        public bool SourceIsEventTally
        {
            get { return this.m_sourceIsEventTally; }
        }

        public bool SwitchFollowsEventTally
        {
            get { return this.m_switchFollowsEventTally; }
        }
    }

}
