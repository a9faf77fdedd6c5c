/*
 * Boolean function for a parameter controller. The constructor builds an assigner, storage and
 * grouping and hands them to SetFunctions. The assigner type depends on the ActionLinkable
 * attribute, and the grouping comes from a string read from the Grouping attribute. Values are
 * read and written through the interface, and UpdateHardware forwards the current value to a
 * handler the controller installs.
 */
using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SolraLor.GenericControl
{
    public abstract class ParameterControlBoolGenericFunction : BoolGenericFunction, IParameterControllerFunction<bool>, IParameterControllerFunction
    {
        public const string DefaultGrouping = "None";
        /// <summary>
        /// BuildGrouping is virtual and is called here, so an override runs before the body of the
        /// derived constructor. It must not rely on fields that constructor sets.
        /// </summary>
        protected ParameterControlBoolGenericFunction(FunctionId functionId, string[] legends, AutoSection autoSection, bool defaultValue = false) :
            base(BoolValueEventArgs.GetBoolValueEventArgs(defaultValue), false)
        {
            var assigner = BuildAssigner(functionId, legends);
            var storage = StorageHelper.BuildStorage(this, autoSection, false);
            var grouping = BuildGrouping();
            SetFunctions(assigner, storage, grouping);
        }

        private GenericAssignerFunction BuildAssigner(FunctionId subFunction, string[] legends)
        {
            // Classes without the ActionLinkable attribute get a plain switch assigner; the rest
            // get the action-linkable variant.
            if (!ActionLinkableAttribute.Check(this))
            {
                return new SwitchGenericAssignerFunction(subFunction, legends, this);
            }
            return new ActionLinkableSwitchGenericAssignerFunction(subFunction, legends, this);
        }

        protected virtual GenericGrouping BuildGrouping()
        {
            // The Grouping attribute's string selects the grouping, with "None" passed as the
            // default.
            var grouping = GroupingAttribute.Check(this, DefaultGrouping);
            switch (grouping)
            {
                case "None":
                    return new NoGenericGrouping(this);
                case "Relative":
                    return new BoolRelativeMasterSlaveGenericGrouping(this);
                case "LinkTo":
                    return new LinkToMasterSlaveGenericGrouping(this);
                case "MasterSetsSlaves":
                    return new MasterSetsSlavesMasterSlaveGenericGrouping(this, true, false);
            }
            // Any other string throws while the object is being constructed. The match is exact
            // and case-sensitive.
            throw new NotSupportedException("Unsupported or invalid grouping specified");
        }

        GenericFunction IParameterControllerFunction.GenericFunction
        {
            get { return this; }
        }

        /// <summary>
        /// Only the interface method assigns this. It is protected so that subclasses can call the
        /// handler themselves.
        /// </summary>
        protected Action<bool> UpdateHardwareHandler { get; private set; }

        ParameterController IParameterControllerFunction.ParameterController { get; set; }

        bool IParameterControllerFunction<bool>.CurrentValue
        {
            get { return CurrentBoolValue.BoolValue; }
        }

        void IParameterControllerFunction<bool>.SetValue(bool value)
        {
            SetValue(BoolValueEventArgs.GetBoolValueEventArgs(value));
        }

        void IParameterControllerFunction<bool>.SetUpdateHardwareHandler(Action<bool> handler)
        {
            UpdateHardwareHandler = handler;
        }

        protected override void UpdateHardware()
        {
            // Does nothing when no handler has been set.
            UpdateHardwareHandler?.Invoke(CurrentBoolValue.BoolValue);
        }
    }
}
