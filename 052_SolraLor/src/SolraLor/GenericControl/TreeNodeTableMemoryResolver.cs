/*
 * Defines the gain-offset parameter, a linear knob with no storage and master/slave grouping, and
 * exposes its current value as an IOffsetsValue<double>. After every hardware update it raises
 * OffsetChanged, so subscribers such as EmulatorAttributeMemoryResolver read the new Offset and
 * shift their own values. The event's add and remove accessors update the handler field without
 * locks.
 */
using System;
using System.Threading;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    internal sealed class TreeNodeTableMemoryResolver : GainParameterControlRealGenericFunction, IOffsetsValue<double>
    {
        private EventHandler rootUserDataAndgeneratorCache;
        private readonly static string[] firstOutput = { "GnOf", "Gain offset" };

        public TreeNodeTableMemoryResolver(FunctionId previousKeywords)
            : base(0)
        {
            SetFunctions(
                new KnobGenericAssignerFunction(previousKeywords, DisplayAs.Gain, firstOutput, this, false, ScaleType.Linear, double.NaN, double.NaN, 1.0, DisplayUnits.Abstract, KnobGenericAssignerFunction.LinkBehaviour.HiddenLink),
                new NoGenericStorage(this),
                new LinkToMasterSlaveGenericGrouping(this));
            // Restricts the assigner to real-valued input.
            GenericAssignerFunction.SetInputValidity(InputValidity.RealValueOnly, true);
        }

        protected override void UpdateHardware()
        {
            // The event fires after the base update on each call, whether or not the value
            // changed; with a current value of 3.0, subscribers then read Offset as 3.0.
            base.UpdateHardware();
            CleanBookmarkAndJoinDirectory();
        }

        public double Offset
        {
            get
            {
                // There is no field of its own: Offset is always the parameter's current real
                // value.
                return CurrentRealValue.RealValue;
            }
        }

        public event EventHandler OffsetChanged
        {
            // Lock-free add: the handler is combined with a snapshot of the field, and
            // CompareExchange stores the result only if the field still holds that snapshot. If
            // another thread changed the field meanwhile, the loop retries from the value it
            // found.
            add
            {
                EventHandler generatorCacheAndrootUserDataAndgeneratorCache;
                var requestHandlerAndgeneratorCache = rootUserDataAndgeneratorCache;
                do
                {
                    generatorCacheAndrootUserDataAndgeneratorCache = requestHandlerAndgeneratorCache;
                    var cleanRequestHandlerAndgeneratorCache =
                        (EventHandler)Delegate.Combine(generatorCacheAndrootUserDataAndgeneratorCache, value);
                    requestHandlerAndgeneratorCache =
                        Interlocked.CompareExchange(ref rootUserDataAndgeneratorCache,
                                                      cleanRequestHandlerAndgeneratorCache,
                                                      generatorCacheAndrootUserDataAndgeneratorCache);
                } while (requestHandlerAndgeneratorCache != generatorCacheAndrootUserDataAndgeneratorCache);
            }
            // Same retry loop as add, using Delegate.Remove; removing a handler that is not
            // subscribed leaves the list unchanged.
            remove
            {
                EventHandler generatorCacheAndrootUserDataAndgeneratorCache;
                var requestHandlerAndgeneratorCache = rootUserDataAndgeneratorCache;
                do
                {
                    generatorCacheAndrootUserDataAndgeneratorCache = requestHandlerAndgeneratorCache;
                    var cleanRequestHandlerAndgeneratorCache =
                        (EventHandler)Delegate.Remove(generatorCacheAndrootUserDataAndgeneratorCache, value);
                    requestHandlerAndgeneratorCache =
                        Interlocked.CompareExchange(ref rootUserDataAndgeneratorCache,
                                                      cleanRequestHandlerAndgeneratorCache,
                                                      generatorCacheAndrootUserDataAndgeneratorCache);
                } while (requestHandlerAndgeneratorCache != generatorCacheAndrootUserDataAndgeneratorCache);
            }
        }
        private void CleanBookmarkAndJoinDirectory()
        {
            // The field is copied first, so a handler removed on another thread between the null
            // check and the call cannot make the invocation use null.
            var generatorCacheAndrootUserDataAndgeneratorCache = rootUserDataAndgeneratorCache;
            if (generatorCacheAndrootUserDataAndgeneratorCache != null)
            {
                generatorCacheAndrootUserDataAndgeneratorCache(this, EventArgs.Empty);
            }
        }
    }
}
