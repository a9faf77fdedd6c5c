/*
 * Turns a control's value event and its prepare event into display text, choosing a formatter by
 * the runtime types of the two event objects. Each instance registers its AssignerControl in a
 * static set. When the callback registered with RealValueEventArgsDisplayStringExtension fires,
 * every control in that set gets RefreshDisplay. Instances built with the channel-name option also
 * join a second set, refreshed through ChannelNameDisplayStringChanged. Dispose takes the control
 * out of both sets, and each set is guarded by its own lock object.
 */
using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.TimecodeLib;

namespace PRIRORA.DisplayUtils
{
    public class ValueDisplayStringGenerator : IDisposable
    {
        #region Windows Container

        /// <summary>
        /// Holds the controls of all live instances and is shared process-wide; it is touched only
        /// under registeredControlsLock.
        /// </summary>
        private static readonly HashSet<AssignerControl> registeredControls;
        private static readonly object registeredControlsLock;

        #endregion

        #region Channel Name Container

        /// <summary>
        /// Holds the subset of controls whose generator was built with the channel-name option;
        /// guarded by channelNameControlsLock.
        /// </summary>
        private static readonly HashSet<AssignerControl> channelNameControls;
        private static readonly object channelNameControlsLock;

        #endregion

        /// <summary>
        /// Fixed at construction. It also decides whether ChannelNameOptionDisplayValueEventArgs
        /// get the priority-stack name in BuildValueDisplayString.
        /// </summary>
        private readonly bool channelNameOptionEnabled;

        #region IDisposable

        private bool disposed; //to detect redundant calls

        #endregion

        private readonly AssignerControl assignerControl;

        /// <summary>
        /// Runs once before the type is first used, so the display-string callback is registered
        /// exactly once no matter how many instances exist.
        /// </summary>
        static ValueDisplayStringGenerator()
        {
            registeredControls = new HashSet<AssignerControl>();
            registeredControlsLock = new object();
            channelNameControls = new HashSet<AssignerControl>();
            channelNameControlsLock = new object();

            RealValueEventArgsDisplayStringExtension.RegisterDisplayStringChangedCallback(OnDisplayStringChanged);
        }


        /// <summary>
        /// Constructor registers the control for display refreshes, and for 
        /// channel name refreshes when the channel name option is used.
        /// </summary>
        public ValueDisplayStringGenerator(AssignerControl control, bool usingChannelNameOption = false)
        {           
            // A null control leaves the instance unregistered with the option off, since the
            // fields keep their defaults. It can still format values, and Dispose then removes
            // null from both sets, which changes nothing.
            if(control == null)
                return;

            assignerControl = control;

            lock (registeredControlsLock)
            {
                registeredControls.Add(control);
            }

            channelNameOptionEnabled = usingChannelNameOption;
            if (channelNameOptionEnabled)
            {
                lock (channelNameControlsLock)
                {
                    channelNameControls.Add(control);
                }
            }
        }


