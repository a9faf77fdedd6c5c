/*
 * Extension methods that append a name value's format component to its long or short name, with
 * one separating space only when the component is non-empty.
 */
using PRIRORA.DisplayUtils;

namespace PRIRORA.UIFramework
{   public static class RepresentsNameValueExtensions
    {   public static string BuildLongNameWithFormatSuffix(this IRepresentsNameValue nameValue)
        {   return nameValue.LongName + ExtractAppendableFormatComponent(nameValue);
        }

        public static string BuildShortNameWithFormatSuffix(this IRepresentsNameValue nameValue)
        {   return nameValue.ShortName + ExtractAppendableFormatComponent(nameValue);
        }

        public static string ExtractAppendableFormatComponent(this IRepresentsNameValue nameValue)
        {   string formatComponent = nameValue.FormatComponent;

            // An empty component adds nothing, so a name "Width" stays "Width", while the
            // component "px" turns it into "Width px".
            return (formatComponent.Length <= 0) ? string.Empty : " " + formatComponent;
        }
    }
}
