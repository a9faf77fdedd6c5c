/*
 * Looks up the labeller registered for a format id and, when one exists, has it tag the io with
 * the format name and then name the given components; the result tells whether a labeller was
 * found.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Domains
{
    public sealed class FormatsLabeller
    {
        public bool LabelFormats(Io io, Component[] components, FormatId formatId)
        {
            PriroraAssert.Assert(io != null,       $"{nameof(io)} != null");
            PriroraAssert.Assert(components != null, $"{nameof(components)} != null");
            PriroraAssert.Assert(formatId != null,   $"{nameof(formatId)} != null");

            var formatLabeller = FormatLabellersProviderRegistry.Instance.GetLabellerForFormat(formatId);
            // Without a registered labeller nothing is tagged or named.
            if (formatLabeller == null)
            {
                return false;
            }

            formatLabeller.TagIoWithFormatName(io);
            formatLabeller.NameFormattedComponents(components);

            return true;
        }
    }
}
