/*
 * WPF validation rule requiring text to both start with Prefix and end with Suffix; an unset
 * Prefix or Suffix counts as matched.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace DanteStageboxGUI
{
    class NetworkStream : RegistryStream
    {
        public NetworkStream()
        { }

        public override ValidationResult Validate( Object value, CultureInfo cultureInfo )
        {
            errorMessage = @"String must start with prefix " + Prefix + @" and end with suffix " + Suffix;

            string valuestring = (value ?? string.Empty).ToString();

            // Example: Prefix "ch", Suffix unset: "ch1" passes, "x1" fails; with both unset, any
            // value passes.
            if ( HasPrefix( valuestring, Prefix ) && HasSuffix( valuestring, Suffix ) )
            {
                return new ValidationResult( true, null );
            }

            return new ValidationResult( false, errorMessage );

        }

    }
}
