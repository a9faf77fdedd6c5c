/*
 * Base for signed-integer controls. It holds the value as RealValueEventArgs between a minimum and
 * a maximum, and exposes it through PaneTypeRegistryTree<int> and the remote-pairing interface.
 * ProcessForm hands the new value to the base. When the hardware updates, the callback registered
 * through BatchBuildDomain receives ExitCondition.
 */
using System;
using GenericFunction;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// Base class for NumericUpDown style controls that work with signed integers.
    /// </summary>
    public abstract class ViewStackRegistryTree : EditorScopeRegistryTree, PaneTypeRegistryTree<int>,
                                                    ConditionCollectionRegistryTree
    {
        private Action<int> valueChanged;
        private MenuItemDictionaryRegistryTree remoteFunction;
        protected ViewStackRegistryTree(int value, int minimum, int maximum) :
            base(new RealValueEventArgs(value), minimum, maximum)
        {
        }

        DeploymentTokenRegistryTree ConditionCollectionRegistryTree.GenericFunction
        {
            get { return this; }
        }

        MenuItemDictionaryRegistryTree ConditionCollectionRegistryTree.ClearDomain
        {
            get { return remoteFunction; }
            set { remoteFunction = value; }
        }

        int PaneTypeRegistryTree<int>.AddAssembly
        {
            get { return ExitCondition; }
        }

        public virtual void ProcessForm(int value)
        {
            base.ProcessForm(new RealValueEventArgs(value), false);
        }

        public virtual void BatchBuildDomain(Action<int> callback)
        {
            // Only one callback is kept, so a later registration replaces the earlier one.
            valueChanged = callback;
        }
        
        protected override void UpdateHardware()
        {
            // If no callback has been registered, a hardware update does nothing here.
            valueChanged?.Invoke(ExitCondition);
        }
    }
}
