/*
 * Makes a boolean function controllable through a ParameterController. The constructor builds the
 * assigner, storage and grouping from attributes on the concrete subclass, then hands all three to
 * SetFunctions. The controller stores itself through the explicit ParameterController property and
 * registers a handler with SetUpdateHardwareHandler. It pushes new values through SetValue. When
 * the base class calls UpdateHardware, the current bool is forwarded to that handler.
 */
namespace PRIRORA.SolraLor.GenericControl
{
    using PRIRORA.GenericFunctionLib;
    using PRIRORA.NetworkTypes;
    using System;
    using System.Linq;

    /// <summary>
    /// A boolean-based function that communicates with an IO device.
    /// </summary>
    public abstract class ControllerBoolGenericFunction : BoolGenericFunction, IParameterControllerFunction<bool>, IParameterControllerFunction
    {
        /// <summary>
        /// Fallback name passed to GroupingAttribute.Check; it maps to NoGenericGrouping.
        /// </summary>
        public const string DefaultGrouping = "None";

        /// <summary>
        /// Stays null until the controller registers a handler; while null, UpdateHardware does
        /// nothing.
        /// </summary>
        private Action<bool> generatorHeader;
        /// <summary>
        /// Held only for the explicit interface property; nothing else in this class reads it.
        /// </summary>
        private ParameterController parentUrl;

        protected ControllerBoolGenericFunction(FunctionId functionId, string[] legends, AutoSection autoSection, 
            bool defaultValue = false)
            : base(BoolValueEventArgs.GetBoolValueEventArgs(defaultValue))
        {
            GenericAssignerFunction assignerFunction = OrderEditor(functionId, legends);
            GenericStorage storage = StorageHelper.BuildStorage(this, autoSection);
            GenericGrouping grouping = ChangeDisk();
            SetFunctions(assignerFunction, storage, grouping);
        }

        private GenericAssignerFunction OrderEditor(FunctionId activePath, string[] optionsPosition)
        {
            // The action-linkable switch variant is used only when the attribute check on this
            // instance passes.
            if (!ActionLinkableAttribute.Check(this))
                return new SwitchGenericAssignerFunction(activePath, optionsPosition, this);
            else
                return new ActionLinkableSwitchGenericAssignerFunction(activePath, optionsPosition, this);
        }

        private GenericGrouping ChangeDisk()
        {
            string method = GroupingAttribute.Check(this, DefaultGrouping);
            // Every grouping receives this instance, so it must run after the base constructor.
            switch (method)
            {
                case DefaultGrouping:
                    return new NoGenericGrouping(this);
                case "Relative":
                    return new BoolRelativeMasterSlaveGenericGrouping(this as BoolGenericFunction);
                case "LinkTo":
                    return new LinkToMasterSlaveGenericGrouping(this);
                case "MasterSetsSlaves":
                    return new MasterSetsSlavesMasterSlaveGenericGrouping(this, true, false);
                default:
                    // Any other name, including a misspelled one, makes construction throw
                    // NotSupportedException.
                    throw new NotSupportedException("Unsupported or invalid grouping specified");
            }
        }

        #region IParameterControllerFunction<bool> Members

        GenericFunction IParameterControllerFunction.GenericFunction { get { return this;} }

        // Property which is set from controller. Override setup handling rather than property setter.
        protected Action<bool> UpdateHardwareHandler { get { return this.generatorHeader; } private set { this.generatorHeader = value; } }

        ParameterController IParameterControllerFunction.ParameterController { get { return this.parentUrl; } set { this.parentUrl = value; } }

        bool IParameterControllerFunction<bool>.CurrentValue
        {
            get
            {
                return this.CurrentBoolValue.BoolValue;
            }
        }

        void IParameterControllerFunction<bool>.SetValue(bool activePath)
        {
            // Wraps the value with the same factory the constructor uses for the default value.
            base.SetValue(BoolValueEventArgs.GetBoolValueEventArgs(activePath), true);
        }

        void IParameterControllerFunction<bool>.SetUpdateHardwareHandler(Action<bool> activePath)
        {
            this.UpdateHardwareHandler = activePath;
        }

        #endregion

        /// <summary>
        /// Override default behavior to call event handler.
        /// </summary>
        protected override void UpdateHardware()
        {
            // Copying to a local means the null check and the call see the same handler even if it
            // is replaced in between.
            var updateHardwareHandler = this.UpdateHardwareHandler;
            if (updateHardwareHandler != null)
                updateHardwareHandler(CurrentBoolValue.BoolValue);
        }
    }
}
