/*
 * Describes limits on a string: an optional character limit and a set of forbidden substrings,
 * empty here but overridable. Because the constructor is private, Default, which has no limit, is
 * the only instance this class creates.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.IODevice
{
    public class StringFormatSpecifier
    {
        public static readonly StringFormatSpecifier Default = new StringFormatSpecifier();

        private readonly ushort? characterLimit;

        private StringFormatSpecifier(ushort? characterLimit = null) => this.characterLimit = characterLimit;

        public bool HasCharacterLimit => characterLimit.HasValue;

        /// <summary>
        /// Try-pattern: when no limit is set it returns false and outputs 0, so callers must check
        /// the return value rather than treat 0 as a limit.
        /// </summary>
        public bool GetCharacterLimit(out ushort characterLimit)
        {
            if (this.characterLimit.HasValue)
            {
                characterLimit = this.characterLimit.Value;
                return true;
            }

            characterLimit = 0;
            return false;
        }

        public virtual IEnumerable<string> ForbiddenSubStrings => Enumerable.Empty<string>();
    }
}
