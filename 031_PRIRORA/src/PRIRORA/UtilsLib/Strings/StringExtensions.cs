namespace PRIRORA.UtilsLib
{
    public static class StringExtensions
    {
        /// <summary>The first <paramref name="maxLength"/> characters of the text, or all of a shorter one.</summary>
        public static string Truncate(this string text, int maxLength)
        {
            return text == null || text.Length <= maxLength ? text : text.Substring(0, maxLength);
        }
    }
}
