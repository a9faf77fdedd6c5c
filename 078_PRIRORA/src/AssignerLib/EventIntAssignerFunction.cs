/*
 * Defines a trigger switch labelled Fire that, on each trigger, calls a caller-supplied action
 * with the regular value fixed at construction.
 */
namespace PRIRORA.AssignerLib
    {
    using System;
    using NetworkTypes;

    public class EventIntAssignerFunction : TriggerSwitchAssignerFunction
        {
        private readonly Action<int> triggerHandler;
        private readonly int triggerValue;

        public EventIntAssignerFunction(string name,
                                        AssignerRegularity regularity, int regular,
                                        int index,
                                        Action<int> triggerAction)
            : base(name, regularity, regular, index)
            {
            AddLegend("Fire");
            triggerHandler = triggerAction;
            // The regular number doubles as the payload, so regular 5 makes every trigger call
            // triggerHandler(5).
            triggerValue = regular;
            }

        protected override void TriggerInput() {
            triggerHandler(triggerValue);
            }
        }
    }
