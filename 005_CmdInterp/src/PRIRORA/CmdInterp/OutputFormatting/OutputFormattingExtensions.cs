namespace PRIRORA.CmdInterp.OutputFormatting
{
    /// <summary>
    /// Short cell texts for table columns.
    /// </summary>
    public static class OutputFormattingExtensions
    {
        /// <summary>A check mark for true, an empty cell for false.</summary>
        public static string ToCheckMarkString(this bool value)
        {
            return value ? "\u2713" : string.Empty;
        }

        /// <summary>"Y" for true, "N" for false.</summary>
        public static string ToYNString(this bool value)
        {
            return value ? "Y" : "N";
        }

        /// <summary>"Y" for true, "N" for false, "?" while not known.</summary>
        public static string ToYNString(this bool? value)
        {
            return value.HasValue ? value.Value.ToYNString() : "?";
        }
    }
}
