using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
   /// <summary>
   /// The Send Only is a type of Assigner Control that only allows SendState to modify the control's function, 
   /// thus preventing the posting of Display event messages.
   /// </summary>
   public class SendOnlyAssignerControl : AssignerControl
   {
      /// <summary> 
      /// Initialises an instance of the send only control.
      /// </summary>
      /// <param name="controlId">The ControlId for the assigner control this references</param>
      /// <remarks>
      /// Use this constructor to build a connection between the assigner and external control (injector)
      /// </remarks>

      public SendOnlyAssignerControl( ControlId controlId ) : base( controlId )
      {
      }

      /// <summary>
      /// [Motivation] 
      /// The original design of the assigner was to have all controls on panels (i.e. be an AssignerControl)
      /// which had a UI representation. There have been cases where we'd liked to time-tag events 
      /// to agents (e.g. historians) and do so without a UI. This class is our means to do so.
      /// </summary>
      /// <param name="name">a unique name (within you're own code) which is used for subscription..</param>
      /// <param name="regularity">the functions defined regularity (should indicate simulated/live at a minimum).</param>
      /// <param name="regular">the regular refines the regularity scope.</param>
      /// <param name="index">array index that used for publishing multiple controls against a single function.</param>
      public SendOnlyAssignerControl( string name, AssignerRegularity regularity, int regular, int index ) : this( new ControlId( name, regularity, regular, index ) )
      {}

      /// <summary>
      /// Returns true when the last prepare command on this control used by the function it is assigned to
      /// had <see cref="InputValidity.Valid"/> as its <see cref="PrepareEventArgs.InputValid"/> property.
      /// </summary>
      public bool InputValid { get; private set; }

      /// <summary>
      /// Function display not used.
      /// </summary>
      public override void Display( ValueEventArgs e ) {}

      public override void Prepare( PrepareEventArgs e )
      {
         // Any validity other than Valid, including unknown values, counts as false.
         InputValid = (e.InputValid == InputValidity.Valid);         
      }
   }

   /// <summary>
   /// CachedEventAssignerControl is a specialist assigner control which caches the last event
   /// and/or prepare event args you sent to it and allows you to add (register for) prepare and display event callbacks later
   /// on in program execution.
   /// </summary>
   public class CachedEventAssignerControl : EventAssignerControl
   {
      /// <summary> 
      /// Initialises an instance of the cached event control.
      /// </summary>
      /// <param name="controlId">The ControlId for the assigner control this references</param>
      /// <remarks>
      /// Use this constructor to build a connection between the assigner and external control (injector)
      /// </remarks>
      public CachedEventAssignerControl( ControlId controlId ) : base( controlId )
      {}

      public CachedEventAssignerControl( string name, AssignerRegularity regularity, int regular, int index ) : base( name, regularity, regular, index )
      {}

      /// <summary>
      /// Returns the last event message posted from the assigner function
      /// used by this control or null if none has been posted.
      /// </summary>
      public ValueEventArgs LastDisplayEventArgs { get; private set; }
      /// <summary>
      /// The last prepare event that was posted, will be null if this has not happened.
      /// </summary>
      public PrepareEventArgs LastPrepareEventArgs { get; private set; }

      public void RegisterForPrepareEvent(EventHandler<PrepareEventArgs> callback)
      {
         // The cached event is replayed through Prepare. That raises it to all subscribed
         // handlers, not only the new one, and stores it again as the last event.
         PrepareChanged += callback;

         if (LastPrepareEventArgs != null)
            Prepare(LastPrepareEventArgs);
      }

      public void RegisterForDisplayEvent(EventHandler<ValueEventArgs> callback)
      {
         // As with prepare registration, the replay goes through Display, so every handler already
         // registered receives the cached value a second time.
         DisplayChanged += callback;

         if (LastDisplayEventArgs != null)
            Display(LastDisplayEventArgs);
      }

      public override void Display(ValueEventArgs e)
      {
         // The event is cached after the base call, so an exception from a handler leaves the
         // older cached value in place.
         base.Display(e);
         LastDisplayEventArgs = e;
      }

      public override void Prepare(PrepareEventArgs e)
      {
         // The base handlers run first. The args are stored only if they return without throwing.
         base.Prepare(e);
         LastPrepareEventArgs = e;
      }
   }
}
