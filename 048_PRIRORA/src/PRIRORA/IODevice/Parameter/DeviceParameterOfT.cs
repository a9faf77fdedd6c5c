using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.Parameter
{
   // Can only be deserialised by a derived class

   /// <summary>
   /// A parameter that has tristate-esque behaviours - it may or may not be read only and
   /// it can convey more information about its value than a boolean could. This is used in 
   /// some devices and also for reporting custom parameters from CmdInterp.
   /// </summary>
   /// <typeparam name="TNativeValue">The native data type used by the device.</typeparam>
   /// <typeparam name="TFormattedValue">A C# type that can better represent the data received 
   /// from the device .</typeparam>
   public abstract class DeviceParameter<TNativeValue, TFormattedValue> : DeviceParameter,
      INativeStorage<TNativeValue>,
      Parameter<TFormattedValue>.ISetsValue,
      IHasActivityState,
      IHasEnabledState,
      INameable,
      IHasColour
   {
      // Raised when the value is set by external request and has not been announced to clients yet.
      // Still allows for subscribers to adjust the value to be announced.
      private EventHandler<ParameterValueUpdatedPreviewEventArgs<TFormattedValue>> previewValueUpdated;

      // Raised when the value is obtained from the device.
      // Indicates to subscribers that the value may have been restricted from that which was announced.
      private EventHandler<ParameterValueUpdatedEventArgs<TFormattedValue>> valueUpdated;

      protected internal DeviceParameter(IHostsDeviceParameters host) : base(host)
      {
         PriroraAssert.Assert(host != null);
      }

      #region Formatted Values

      /// <summary>
      /// The latest value that the user has set. Due to device caveats within a DeviceParameter (e.g. BCoach 
      /// parameters behaving differently on different models), it may differ from the <see cref="ConfirmedFormattedValue"/>
      /// and won't necessarily always get confirmed.
      /// </summary>
      // Meant to be internal but I haven't quite worked out how to structure the classes yet.
      public override object Value => FormattedValue;

      private TFormattedValue currentFormattedValue;

      ///<summary>
      ///Gets or sets a value indicating whether this instance has set true.
   ///</summary>
   /// <value>
   ///   <c>true</c> if this instance has set true; otherwise, <c>false</c>.
   /// </value>
   // kind of want this to be in the presence of a public data race. currently the code is set up to interact
   // via event handlers and the API so it really indicates an architectural change required...
   // memory model in .net changed in 2.0 so maybe just nothing over the API...?
      public virtual TFormattedValue FormattedValue
      {
         get => currentFormattedValue;

         private set
         {
            currentFormattedValue = value;
            HasSetFormattedValue = true;
         }
      }

      private bool hasSetFormattedValue;
      ///<summary>
      ///Gets a value indicating whether this instance has set formatted value.
      ///</summary>
      /// <value>
      ///   <c>true</c> if this instance has set true; otherwise, <c>false</c>.
      /// </value>
      public bool HasSetFormattedValue { get => hasSetFormattedValue; private set => hasSetFormattedValue = value; }
      
      /// <summary>
      /// The original value that was used to initialise this parameter.
      /// </summary>
      public TFormattedValue InitialValue => initialValue;
      private TFormattedValue initialValue;

      /// <summary>
      /// The latest feedback value from the device that has been interpreted by this parameter.
      /// Reflects the value that is true according to the device.
      /// </summary>
      public TFormattedValue ConfirmedFormattedValue { get => confirmedFormattedValue; private set => confirmedFormattedValue = value; }
      private TFormattedValue confirmedFormattedValue;

      /// <summary>
      /// Gets or sets a value indicating whether [received any confirmed value].
      /// </summary>
      /// <value>
      ///   <c>true</c> if [received any confirmed value]; otherwise, <c>false</c>.
      /// </value>
      public bool ReceivedAnyConfirmedValue { get => receivedAnyConfirmedValue; private set => receivedAnyConfirmedValue = value; }
      private bool receivedAnyConfirmedValue;
      
      /// <summary>
      /// Gets a value indicating whether [formatted value was set via dependency header].
      /// </summary>
      /// <value>
      ///   <c>true</c> if [formatted value was set via dependency header]; otherwise, <c>false</c>.
      /// </value>
      protected virtual bool IsFormattedValueSetViaDependency => false;


      #endregion Formatted Values

      /// <summary>
      /// Attempts to set the initial value that this parameter contains. This must be done quickly before any
      /// feedback is handled from the device!
      /// </summary>
      /// <param name="value">The value to initialise the parameter to</param>
      /// <returns><c>true</c> if the text was changed due to preferred text</returns>
      protected bool InitialiseFormattedValue(TFormattedValue value)
      {
         // Once feedback has arrived the device value wins; initialising afterwards would
         // overwrite confirmed state, so it is refused and false is returned.
         if (ReceivedAnyConfirmedValue)
         {
            return false;
         }

         var limitedValue = LimitValue(value);
         // The unlimited value is kept as the initial value, so a reset limits it again against
         // whatever limits apply at that time.
         initialValue = value;
         // Writes the field directly, not the property, so HasSetFormattedValue stays false and
         // the first device feedback can still overwrite this start value.
         currentFormattedValue = limitedValue;
         // Pushes the start value out to the device; read-only parameters send nothing.
         RefreshNativeValue();

         return true;
      }

      /// <summary>
      /// Allows for a value to be restricted in the host before it is set locally or in the device. Now done in LocalText
      /// for any IDeviceParameter if it subclasses FactoryDefinedTextDeviceParameter.
      /// </summary>
      /// <param name="value">The value that is going to be set.</param>
      /// <returns></returns>
      protected virtual TFormattedValue LimitValue(TFormattedValue value) => value;

      public virtual bool RequestSet(TFormattedValue value) => TryRequestSet(value, true);

      private bool TryRequestSet(TFormattedValue value, bool pushOutValue, bool isReset)
      {
         // Blocked requests and read-only checks both return false without changing the local
         // value or raising any event.
         if (RequestsBlocked)
         {
            Trace.TraceEvent(TraceEventType.Verbose, 0,
               "{0} RequestSet({1}): requests blocked", this, value);
            return false;
         }

         // A reset passes isReset so a subclass can allow resetting a parameter that is otherwise
         // locally read-only.
         if (!CanSetValueInHost || IsLocallyReadOnly(isReset))
         {
            Trace.TraceEvent(TraceEventType.Verbose, 0,
               "{0} RequestSet({1}): parameter is read-only", this, value);
            return false;
         }

         ApplyFormattedValue(value, pushOutValue);
         return true;
      }
      
      private bool TryRequestSet(TFormattedValue value, bool pushOutValue) => TryRequestSet(value, pushOutValue, false);

      /// <summary>
      /// Reset the value in the device to the <see cref="InitialValue"/>
      /// </summary>
      // This method is virtual so that HMTD can set NTDR
      public override bool RequestResetValue()
      {
         var value = LimitValue(InitialValue);
         return TryRequestSet(value, true, true);
      }


      /// <summary>
      //Is it possible for this to not be formatted?
      /// </summary>
      /// <param name="value"></param>
      /// <returns></returns>
      public override bool RequestSetValue(object value) => RequestSetValue(value, true);

      // this exposes the implimentation detail of the boolean flag...?? why not just have a method called XXX(formattedvalue)??
      public bool RequestSetValue(object value, bool pushOutValue)
      {
         // Values of any other type are rejected with false rather than converted.
         if (!(value is TFormattedValue formattedValue))
         {
            return false;
         }

         // Subclasses can refuse a snapshot value; a refused value is reported as false just like
         // a type mismatch.
         if (!ShouldApplySnapshot(formattedValue))
         {
            return false;
         }

         return TryRequestSet(formattedValue, pushOutValue);
      }

      // should this exist here? They could just use IsAppliedViaDependencyHeader
      protected virtual bool ShouldApplySnapshot(TFormattedValue value) => true;

      [SuppressMessage("ReSharper", "PossibleInvalidCastException",
         Justification = "Exception caught and handled in caller.")]
      public override bool ProcessNativeValue(object value, bool isValueFromBulkStatus)
      {
         if (!(value is TNativeValue nativeValue))
         {
            // Lets a boxed value of another numeric type, such as an int for a ushort native
            // value, be accepted. Convert.ChangeType throws on values it cannot convert or that do
            // not fit; the attribute above notes the caller handles that.
            var convertedValue = Convert.ChangeType(value, typeof(TNativeValue));
            if (convertedValue == null)
            {
               Trace.TraceEvent(TraceEventType.Verbose, 0,
                  "{0} ProcessNativeValue({1}): converted value is null", this, value);
               return false;
            }

            return ProcessNativeValue((TNativeValue)convertedValue, isValueFromBulkStatus);
         }
         
         return ProcessNativeValue(nativeValue, isValueFromBulkStatus);
      }
      
      // I don't get why IsReadOnly would mean that the property wasn't set...
      protected virtual bool RefreshValue()
      {
         if (IsReadOnly)
         {
            // A read-only parameter cannot push its value, so it is refreshed by reading the
            // device value back through the normal feedback path instead.
            return GetCurrentNativeValue(out var nativeValue) && ProcessNativeValue(nativeValue);
         }

         // A writable parameter re-applies its current requested value, which limits it again,
         // raises both events and pushes it out.
         ApplyFormattedValue(FormattedValue);

         return true;
      }

      protected void ApplyFormattedValue(TFormattedValue value, bool pushOutValue = true)
      {
         var limitedValue = LimitValue(value);
         Trace.TraceEvent(TraceEventType.Verbose, 0,
            "{0} ApplyFormattedValue({1}) limited to {2}", this, value, limitedValue);

         // The preview is raised with the limited value and the previous value, before
         // FormattedValue changes, so listeners can still see the old value and may clear
         // WillPushOutToDevice.
         var eventArgs = new ParameterValueUpdatedPreviewEventArgs<TFormattedValue>(limitedValue, FormattedValue, false)
         {
            WillPushOutToDevice = pushOutValue
         };
         OnPreviewValueUpdated(eventArgs);

         
         FormattedValue = limitedValue;

         // WillPushOutToDevice is read after the preview, so a listener can stop the push. A
         // failed push is only traced; the local value stays set and ValueUpdated is still raised.
         if (eventArgs.WillPushOutToDevice && !SetValueInHost(limitedValue))
         {
            Trace.TraceEvent(TraceEventType.Verbose, 0,
               "{0} ApplyFormattedValue({1}) failed to set {2} in host", this, value, limitedValue);
         }

         // The same arguments object is reused for both events, so any change a preview listener
         // made is visible to ValueUpdated listeners.
         OnValueUpdated(eventArgs);
      }

      protected abstract bool AreConsideredEqual(TFormattedValue first, TFormattedValue second);

      public bool ProcessNativeValue(TNativeValue nativeValue) => ProcessNativeValue(nativeValue, false);

      public virtual bool ProcessNativeValue(TNativeValue nativeValue,bool isValueFromBulkStatus)
      {
         if (!ConvertNativeValueToFormattedValue(nativeValue, out var formattedValue))
         {
            //Reasons for it not being convertable include: the type and value being wrong, the bits set being wrong, 
            Trace.TraceEvent(TraceEventType.Verbose, 0,
               "{0} ProcessNativeValue({1}): failed to convert", this, nativeValue);
            return false;
         }

         // The confirmed value is recorded before the requested value is compared, so
         // ConfirmedFormattedValue tracks the device even when the feedback is later refused by
         // the propagation policy below.
         if (!ReceivedAnyConfirmedValue || !AreConsideredEqual(formattedValue, ConfirmedFormattedValue))
         {
            ReceivedAnyConfirmedValue = true;
            ConfirmedFormattedValue = formattedValue;
            OnConfirmedValueUpdated();
         }

         // Feedback equal to the requested value changes nothing and raises no value events, but
         // still counts as handled.
         if (AreConsideredEqual(formattedValue, FormattedValue))
         {
            Trace.TraceEvent(TraceEventType.Verbose, 0,
               "{0} ProcessNativeValue({1}): no change", this, nativeValue);
            return true;
         }

         // Accept if read only
         // Otherwise check if we should accept updated state value from the device...
         if (!IsReadOnly && !ShouldPropagateReceivedNativeValue(nativeValue, isValueFromBulkStatus))
         {
            Trace.TraceEvent(TraceEventType.Verbose, 0,
               "{0} ProcessNativeValue({1}): shouldn't propagate", this, nativeValue);
            return false;
         }

         // Reached only when the feedback is accepted, so the one-update suspension is used up
         // only by an update that actually changes the value.
         StateOwnershipIsSuspendedForOneUpdate = false;

         var eventArgs = new ParameterValueUpdatedPreviewEventArgs<TFormattedValue>(formattedValue, FormattedValue, 
            true);
         OnPreviewValueUpdated(eventArgs);
         
         // Setting through the property also marks HasSetFormattedValue, so after this the StayPut
         // policy starts holding the value against later feedback.
         FormattedValue = formattedValue;

         OnValueUpdated(eventArgs);

         Trace.TraceEvent(TraceEventType.Verbose, 0,
            "{0} ProcessNativeValue({1}): accepted native value", this, nativeValue);

         return true;
      }
      

      protected virtual bool ShouldPropagateReceivedNativeValue(TNativeValue nativeValue,
         bool isValueFromBulkStatus)
      {
         switch (PropagationPolicy)
         {
            case PropagationPolicy.OwnsState:
            {
               // Before anything has been set there is no requested value to protect, so the first
               // feedback is always taken even under StayPut.
               if (!HasSetFormattedValue)
               {
                  Trace.TraceEvent(TraceEventType.Verbose, 0,
                     "{0} ShouldPropagateReceivedNativeValue({1}): propagating value in spite of policy {2} because no " +
                     "formatted value has been set.", this, nativeValue, PropagationPolicy.OwnsState);
                  return true;
               }

               if (IsFormattedValueSetViaDependency)
               {
                  Trace.TraceEvent(TraceEventType.Verbose, 0,
                     "{0} ShouldPropagateReceivedNativeValue({1}): propagating value in spite of policy {2} because " +
                     "previous value set via dependency.", this, nativeValue, PropagationPolicy.OwnsState);
                  return true;
               }

               if (StateOwnershipIsSuspendedForOneUpdate)
               {
                  Trace.TraceEvent(TraceEventType.Information, 0,
                     "{0} ShouldPropagateReceivedNativeValue({1}): propagating value because policy {2} is suspended " +
                     "for one update.", this, nativeValue, PropagationPolicy.OwnsState);
                  return true;
               }

               Trace.TraceEvent(TraceEventType.Information, 0,
                  "{0} ShouldPropagateReceivedNativeValue({1}): value not as requested", this, nativeValue);
               return false;
            }
            
            case PropagationPolicy.InfluencesState:
               return true;

            default:
               // Any policy other than StayPut or Allow throws here instead of guessing whether
               // feedback may overwrite the value.
               throw new ArgumentOutOfRangeException();
         }
      }

      /// <summary>
      /// Re calculates the current native value of the parameter and sends it out onto the device network.
      /// </summary>
      /// <returns></returns>
      public override bool RefreshNativeValue()
      {
         // Only writable parameters are pushed; the return is false for read-only ones even though
         // nothing failed.
         return !IsReadOnly && SetValueInHost(FormattedValue);
      }
      

      public override bool CheckDataIntegrity()
      {
         if (!GetCurrentNativeValue(out var nativeValue))
         {
            return false;
         }

         if (!ConvertNativeValueToFormattedValue(nativeValue, out var formattedValue))
         {
            return false;
         }

         // Data is consistent only when the device value, after conversion, equals the requested
         // value, not the confirmed one.
         return AreConsideredEqual(formattedValue, FormattedValue);
      }

      public abstract bool ConvertFormattedValueToNativeValue(TFormattedValue formattedValue,
         out TNativeValue nativeValue);

      public abstract bool ConvertNativeValueToFormattedValue(TNativeValue nativeValue,
         out TFormattedValue formattedValue);

      public abstract bool GetCurrentNativeValue(out TNativeValue nativeValue);
      
      // Methods with this signature are used to issue the command getting or setting the value in the device.
      // Usually they would queue a message into the serialised queue. If the operation has an error that needs
      // to be signalled, such as a bits invalid error due to the value being read only in the device, an
      // exception must be thrown.
      protected abstract bool SetValueInHost(TFormattedValue formattedValue);

      /// <summary>
      /// Handles dispose pattern for finalizing (by not doing so) and diagnostics.
      /// </summary>
      /// <param name="disposing">behaviour fork between GC.Dispose</param>
      protected override void Dispose(bool disposing)
      {
         try
         {
            // On the finaliser path the handler fields are left alone; only an explicit dispose
            // clears them.
            if (!disposing)
            {
               return;
            }

            // Dropping the handlers releases the references to subscribers so they are not kept
            // alive by this parameter.
            previewValueUpdated = null;
            valueUpdated = null;
         }
         finally
         {
            // The base dispose runs in the finally block so it happens even if clearing the
            // handlers throws.
            base.Dispose(disposing);
         }
      }

      #region Events
      #region PreviewValueUpdated
      public event EventHandler<ParameterValueUpdatedPreviewEventArgs<TFormattedValue>> PreviewValueUpdated
      {
         add => previewValueUpdated += value;
         remove => previewValueUpdated -= value;
      }

      // Not wrapped inside lock because the event object is copied to a local object prior.
      protected internal void OnPreviewValueUpdated(ParameterValueUpdatedPreviewEventArgs<TFormattedValue> e)
      {
         Trace.TraceEvent(TraceEventType.Verbose, 0,
            "{0} OnPreviewValueUpdated: pre-announcing value {1}", this, e.Value);
         // The null-conditional reads the delegate field once, so a handler removed on another
         // thread between check and call cannot cause a null call.
         previewValueUpdated?.Invoke(this, e);
      }

      #endregion PreviewValueUpdated

      #region ValueUpdated
      public event EventHandler<ParameterValueUpdatedEventArgs<TFormattedValue>> ValueUpdated
      {
         add => valueUpdated += value;
         remove => valueUpdated -= value;
      }
      
      private void OnValueUpdated(ParameterValueUpdatedEventArgs<TFormattedValue> e)
      {
         Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} OnValueUpdated: " + "announcing value {1}", this, e.Value);

         // The base notification runs before ValueUpdated listeners are called.
         OnFormattedValueUpdated();
         valueUpdated?.Invoke(this, e);
      }
      
      #endregion ValueUpdated
      #endregion Events
   }

   /// <summary>
   /// Fixes the native type to ushort for devices whose parameters are sent as 16-bit words.
   /// </summary>
   public abstract class DeviceParameter<TValue> : DeviceParameter<ushort, TValue>
   {
      protected internal DeviceParameter(IHostsDeviceParameters host) : base(host)
      {
         PriroraAssert.Assert(host != null);
      }
   }
}
