/*
 * Supplies an ILabelsFormat whose label members are all empty: each array getter returns a
 * zero-length array and the format label is the empty string.
 */
namespace SolraLor
{
    using PRIRORA.SolraLor;
    
    
    internal abstract class MenuItemServiceConditionSet : ILabelsFormat
    {
        
        protected MenuItemServiceConditionSet()
        {
        }
        
        public string[] ComponentLabels
        {
            get
            {
                // A new array is built on each call, so no caller shares one instance.
                return new string[0];
            }
        }
        
        public string FormatLabel
        {
            get
            {
                return string.Empty;
            }
        }
        
        public string[] ComponentFullLabels
        {
            get
            {
                return new string[0];
            }
        }
    }
}