        /// <summary>
        /// Convenience wrapper that returns the ToString of BuildValueDisplayString's result.
        /// </summary>
        public string FullDisplayString(ValueEventArgs valueEventArgs, PrepareEventArgs prepareEventArgs, int? desiredMaxChars = null, bool displaySuitableForInputDesired = false)
        {
            return BuildValueDisplayString(valueEventArgs, prepareEventArgs, desiredMaxChars, displaySuitableForInputDesired).ToString();
        }
        
       
        /// <summary>
        /// Checks run in a fixed order and the first match returns, so a test that comes earlier
        /// wins over any later test the same value would also pass.
        /// </summary>
        public ValueDisplayText BuildValueDisplayString(ValueEventArgs valueEventArgs, PrepareEventArgs prepareEventArgs, int? desiredMaxChars = null, bool displaySuitableForInputDesired = false)
        {                       
            // With no prepare args, the value formats itself through ToDisplayString.
            if(prepareEventArgs == null)
                return new ValueDisplayText(valueEventArgs.ToDisplayString());

            // Any validity other than Valid yields empty text, before any type is examined.
            if(prepareEventArgs.OutputValid != OutputValidity.Valid)
                return new ValueDisplayText(string.Empty);

            // Real values need both args to be the real subtypes. If only one is, this branch is
            // skipped and later checks or the final fallback apply.
            if(valueEventArgs is RealValueEventArgs && prepareEventArgs is RealPrepareEventArgs)
                return (valueEventArgs as RealValueEventArgs).RealDisplayString(prepareEventArgs as RealPrepareEventArgs, desiredMaxChars, displaySuitableForInputDesired);

            // Tested ahead of the general name case, so with the option on these args take their
            // text from ChannelNameOptionPriorityStack.
            if(channelNameOptionEnabled && valueEventArgs is ChannelNameOptionDisplayValueEventArgs)
            {
                string name = ChannelNameOptionPriorityStack.GetChannelNameOptionDerivedString((ChannelNameOptionDisplayValueEventArgs)valueEventArgs);
                // The derived name fills both the long and the short form, so it is not shortened
                // for narrow displays here.
                return new NameValueDisplayText(name, name){ FormatComponent = ((ChannelNameOptionDisplayValueEventArgs)valueEventArgs).FormatCompString};
            }
                
            if(valueEventArgs is NameDisplayValueEventArgs)
            {
                var nameValueEventArgs  = valueEventArgs as NameDisplayValueEventArgs;
                return new NameValueDisplayText(nameValueEventArgs.LongName, nameValueEventArgs.ShortName){ FormatComponent = nameValueEventArgs.FormatCompString};
            }

            if(valueEventArgs is BusFeedValueEventArgs)
                return new ValueDisplayText((valueEventArgs as BusFeedValueEventArgs).BusFeedValue.FullDisplayName());

            if(valueEventArgs is TimecodeValueEventArgs)
                return new ValueDisplayText((valueEventArgs as TimecodeValueEventArgs).Timecode.ToString());
                      
            if(valueEventArgs is StringListValueEventArgs)
            {
                var stringListValueEventArgs = valueEventArgs as StringListValueEventArgs;

                string displayValue;
                // With a width limit, the string that fits is taken from the list. If none fits
                // and the result is empty, the longest string is used anyway, so the text can
                // exceed desiredMaxChars.
                if(desiredMaxChars.HasValue)
                {
                    displayValue = stringListValueEventArgs.StringNotLongerThan(desiredMaxChars.Value);
                    if(displayValue.Length == 0)
                        displayValue = stringListValueEventArgs.LongestString();
                }
                else
                    displayValue = stringListValueEventArgs.LongestString();

                return new ValueDisplayText(displayValue);
            }

            if(valueEventArgs is EnumValueEventArgs<SyncSource>)
                return new ValueDisplayText((valueEventArgs as EnumValueEventArgs<SyncSource>).EnumValue.FullDisplayName());

            if (valueEventArgs is EnumValueEventArgs<AesOutputPairSettings.ClockSelection>)
                return new ValueDisplayText((valueEventArgs as EnumValueEventArgs<AesOutputPairSettings.ClockSelection>).EnumValue.FullDisplayName());

            if (valueEventArgs is EnumValueEventArgs<AesOutputPairSettings.Rate>)
                return new ValueDisplayText((valueEventArgs as EnumValueEventArgs<AesOutputPairSettings.Rate>).EnumValue.FullDisplayName());

            if(valueEventArgs is EffectsRackDspUsageValueEventArgs)
                return (valueEventArgs as EffectsRackDspUsageValueEventArgs).PercentageDspUsed.PercentDisplayString();

            if(valueEventArgs is DawLedRingValueEventArgs)
                return new ValueDisplayText((valueEventArgs as DawLedRingValueEventArgs).DawLedRingDisplayString(desiredMaxChars));

            return new ValueDisplayText(valueEventArgs.ToDisplayString());
        }
     
        /// <summary>
        /// Refreshes every registered control while holding the lock, so constructors and Dispose
        /// calls on other threads wait until the loop ends.
        /// </summary>
        private static void OnDisplayStringChanged(object sender, EventArgs e)
        {
            lock(registeredControlsLock)
            {
                foreach(AssignerControl control in registeredControls)
                    control.RefreshDisplay();
            }
        }


        /// <summary>
        /// Public entry point that refreshes only the channel-name-option controls, with the same
        /// locking as OnDisplayStringChanged.
        /// </summary>
        public static void ChannelNameDisplayStringChanged()
        {
            lock(channelNameControlsLock)
            {
                foreach(AssignerControl control in channelNameControls)
                    control.RefreshDisplay();
            }
        }
        

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // This code added to correctly implement the disposable pattern.
        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes repeat calls do nothing.
            if(!disposed)
            {
                if(disposing)
                {
                    lock(registeredControlsLock)
                    {
                        registeredControls.Remove(assignerControl);
                    }

                    // Removal from the channel-name set happens even when the control was never
                    // added; HashSet.Remove simply returns false in that case.
                    lock(channelNameControlsLock)
                    {
                        channelNameControls.Remove(assignerControl);
                    }
                }           

                disposed = true;
            }
        }

        #endregion
    }
}
