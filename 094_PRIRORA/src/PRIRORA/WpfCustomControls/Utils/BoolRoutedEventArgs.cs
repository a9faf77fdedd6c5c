/*
 * Routed event arguments that carry one boolean, set at construction and only readable afterwards.
 */
using System.Windows;

namespace PRIRORA.WpfCustomControls.Utils {
    public class BoolRoutedEventArgs : RoutedEventArgs {
        private readonly bool boolParameter;

        public BoolRoutedEventArgs(RoutedEvent routedEvent, bool boolParameter)
          : base(routedEvent) { this.boolParameter = boolParameter; }

        public bool BoolParameter => boolParameter;
    }
}
