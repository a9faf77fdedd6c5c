/*
 * Builds long and short names with the format component appended after a space; an empty component
 * adds nothing, so the bare name is returned.
 */
namespace PRIRORA.DisplayUtils.DisplayStrings
{
	public static class RepresentsNameValueExtensions
	{
		public static string BuildLongNameWithFormatSuffix(this IRepresentsNameValue nameValue) =>
			nameValue.LongName + nameValue.ExtractAppendableFormatComponent();

		public static string BuildShortNameWithFormatSuffix(this IRepresentsNameValue nameValue) =>
			nameValue.ShortName + nameValue.ExtractAppendableFormatComponent();

		public static string ExtractAppendableFormatComponent(this IRepresentsNameValue nameValue)
		{
			var retval = nameValue.FormatComponent;
			return retval.Length > 0 ? $" {retval}" : string.Empty;
		}
	}
}
