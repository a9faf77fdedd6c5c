/*
 * A text-valued function that can reset to its initial text when given an empty string.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib {
    public abstract class TextGenericFunction: GenericFunction {
        private readonly bool _emptyStringResetsToInitName;

        protected TextGenericFunction(TextValueEventArgs initValue, bool emptyStringResetsToInitName=false)
            : base(initValue) {
            _emptyStringResetsToInitName = emptyStringResetsToInitName;
        }

        public TextValueEventArgs CurrentTextValue {
            get { return (TextValueEventArgs)CurrentValue; }
        }

        protected override ValueEventArgs RestrictValue(ValueEventArgs requestedVal) {
            // With the flag set, null or empty text returns InitValue. Any other request passes
            // through unchanged.
            return _emptyStringResetsToInitName && requestedVal is TextValueEventArgs textValue && string.IsNullOrEmpty(textValue.TxtValue) ? InitValue : requestedVal;
        }
    }
}
