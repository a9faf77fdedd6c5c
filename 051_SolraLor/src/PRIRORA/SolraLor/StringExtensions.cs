/*
 * Builds decorated strings for network objects. ToDecoratedString defaults to the SingleLine flag,
 * and Assemble joins the standard parts with no separator and adds the verbose parts only when
 * Verbose is set.
 */
using System.Linq;
using System.Text;
using System;

namespace PRIRORA.SolraLor
{
    public static class NetDecoratableExtensions
    {
        public static string ToDecoratedString(this INetDecoratable netDecoratable)
        {
            return netDecoratable.ToDecoratedString(DecoratedStringFlags.SingleLine);
        }
    }

    public static class NetDecoratablePartsExtensions
    {
        public static string Assemble(this INetDecoratableParts parts, DecoratedStringFlags flags)
        {
            var stringBuilder = new StringBuilder();

            foreach (var part in parts.GetStandardParts(flags))
            {
                stringBuilder.Append(part);
            }

            if (flags.HasBitFlag(DecoratedStringFlags.Verbose))
            {
                // The separator goes before each verbose part, so there is no trailing one. With
                // standard parts "A" and "B" and verbose part "x", SingleLine|Verbose gives "AB
                // x", and Verbose alone puts a line break and a space before "x".
                var seperatorAction = flags.HasBitFlag(DecoratedStringFlags.SingleLine) ? (Action)(() => stringBuilder.Append(" ")) : () =>
                {
                    stringBuilder.AppendLine();
                    stringBuilder.Append(" ");
                };

                foreach (var verbosePart in parts.GetVerboseParts(flags))
                {
                    seperatorAction();
                    stringBuilder.Append(verbosePart);
                }

            }

            return stringBuilder.ToString();
        }
    }
}
