using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace PRIRORA.WpfCustomControls.PriroraDragDrop
{
    /// <summary>
    /// Contains the definition of the attached properties used in the drag-drop implementation. This class can be
    /// considered to be the entry point of the attached properties used in the drag-drop implementation. Also,
    /// this class defines the events involved with drag-drop implementation.
    /// </summary>
    public static class PriroraDragDrop
    {
        /*---- Definition of attached properties ----*/

        /// <summary>
        /// Registers the <see cref="DragDropGroup"/> metadata with the <see cref="DragDropGroupProperty"/> dependency
        /// property.
        /// </summary>
        /// <remarks>
        /// Note that there's no public CLR accessor defined since we are using this as an attached property. See
        /// <see cref="http://msdn2.microsoft.com/en-us/library/ms597577.aspx"/> for more information on attached
        /// properties.
        /// </remarks>
        public static readonly DependencyProperty DragDropGroupProperty = DependencyProperty.RegisterAttached(
            "DragDropGroup", 
            typeof(DragDropGroup),
            typeof(PriroraDragDrop),
            new PropertyMetadata(null, OnDragDropGroupChanged)
            );

        /// <summary>
        /// This attached property encapsulates the state used during a drag operation.
        /// </summary>
        private static readonly DependencyProperty s_dragOperationProperty = DependencyProperty.RegisterAttached(
            "DragOperation",
            typeof(DragOperation),
            typeof(PriroraDragDrop),
            new PropertyMetadata(null)
            );

        /// <summary>
        /// Register the <see cref="List{FrameworkElement}"/> metadata with the <see cref="ElementsToDragListProperty"/>
        /// dependency property.
        /// </summary>
        /// <remarks>
        /// Note that there's no public CLR accessor defined since we are using this as an attached property. See
        /// <see cref="http://msdn2.microsoft.com/en-us/library/ms597577.aspx"/> for more information on attached
        /// properties.
        /// </remarks>
        public static readonly DependencyProperty ElementsToDragListProperty = DependencyProperty.RegisterAttached(
            "ElementsToDragList",
            typeof(List<FrameworkElement>),
            typeof(PriroraDragDrop),
            new PropertyMetadata(null)
            );


        /// <summary>
        /// The setter key stays private so only this class can change IsCurrentDropTarget; callers
        /// read it through IsCurrentDropTargetProperty and bind to it, but cannot set it.
        /// </summary>
        private static readonly DependencyPropertyKey s_isCurrentDropTargetKey =
            DependencyProperty.RegisterAttachedReadOnly(
                "IsCurrentDropTarget",
                typeof(bool),
                typeof(PriroraDragDrop),
                new PropertyMetadata(false));

        /// <summary>
        /// Register the <see cref="bool"/> metadata with the <see cref="IsCurrentDropTargetProperty"/> dependency
        /// property.
        /// </summary>
        /// <remarks>
        /// Note that there's no public CLR accessor defined since we are using this as an attached property. See
        /// <see cref="http://msdn2.microsoft.com/en-us/library/ms597577.aspx"/> for more information on attached
        /// properties.
        /// </remarks>
        public static readonly DependencyProperty IsCurrentDropTargetProperty =
            s_isCurrentDropTargetKey.DependencyProperty;

        /// <summary>
        /// Read-only for the same reason: eligibility is computed inside the drag-drop code, and
        /// external code may only observe it through IsEligibleDropTargetProperty.
        /// </summary>
        private static readonly DependencyPropertyKey s_isEligibleDropTargetKey =
            DependencyProperty.RegisterAttachedReadOnly(
                "IsEligibleDropTarget",
                typeof(bool),
                typeof(PriroraDragDrop),
                new PropertyMetadata(false)
            );

        /// <summary>
        /// Register the <see cref="bool"/> metadata with the <see cref="IsEligibleDropTargetProperty"/> dependency
        /// property.
        /// </summary>
        /// <remarks>
        /// Note that there's no public CLR accessor defined since we are using this as an attached property. See
        /// <see cref="http://msdn2.microsoft.com/en-us/library/ms597577.aspx"/> for more information on attached
        /// properties.
        /// </remarks>
        public static readonly DependencyProperty IsEligibleDropTargetProperty =
            s_isEligibleDropTargetKey.DependencyProperty;


        /// <summary>
        /// Defaults to true, so an element counts as draggable until the drag-drop code explicitly
        /// clears it.
        /// </summary>
        private static readonly DependencyPropertyKey s_isDragAllowedKey = DependencyProperty.RegisterAttachedReadOnly(
            "IsDragAllowed",
            typeof(bool),
            typeof(PriroraDragDrop),
            new PropertyMetadata(true)
            );

        /// <summary>
        /// Register the <see cref="bool"/> metadata with the <see cref="IsDragAllowedProperty"/> dependency property.
        /// </summary>
        /// <remarks>
        /// Note that there's no public CLR accessor defined since we are using this as an attached property. See
        /// <see cref="http://msdn2.microsoft.com/en-us/library/ms597577.aspx"/> for more information on attached
        /// properties.
        /// </remarks>
        public static readonly DependencyProperty IsDragAllowedProperty = s_isDragAllowedKey.DependencyProperty;


        /// <summary>
        /// Set on every member of a group while any member's drag is in progress, so styles can
        /// react across the whole group and not just on the dragged element.
        /// </summary>
        private static readonly DependencyPropertyKey s_isDragOccurringKey =
            DependencyProperty.RegisterAttachedReadOnly(
                "IsDragOccurring",
                typeof(bool),
                typeof(PriroraDragDrop),
                new PropertyMetadata(false));

        /// <summary>
        /// Register the <see cref="bool"/> metadata with the <see cref="IsDragOccurringProperty"/> dependency property.
        /// </summary>
        /// <remarks>
        /// Note that there's no public CLR accessor defined since we are using this as an attached property. See
        /// <see cref="http://msdn2.microsoft.com/en-us/library/ms597577.aspx"/> for more information on attached
        /// properties.
        /// </remarks>
        public static readonly DependencyProperty IsDragOccurringProperty = s_isDragOccurringKey.DependencyProperty;


        /// <summary>
        /// Register the <see cref="bool"/> metadata with the <see cref="IsDragSourceProperty"/> dependency property.
        /// </summary>
        /// <remarks>
        /// Note that there's no public CLR accessor defined since we are using this as an attached property. See
        /// <see cref="http://msdn2.microsoft.com/en-us/library/ms597577.aspx"/> for more information on attached
        /// properties.
        /// </remarks>
        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
            "IsDragSource",
            typeof(bool),
            typeof(PriroraDragDrop),
            new PropertyMetadata(false, OnIsDragSourceChanged)
            );

        /// <summary>
        /// Register the <see cref="bool"/> metadata with the <see cref="IsDropTargetProperty"/> dependency property.
        /// </summary>
        /// <remarks>
        /// Note that there's no public CLR accessor defined since we are using this as an attached property. See
        /// <see cref="http://msdn2.microsoft.com/en-us/library/ms597577.aspx"/> for more information on attached
        /// properties.
        /// </remarks>
        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
            "IsDropTarget",
            typeof(bool),
            typeof(PriroraDragDrop),
            new PropertyMetadata(false)
            );

        /// <summary>
        /// Marks the element actually being dragged, as distinct from IsDragOccurring, which covers
        /// the whole group; DestroyElement and the single-mode check both read this flag.
        /// </summary>
        private static readonly DependencyPropertyKey s_isUndergoingDragKey = DependencyProperty.RegisterAttachedReadOnly(
            "IsUndergoingDrag",
            typeof(bool),
            typeof(PriroraDragDrop),
            new PropertyMetadata(false)
            );

        /// <summary>
        /// Register the <see cref="bool"/> metadata with the <see cref="IsUndergoingDragProperty"/> dependency property.
        /// </summary>
        /// <remarks>
        /// Note that there's no public CLR accessor defined since we are using this as an attached property. See
        /// <see cref="http://msdn2.microsoft.com/en-us/library/ms597577.aspx"/> for more information on attached
        /// properties.
        /// </remarks>
        public static readonly DependencyProperty IsUndergoingDragProperty = s_isUndergoingDragKey.DependencyProperty;


        /// <summary>
        /// Register the <see cref="DropCommand"/> metadata with the <see cref="SourceDropCommandProperty"/> dependency
        /// property.
        /// </summary>
        /// <remarks>
        /// Note that there's no public CLR accessor defined since we are using this as an attached property. See
        /// <see cref="http://msdn2.microsoft.com/en-us/library/ms597577.aspx"/> for more information on attached
        /// properties.
        /// </remarks>
        public static readonly DependencyProperty SourceDropCommandProperty = DependencyProperty.RegisterAttached(
            "SourceDropCommand",
            typeof(DropCommand),
            typeof(PriroraDragDrop),
            new PropertyMetadata(null)
            );

        /// <summary>
        /// Register the <see cref="DropCommand"/> metadata with the <see cref="TargetDropCommandProperty"/> dependency
        /// property.
        /// </summary>
        /// <remarks>
        /// Note that there's no public CLR accessor defined since we are using this as an attached property. See
        /// <see cref="http://msdn2.microsoft.com/en-us/library/ms597577.aspx"/> for more information on attached
        /// properties.
        /// </remarks>
        public static readonly DependencyProperty TargetDropCommandProperty = DependencyProperty.RegisterAttached(
            "TargetDropCommand",
            typeof(DropCommand),
            typeof(PriroraDragDrop),
            new PropertyMetadata(null)
            );

        /// <summary>
        /// Register the <see cref="object"/> metadata with the
        /// <see cref="SourceDropCommandParameterProperty"/> dependency property.
        /// </summary>
        /// <remarks>
        /// Note that there's no public CLR accessor defined since we are using this as an attached property. See
        /// <see cref="http://msdn2.microsoft.com/en-us/library/ms597577.aspx"/> for more information on attached
        /// properties.
        /// </remarks>
        public static readonly DependencyProperty SourceDropCommandParameterProperty = DependencyProperty.RegisterAttached(
            "SourceDropCommandParameter",
            typeof(object),
            typeof(PriroraDragDrop),
            new PropertyMetadata(null)
            );

        /// <summary>
        /// Register the <see cref="object"/> metadata with the
        /// <see cref="TargetDropCommandParameterProperty"/> dependency property.
        /// </summary>
        /// <remarks>
        /// Note that there's no public CLR accessor defined since we are using this as an attached property. See
        /// <see cref="http://msdn2.microsoft.com/en-us/library/ms597577.aspx"/> for more information on attached
        /// properties.
        /// </remarks>
        public static readonly DependencyProperty TargetDropCommandParameterProperty = DependencyProperty.RegisterAttached(
            "TargetDropCommandParameter",
            typeof(object),
            typeof(PriroraDragDrop),
            new PropertyMetadata(null)
            );


        /*---- Definition of events ----*/

        /// <summary>
        /// Register the <see cref="RoutedEvent"/> metadata with <see cref="DropSuccessfulEvent"/>.  
        /// </summary>
        public static readonly RoutedEvent DropSuccessfulEvent = EventManager.RegisterRoutedEvent(
            "DropSuccessful",
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(PriroraDragDrop)
            );

        /// <summary>
        /// Register the <see cref="RoutedEvent"/> metadata with <see cref="DropAbortedEvent"/>.  
        /// </summary>
        public static readonly RoutedEvent DropAbortedEvent = EventManager.RegisterRoutedEvent(
            "DropAborted",
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(PriroraDragDrop)
            );


        /*---- CLR accessors for attached properties ----*/

        /// <summary>Retrieves the value of the <see cref="DragDropGroupProperty"/> dependency property.</summary>
        /// <param name="obj">The object on which the property is set.</param>
        public static DragDropGroup GetDragDropGroup(DependencyObject obj)
        { return (DragDropGroup) obj.GetValue(DragDropGroupProperty); }

        /// <summary>Sets the value of the <see cref="DragDropGroupProperty"/> dependency property on the specified
        ///  object.</summary>
        /// <param name="obj">The object on which the property is set.</param>
        /// <param name="value">The <see cref="DragDropGroup"/> used to set the value to.</param>
        public static void SetDragDropGroup(DependencyObject obj, DragDropGroup value)
        { obj.SetValue(DragDropGroupProperty, value); }


        /// <summary>
        /// Private accessors: the DragOperation is internal state tied to the initiating element
        /// and is never exposed to callers.
        /// </summary>
        private static DragOperation GetDragOperation(DependencyObject obj)
        { return (DragOperation) obj.GetValue(s_dragOperationProperty); }

        private static void SetDragOperation(DependencyObject obj, DragOperation value)
        { obj.SetValue(s_dragOperationProperty, value); }


        /// <summary>Retrieves the value of the <see cref="List{FrameworkElement}"/> dependency property on
        /// <see cref="ElementsToDragListProperty"/>.</summary>
        /// <param name="obj">The object on which the property is set.</param>
        public static List<FrameworkElement> GetElementsToDragList(DependencyObject obj)
        { return (List<FrameworkElement>) obj.GetValue(ElementsToDragListProperty); }

        /// <summary>Sets the value of the <see cref="List{FrameworkElement}"/> dependency property on
        /// <see cref="ElementsToDragListProperty"/>.</summary>
        /// <param name="obj">The object on which the property is set.</param>
        /// <param name="value">The <see cref="List{FrameworkElement}"/> used to set the value to.</param>
        public static void SetElementsToDragList(DependencyObject obj, List<FrameworkElement> value)
        { obj.SetValue(ElementsToDragListProperty, value); }


        /// <summary>Gets the value of the <see cref="bool"/> dependency property.</summary>
        /// <param name="obj">The object on which the property is set.</param>
        public static bool GetIsCurrentDropTarget(DependencyObject obj)
        { return (bool) obj.GetValue(IsCurrentDropTargetProperty); }

        /// <summary>
        /// Internal setters go through the read-only keys, so only code in this assembly can change
        /// these flags.
        /// </summary>
        internal static void SetIsCurrentDropTarget(DependencyObject obj, bool value)
        { obj.SetValue(s_isCurrentDropTargetKey, value); }


        /// <summary>Gets the value of the <see cref="bool"/> dependency property.</summary>
        /// <param name="obj">The object on which the property is set.</param>
        public static bool GetIsEligibleDropTarget(DependencyObject obj)
        { return (bool) obj.GetValue(IsEligibleDropTargetProperty); }

        internal static void SetIsEligibleDropTarget(DependencyObject obj, bool value)
        { obj.SetValue(s_isEligibleDropTargetKey, value); }


        /// <summary>Gets the value of the <see cref="bool"/> dependency property.</summary>
        /// <param name="obj">The object on which the property is set.</param>
        public static bool GetIsDragAllowed(DependencyObject obj)
        { return (bool) obj.GetValue(IsDragAllowedProperty); }

        internal static void SetIsDragAllowed(DependencyObject obj, bool value)
        { obj.SetValue(s_isDragAllowedKey, value); }


        /// <summary>Gets the value of the <see cref="bool"/> dependency property.</summary>
        /// <param name="obj">The object on which the property is set.</param>
        public static bool GetIsDragSource(DependencyObject obj)
        { return (bool) obj.GetValue(IsDragSourceProperty); }

        /// <summary>Sets the value of the <see cref="bool"/> dependency property.</summary>
        /// <param name="obj">The object on which the property is set.</param>
        /// <param name="value">
        /// A <see cref="bool"/> that specifies whether a drag operation is to be initiated from the
        /// <paramref name="obj"/>.
        /// </param>
        public static void SetIsDragSource(DependencyObject obj, bool value)
        { obj.SetValue(IsDragSourceProperty, value); }


        /// <summary>Gets the value of the <see cref="bool"/> dependency property.</summary>
        /// <param name="obj">The object on which the property is set.</param>
        public static bool GetIsDropTarget(DependencyObject obj)
        { return (bool) obj.GetValue(IsDropTargetProperty); }

        /// <summary>Sets the value of the <see cref="bool"/> dependency property.</summary>
        /// <param name="obj">The object on which the property is set.</param>
        /// <param name="value">
        /// A <see cref="bool"/> that specifies whether the <paramref name="obj"/> is to act as a drop target.
        /// </param>
        public static void SetIsDropTarget(DependencyObject obj, bool value)
        { obj.SetValue(IsDropTargetProperty, value); }


        /// <summary>Gets the value of the <see cref="bool"/> dependency property.</summary>
        /// <param name="obj">The object on which the property is set.</param>
        public static bool GetIsUndergoingDrag(DependencyObject obj)
        { return (bool) obj.GetValue(IsUndergoingDragProperty); }

        internal static void SetIsUndergoingDrag(DependencyObject obj, bool value)
        { obj.SetValue(s_isUndergoingDragKey, value); }


        /// <summary>Gets the value of the <see cref="bool"/> dependency property.</summary>
        /// <param name="obj">The object on which the property is set.</param>
        public static bool GetIsDragOccurring(DependencyObject obj)
        { return (bool) obj.GetValue(IsDragOccurringProperty); }

        internal static void SetIsDragOccurring(DependencyObject obj, bool value)
        { obj.SetValue(s_isDragOccurringKey, value); }


        /// <summary>Gets the value of the <see cref="DropCommand"/> dependency property.</summary>
        /// <param name="obj">The object on which the property is set.</param>
        public static DropCommand GetSourceDropCommand(DependencyObject obj)
        { return (DropCommand) obj.GetValue(SourceDropCommandProperty); }

        /// <summary>Sets the value of the <see cref="DropCommand"/> dependency property.</summary>
        /// <param name="obj">The object on which the property is set.</param>
        /// <param name="value">
        /// The <see cref="DropCommand"/> used to set the value to <see cref="SourceDropCommandProperty"/>. 
        /// </param>
        public static void SetSourceDropCommand(DependencyObject obj, DropCommand value)
        { obj.SetValue(SourceDropCommandProperty, value); }


        /// <summary>Gets the value of the <see cref="DropCommand"/> dependency property.</summary>
        /// <param name="obj">The object on which the property is set.</param>
        public static DropCommand GetTargetDropCommand(DependencyObject obj)
        {
            // Unlike the other accessors, this one and its setter tolerate a null element and
            // return null instead of throwing.
            return (DropCommand) obj?.GetValue(TargetDropCommandProperty);
        }

        /// <summary>Sets the value of the <see cref="DropCommand"/> dependency property.</summary>
        /// <param name="obj">The object on which the property is set.</param>
        /// <param name="value">
        /// The <see cref="DropCommand"/> used to set the value to <see cref="TargetDropCommandProperty"/>. 
        /// </param>
        public static void SetTargetDropCommand(DependencyObject obj, DropCommand value)
        { obj?.SetValue(TargetDropCommandProperty, value); }


        /// <summary>Gets the value of the <see cref="object"/> dependency property.</summary>
        /// <param name="obj">The object on which the property is set.</param>
        public static object GetSourceDropCommandParameter(DependencyObject obj)
        { return obj.GetValue(SourceDropCommandParameterProperty); }

        /// <summary>Sets the value of the <see cref="object"/> dependency property.</summary>
        /// <param name="obj">The object on which the property is set.</param>
        /// <param name="value">
        /// The value used to set the value to
        /// <see cref="SourceDropCommandParameterProperty"/>.
        /// </param>
        public static void SetSourceDropCommandParameter(DependencyObject obj, object value)
        { obj.SetValue(SourceDropCommandParameterProperty, value); }


        /// <summary>Gets the value of the <see cref="object"/> dependency property.</summary>
        /// <param name="obj">The object on which the property is set.</param>
        public static object GetTargetDropCommandParameter(DependencyObject obj)
        { return obj.GetValue(TargetDropCommandParameterProperty); }

        /// <summary>Sets the value of the <see cref="object"/> dependency property.</summary>
        /// <param name="obj">The object on which the property is set.</param>
        /// <param name="value">
        /// The value used to set the value to
        /// <see cref="TargetDropCommandParameterProperty"/>.
        /// </param>
        public static void SetTargetDropCommandParameter(DependencyObject obj, object value)
        { obj.SetValue(TargetDropCommandParameterProperty, value); }


        /*---- CLR accessors for routed events ----*/

        /// <summary>Adds a handler for the <see cref="DropSuccessfulEvent"/> attached event.</summary>
        /// <param name="obj">The source of the attached event.</param>
        /// <param name="handler">The <see cref="RoutedEventHandler"/> to add.</param>
        public static void AddDropSuccessfulHandler(DependencyObject obj, RoutedEventHandler handler)
        {
            // Elements that are not UIElements are ignored silently, because only UIElement
            // exposes AddHandler and RemoveHandler; the same applies to the three methods below.
            if (obj is UIElement element)
            {
                element.AddHandler(DropSuccessfulEvent, handler);
            }
        }

        /// <summary>Removes a handler for the <see cref="DropSuccessfulEvent"/> attached event.</summary>
        /// <param name="obj">The source of the attached event.</param>
        /// <param name="handler">The <see cref="RoutedEventHandler"/> to remove.</param>
        public static void RemoveDropSuccessfulHandler(DependencyObject obj, RoutedEventHandler handler)
        {
            if (obj is UIElement element)
            {
                element.RemoveHandler(DropSuccessfulEvent, handler);
            }
        }
        
        /// <summary>Adds a handler for the <see cref="DropAbortedEvent"/> attached event.</summary>
        /// <param name="obj">The source of the attached event.</param>
        /// <param name="handler">The <see cref="RoutedEventHandler"/> to add.</param>
        public static void AddDropAbortedHandler(DependencyObject obj, RoutedEventHandler handler)
        {
            if (obj is UIElement element)
            {
                element.AddHandler(DropAbortedEvent, handler);
            }
        }

        /// <summary>Removes a handler for the <see cref="DropAbortedEvent"/> attached event.</summary>
        /// <param name="obj">The source of the attached event.</param>
        /// <param name="handler">The <see cref="RoutedEventHandler"/> to remove.</param>
        public static void RemoveDropAbortedHandler(DependencyObject obj, RoutedEventHandler handler)
        {
            if (obj is UIElement element)
            {
                element.RemoveHandler(DropAbortedEvent, handler);
            }
        }


        /*---- Public Methods ----*/
        /// <summary>
        /// Destroy the current drag operation if there's one going on. 
        /// This method is called when we want to destroy the resources of an element that may possibly be under drag.
        /// For example, before removing an element from a container, the client should check for any drag operation
        /// by calling the 
        /// <see cref="PriroraDragDrop.GetIsUndergoingDrag(DependencyObject)"/>
        /// method, and if there is one, we should ask for its removal by calling this method, so that we don't get
        /// a <see cref="NullReferenceException"/> during the bindings evaluation.
        /// </summary>
        /// <param name="obj">The element to whom we want to destroy the drag operation.</param>
        public static void DestroyElement(DependencyObject obj)
        {
            // Returns early when the element is not being dragged, so calling this on an idle
            // element does nothing.
            if (!GetIsUndergoingDrag(obj)) return;
            DragOperation dragOperation = GetDragOperation(obj);
            // The operation can already have been cleared by OnDragEnded, so null is tolerated
            // here.
            dragOperation?.Destroy();
        }

        /*---- Private Methods ----*/

        /// <summary>
        /// Called when <see cref="DragDropGroupProperty"/> dependency property changes on some element.
        /// This method registers and un-registers elements to the specified <see cref="DragDropGroup"/>, 
        /// and, if the new group asks for it, hooks the element's unload so that its drag-drop settings are reset.
        /// </summary>
        private static void OnDragDropGroupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only FrameworkElements take part in groups; for any other kind of object, setting
            // the property has no effect.
            if (!(d is FrameworkElement element)) return;
            // Removes the element from the old group before adding it to the new one, so an
            // element never sits in two groups at once; a null old value means it was not in any
            // group.
            if (e.OldValue is DragDropGroup dragDropGroup1)
            {
                dragDropGroup1.RemoveElement(element);
            }

            // A null new value only removes the element from its group, and the Unloaded hook is
            // not attached.
            if (!(e.NewValue is DragDropGroup dragDropGroup2)) return;
            dragDropGroup2.AddElement(element);
            // The hook is attached once each time a group is assigned; OnElementUnloaded detaches
            // it, which keeps repeated load and unload cycles from piling up handlers.
            if (dragDropGroup2.ResetGroupMembersFrameworkElementsOnUnloadEvent)
            {
                element.Unloaded += OnElementUnloaded;
            }
        }

        /// <summary>
        /// This provides the hook for the <see cref="FrameworkElement.Unloaded"/> for all the "dead" FrameworkElements 
        /// in the <see cref="DragDropGroup"/>'s elements. 
        /// </summary>
        private static void OnElementUnloaded(object sender, RoutedEventArgs e)
        {
            // Detaches before resetting properties, because SetDragDropGroup(null) below runs
            // OnDragDropGroupChanged, and that handler must not see the hook still attached.
            if (!(sender is FrameworkElement element)) return;
            element.Unloaded -= OnElementUnloaded;

            // Clearing the group first removes the element from its group's member list; the later
            // resets switch off the mouse and manipulation hooks through OnIsDragSourceChanged and
            // release the command references.
            SetDragDropGroup(element, null);
            SetIsDragSource(element, false);
            SetIsDropTarget(element, false);
            SetSourceDropCommand(element, null);
            SetSourceDropCommandParameter(element, null);
            SetTargetDropCommand(element, null);
            SetTargetDropCommandParameter(element, null);
        }

        /// <summary>
        /// Called when <see cref="IsDragSourceProperty"/> dependency property is changed. This method registers
        /// interest in mouse events on the specified object.
        /// </summary>
        private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is FrameworkElement element)) return;
            // The new value comes back as a boxed bool; the property is registered as bool, so the
            // cast does not fail.
            if (!(bool) e.NewValue) // if isDragSource is false
            {
                // Unsubscribing a handler that was never added does nothing, so turning a
                // non-source element off causes no error.
                element.MouseDown -= OnDragSourceMouseDown;
                element.IsManipulationEnabled = false;
                element.ManipulationStarting -= OnDragSourceManipulationStarting;
                // Drops the drag list as well, so a later re-enable rebuilds the default list
                // containing only the element itself.
                SetElementsToDragList(element, null);
            }
            else // isDragSource is true, that is, the element can be a drag source.
            {
                // Register interest in mouse events so that a drag can be detected.
                element.MouseDown += OnDragSourceMouseDown;
                // Manipulation must be enabled, or WPF never raises ManipulationStarting and touch
                // drags cannot begin.
                element.IsManipulationEnabled = true;
                element.ManipulationStarting += OnDragSourceManipulationStarting;

                /* the itemsource isn't given yet, so create a new list */
                if (GetElementsToDragList(element) == null)
                {
                    // Keeps any list the caller already supplied; by default the element drags
                    // only itself.
                    SetElementsToDragList(element, new List<FrameworkElement>() { element });
                }
            }
        }


        /// <summary>
        /// Called when there's mouse down on the UIElement that is the drag source. What we normally
        /// do on this event is detect drag.
        /// </summary>
        private static void OnDragSourceMouseDown(object sender, MouseButtonEventArgs e) {
            // The element captures the mouse only after the group check, so an element with no
            // group, where no drag starts to release the capture, does not keep it.
            if (!(sender is FrameworkElement element)) return;

            DragDropGroup dragDropGroup = GetDragDropGroup(element);
            if (dragDropGroup == null) return;
            Mouse.Capture(element);
            // The false flag marks this as a mouse-started drag; the manipulation path passes
            // true.
            DragOperation dragArgs = new DragOperation(element, GetElementsToDragList(element), false);
            // OnDragEnded removes this subscription again, so every operation has at most one
            // handler attached.
            dragArgs.DragEnded += OnDragEnded;
            SetDragOperation(element, dragArgs);

            // Mark association that is to take part in drag
            dragDropGroup.GroupMembers.ForEach(elem => SetIsDragOccurring(elem, true));
            // Marked handled so parent elements do not also react to the press that started the
            // drag.
            e.Handled = true;
        }

        /// <summary>
        /// Touch entry point; unlike the mouse path, it refuses a new drag in Single mode while any
        /// group member is already undergoing a drag.
        /// </summary>
        private static void OnDragSourceManipulationStarting(object sender, ManipulationStartingEventArgs e) {
            if (!(sender is FrameworkElement element)) return;
            DragDropGroup dragDropGroup = GetDragDropGroup(element);
            // Computed only when a group exists, so the null check on the next line stays the sole
            // guard before the group is used.
            bool undergoingDrag = dragDropGroup != null && dragDropGroup.GroupMembers.Any(GetIsUndergoingDrag);
            if (dragDropGroup == null || (dragDropGroup.Mode == DragDropGroupMode.Single && undergoingDrag)) return;

            DragOperation dragArgs = new DragOperation(element, GetElementsToDragList(element), true);
            dragArgs.DragEnded += OnDragEnded;

            // Replaces any earlier operation stored on this element without ending it.
            SetDragOperation(element, dragArgs);
            
            // Mark association that is to take part in drag
            dragDropGroup.GroupMembers.ForEach(elem => SetIsDragOccurring(elem, true));

            // Handling the event stops parent elements from starting their own manipulation.
            e.Handled = true;
        }

        /// <summary>
        /// This method is the event handler for <see cref="DragOperation.DragEnded"/> event that the initiator
        /// <see cref="UIElement"/> implicitly registers when drag is initiated. As the name suggests, this method is
        /// invoked when drag has ended.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Empty event arguments</param>
        private static void OnDragEnded(object sender, EventArgs e)
        {
            // The sender is expected to be the initiating element, whose DragOperation is attached
            // as a property.
            if (!(sender is FrameworkElement element)) return;

            DragDropGroup dragDropGroup = GetDragDropGroup(element);
            DragOperation dragOperation = GetDragOperation(element);

            if (dragOperation != null)
            {
                // Unsubscribing here keeps the finished operation from calling back into this
                // handler a second time.
                dragOperation.DragEnded -= OnDragEnded;
            }

            // Clears the reference so DestroyElement and later lookups no longer reach the
            // finished operation.
            SetDragOperation(element, null);

            if (dragDropGroup != null)
            {
                // Another member may still be dragging, for example a multi-touch drag in a
                // non-Single group, so the group flag stays true until no member is undergoing a
                // drag.
                bool dragDropOccurred = dragDropGroup.GroupMembers.Any(GetIsUndergoingDrag);
                dragDropGroup.GroupMembers.ForEach(delegate(FrameworkElement elem)
                    {
                        SetIsDragOccurring(elem, dragDropOccurred);
                    }
                );
            }
        }
    }
}
