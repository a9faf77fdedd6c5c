/*
 * Attaches to a TriggerContext and toggles its display state whenever a named event fires on a
 * chosen source object. The trigger keeps an inner handler that exists only between OnAttached and
 * OnDetaching. Changes to Source or EventName unsubscribe the old event and, once both are set,
 * subscribe again through reflection. The handler builds a delegate to its own OnInvoke for
 * whatever event type the source declares, and it caches event lookups per source type and name
 * across all instances.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;

namespace PRIRORA.GUIUtils
{
    public class DisplayEventTrigger : Trigger
    {
        #region Attached Dependency Properties

        /// <summary>
        /// Every change of Source, including a change to null, runs AttachOrDetachSourceChanged so
        /// the subscription follows the new object.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(DependencyObject), typeof(DisplayEventTrigger),
                new PropertyMetadata(new PropertyChangedCallback(AttachOrDetachSourceChanged)));

        #endregion

        #region Fields

        string _triggerEventName;
        /// <summary>
        /// Null until OnAttached and again after OnDetaching; while it is null, property changes
        /// are only stored and take effect once the trigger is attached.
        /// </summary>
        TriggerEventHandler _handler;

        #endregion

        #region Methods

        void PerhapsStartHandling()
        {
            if (_handler == null)
                return;

            var source = Source;
            var eventName = EventName;

            // Subscribes only when both halves are known; otherwise any earlier subscription is
            // dropped, so clearing either property stops the toggling.
            if ((source != null) && (eventName != null))
                _handler.StartHandling(source, eventName);
            else
                _handler.StopHandling();
        }

        #endregion

        #region Properties

        public DependencyObject Source
        {
            get { return (DependencyObject)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public string EventName
        {
            get { return _triggerEventName; }
            set
            {
                if (_triggerEventName == value)
                    return;

                // StartHandling throws while active, so the old subscription must be removed
                // before the new name is applied.
                if ((_triggerEventName != null) && (_handler != null) && _handler.IsActive)
                    _handler.StopHandling();

                _triggerEventName = value;
                PerhapsStartHandling();
            }
        }

        #endregion

        private static void AttachOrDetachSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var trigger = (DisplayEventTrigger)d;
            trigger.StartOrStopEventHandling();
        }

        private void StartOrStopEventHandling()
        {
            // don't set until attached (this will happen later)
            if (_handler == null)
                return;

            // it's technically not enough to check equality of the source instance, as the user could
            // reload the referrenced resource dictionary with another instance of the same-named source
            // but this is not really worth worrying about
            if (Source != null && _handler.IsActive)
                _handler.StopHandling();
            PerhapsStartHandling();
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // listen to all sources responding to the specified event with the method name specified
            _handler = new TriggerEventHandler(AssociatedObject as TriggerContext);
            // Picks up a Source and EventName that were set before attachment.
            PerhapsStartHandling();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Removes the event subscription before the handler is discarded, so the source no
            // longer calls into this trigger.
            _handler.StopHandling();
            _handler = null;
        }

        class TriggerEventHandler
        {
            readonly TriggerContext _triggerContext;

            public TriggerEventHandler(TriggerContext triggerContext)
            {
                _triggerContext = triggerContext;
            }

            /// <summary>
            /// Shared by every handler instance; each pair of type and event name is looked up by
            /// reflection once and then reused.
            /// </summary>
            static readonly Dictionary<Tuple<Type, string>, EventInfo> s_sourceEventInfoLookup =
                new Dictionary<Tuple<Type, string>, EventInfo>();

            public bool IsActive { get; private set; }

            DependencyObject EventSource { get; set; }
            EventInfo SourceEventInfo { get; set; }
            Delegate EventHandlerDelegate { get; set; }

            #region Reflected MethodInfo to create a dynamic delegate

            static MethodInfo EventHandlerMethodInfo
            {
                // Resolves OnInvoke by its exact signature; the reflected method becomes the
                // target of the dynamically created delegate.
                get { return typeof(TriggerEventHandler).GetMethod("OnInvoke", new[] { typeof(object), typeof(RoutedEventArgs) }); }
            }

            #endregion // Reflected MethodInfo to create a dynamic delegate

            static EventInfo GetSourceEventInfo(Type sourceType, string eventName)
            {
                var sourceEventKey = Tuple.Create(sourceType, eventName);
                if (s_sourceEventInfoLookup.ContainsKey(sourceEventKey))
                    return s_sourceEventInfoLookup[sourceEventKey];

                var sourceEventInfo = sourceType.GetEvent(eventName);
                // An event name that the source type does not declare ends in
                // MissingMethodException, which reaches whoever set Source or EventName.
                if (sourceEventInfo == null)
                    throw new MissingMethodException(sourceType.ToString(), eventName);

                s_sourceEventInfoLookup[sourceEventKey] = sourceEventInfo;
                return sourceEventInfo;
            }

            public void StartHandling(DependencyObject eventSource, string triggerEventName)
            {
                if (IsActive)
                    throw new InvalidOperationException("Must stop handling before starting anew");

                EventSource = eventSource;
                SourceEventInfo = GetSourceEventInfo(EventSource.GetType(), triggerEventName);
                // CreateDelegate binds OnInvoke to this instance under the event's own handler
                // type, so the event's signature must accept (object, RoutedEventArgs) for this to
                // succeed.
                EventHandlerDelegate =
                    Delegate.CreateDelegate(SourceEventInfo.EventHandlerType,
                        this, EventHandlerMethodInfo);
                SourceEventInfo.AddEventHandler(EventSource, EventHandlerDelegate);
                IsActive = true;
            }

            public void StopHandling()
            {
                if (IsActive == false)
                    return;

                this.IsActive = false;
                SourceEventInfo.RemoveEventHandler(EventSource, EventHandlerDelegate);
                EventHandlerDelegate = null;
                SourceEventInfo = null;
                EventSource = null;
            }

            public void OnInvoke(object sender, RoutedEventArgs routedEventArgs)
            {
                // Guards against a call arriving after StopHandling has marked the handler
                // inactive.
                if (!IsActive)
                    return;

                // A sender that is not a FrameworkElement is passed on as null.
                var invoker = sender as FrameworkElement;
                _triggerContext.ToggleDisplayState(invoker);
            }
        }
    }
}
