/*
 * WPF validation rule that rejects text beginning with the configured Prefix or ending with the
 * configured Suffix; an unset Prefix or Suffix never causes rejection.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace DanteStageboxGUI
{
    class AssemblyQueue : RegistryStream
    {
        public AssemblyQueue()
        { }

        public override ValidationResult Validate( Object value, CultureInfo cultureInfo )
        {
            errorMessage = @"String cannot start with prefix " + Prefix + @" or end with suffix " + Suffix;

            string valuestring = ( value ?? string.Empty ).ToString();

            // Example: Prefix "ab", Suffix unset: "abc" fails, "xab" passes; a null value becomes
            // an empty string and passes.
            if ( IsNullOrEmptyPrefix || !HasPrefix( valuestring, Prefix ) )
            {
                if ( IsNullOrEmptySuffix || !HasSuffix( valuestring, Suffix ) )
                {
                    return new ValidationResult( true, null );
                }
            }

            return new ValidationResult( false, errorMessage );

        }

    }
}
