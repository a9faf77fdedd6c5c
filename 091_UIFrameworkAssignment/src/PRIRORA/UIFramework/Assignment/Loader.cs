using System;
using System.Reflection;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.UIFramework.Assignment
{
    /// <summary>
    /// Reads the scope annotations of a view model (ScopeNamePrefix, ScopeRegularity and the
    /// Scope*SpecifierProperty values) into the assigner scope its controls are built in, and holds
    /// the location of the functions they are assigned to, for a <see cref="ComponentAssigner"/>.
    /// </summary>
    public sealed class Loader : IDisposable
    {
        internal const BindingFlags PropertyFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        public Loader(object viewModel, AssignerFunctionLocation functionsLocation)
        {
            ViewModel = viewModel;
            FunctionsLocation = functionsLocation;
            Scope = OpenScope(new AssignerScope(), viewModel, null);
        }

        internal object ViewModel { get; }

        internal AssignerFunctionLocation FunctionsLocation { get; }

        internal AssignerScope Scope { get; private set; }

        /// <summary>
        /// The scope a view model opens within <paramref name="parent"/>: the parent's prefix followed
        /// by the view model's ScopeNamePrefix (else by the component's name and a dot), and the
        /// view model's regularity, regular and index where it annotates them, else the parent's.
        /// </summary>
        internal static AssignerScope OpenScope(AssignerScope parent, object viewModel, string componentName)
        {
            Type type = viewModel.GetType();
            var prefix = (ScopeNamePrefixAttribute)Attribute.GetCustomAttribute(type, typeof(ScopeNamePrefixAttribute));
            AssignerScope scope = parent.Extend(prefix != null ? prefix.Prefix : componentName == null ? string.Empty : componentName + ".");

            var regularity = (ScopeRegularityAttribute)Attribute.GetCustomAttribute(type, typeof(ScopeRegularityAttribute));
            if (regularity != null)
                scope.Regularity = regularity.Regularity;

            foreach (PropertyInfo property in type.GetProperties(PropertyFlags))
            {
                if (Attribute.IsDefined(property, typeof(ScopeRegularSpecifierPropertyAttribute)))
                    scope.Regular = Convert.ToInt32(property.GetValue(viewModel));
                if (Attribute.IsDefined(property, typeof(ScopeIndexSpecifierPropertyAttribute)))
                    scope.Index = Convert.ToInt32(property.GetValue(viewModel));
            }

            return scope;
        }

        public void Dispose()
        {
            Scope?.Dispose();
            Scope = null;
        }
    }
}
