/*
 * Holds one shared forwarding point: a provider registered once receives every format-labeller
 * lookup, and lookups return null until then.
 */
namespace PRIRORA.SolraLor {

  public class FormatLabellersProvider : IProvidesFormatLabellers {
    private IProvidesFormatLabellers previousLine;

    private FormatLabellersProvider() {}

    /// <summary>
    /// The lazy wrapper builds the single instance on first access to Instance.
    /// </summary>
    private static readonly System.Lazy<FormatLabellersProvider> childWrapper = new System.Lazy<FormatLabellersProvider>(() => new FormatLabellersProvider());

    public static FormatLabellersProvider Instance => FormatLabellersProvider.childWrapper.Value;

    public void RegisterProvider(IProvidesFormatLabellers provider) {
      PRIRORA.UtilsLib.PriroraAssert.Assert(previousLine == null, "Provider already set.");
      previousLine = provider;
    }

    public ILabelsFormat GetLabellerForFormat(PRIRORA.NetworkTypes.FormatId formatId) {
      // Reading the field once means the null check and the call see the same provider.
      IProvidesFormatLabellers previousLine = this.previousLine;
      return previousLine != null ? previousLine.GetLabellerForFormat(formatId) : null;
    }
  }

}
