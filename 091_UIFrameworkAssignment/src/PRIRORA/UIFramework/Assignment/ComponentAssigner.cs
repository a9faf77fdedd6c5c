using System;
using System.Collections;
using System.Reflection;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.UIFramework.Assignment
{
    /// <summary>
    /// Builds every AssignableControl of the loaded view model in its scope and assigns it to its
    /// function, then does the same, in their own scopes, for the view models its
    /// AssignableComponent properties hold (one by one where a property holds a collection).
    /// </summary>
    public sealed class ComponentAssigner : IDisposable
    {
        private Loader loader;
        private readonly bool throwOnUnassignable;

        /// <param name="throwOnUnassignable">True (the device handlers, which catch and report the
        /// failure): an annotated property that holds no view model, or a control that is no
        /// assigner control view model, throws. False: it is skipped, e.g. an updater's control
        /// that is never created at design time.</param>
        public ComponentAssigner(Loader loader, bool throwOnUnassignable = true)
        {
            this.loader = loader;
            this.throwOnUnassignable = throwOnUnassignable;
        }

        public void AssignComponents()
        {
            AssignComponents(loader.ViewModel, loader.Scope);
        }

        private void AssignComponents(object viewModel, AssignerScope scope)
        {
            foreach (PropertyInfo property in viewModel.GetType().GetProperties(Loader.PropertyFlags))
            {
                var control = (AssignableControlAttribute)Attribute.GetCustomAttribute(property, typeof(AssignableControlAttribute));
                if (control != null)
                    AssignControl(property.GetValue(viewModel), control, scope, property);

                var component = (AssignableComponentAttribute)Attribute.GetCustomAttribute(property, typeof(AssignableComponentAttribute));
                if (component == null)
                    continue;

                object value = property.GetValue(viewModel);
                if (value is IEnumerable components)
                {
                    foreach (object item in components)
                        AssignComponent(item, component.Name, scope, property);
                }
                else
                {
                    AssignComponent(value, component.Name, scope, property);
                }
            }
        }

        private void AssignComponent(object viewModel, string name, AssignerScope scope, PropertyInfo property)
        {
            if (viewModel == null)
            {
                Unassignable(property);
                return;
            }

            using (AssignerScope componentScope = Loader.OpenScope(scope, viewModel, name))
                AssignComponents(viewModel, componentScope);
        }

        /// <summary>
        /// The control is named in the scope; its function is the one named by the attribute, or,
        /// for a device parameter, the parameter's own function (its enum type, a dot and its name,
        /// then the suffix), with the scope's regularity, regular and index. A control with neither
        /// is built and left unassigned.
        /// </summary>
        private void AssignControl(object value, AssignableControlAttribute attribute, AssignerScope scope, PropertyInfo property)
        {
            if (!(value is AssignerControlViewModel control))
            {
                Unassignable(property);
                return;
            }

            control.BuildAssignerControl(scope, attribute.Name);

            string functionName = attribute.FunctionName
                ?? (attribute.ParameterId == null ? null : attribute.ParameterId.GetType() + "." + attribute.ParameterId + attribute.Suffix);
            if (functionName != null)
                control.AssignControlToFunction(new NetworkFunctionId(functionName, scope.Regularity, scope.Regular, scope.Index, loader.FunctionsLocation));
        }

        private void Unassignable(PropertyInfo property)
        {
            if (throwOnUnassignable)
                throw new InvalidOperationException($"{property.DeclaringType}.{property.Name} holds nothing that can be assigned.");
        }

        public void Dispose()
        {
            loader = null;
        }
    }
}
