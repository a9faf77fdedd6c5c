using System.Collections.Generic;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// One typed line split into tokens at white space. A token in single or double quotes keeps
    /// its spaces and loses the quotes.
    /// </summary>
    internal sealed class CommandLine
    {
        internal static readonly CommandLine Empty = new CommandLine(string.Empty);

        private readonly string text;
        private readonly List<Token> tokens = new List<Token>();
        private int next;

        internal CommandLine(string text)
        {
            this.text = text;
            int i = 0;
            while (i < text.Length)
            {
                if (char.IsWhiteSpace(text[i]))
                {
                    i++;
                    continue;
                }
                int start = i;
                char quote = text[i];
                if (quote == '\'' || quote == '"')
                {
                    int end = text.IndexOf(quote, start + 1);
                    if (end < 0)
                    {
                        end = text.Length;
                    }
                    tokens.Add(new Token(text.Substring(start + 1, end - start - 1), start, true));
                    i = end + 1;
                    continue;
                }
                while (i < text.Length && !char.IsWhiteSpace(text[i]))
                {
                    i++;
                }
                tokens.Add(new Token(text.Substring(start, i - start), start, false));
            }
        }

        internal bool AtEnd
        {
            get { return next >= tokens.Count; }
        }

        /// <summary>The next token without taking it; null at the end of the line.</summary>
        internal string Peek()
        {
            return AtEnd ? null : tokens[next].Text;
        }

        /// <summary>Takes the next token; an empty string at the end of the line.</summary>
        internal string Next()
        {
            return AtEnd ? string.Empty : tokens[next++].Text;
        }

        /// <summary>Takes the rest of the line as typed, quotes included.</summary>
        internal string Rest()
        {
            if (AtEnd)
            {
                return string.Empty;
            }
            string rest = text.Substring(tokens[next].Start).TrimEnd();
            next = tokens.Count;
            return rest;
        }

        /// <summary>Takes the tokens left on the line.</summary>
        internal List<Token> TakeRest()
        {
            var rest = tokens.GetRange(next, tokens.Count - next);
            next = tokens.Count;
            return rest;
        }

        internal struct Token
        {
            internal Token(string text, int start, bool quoted)
            {
                Text = text;
                Start = start;
                Quoted = quoted;
            }

            internal string Text { get; }
            internal int Start { get; }
            internal bool Quoted { get; }
        }
    }
}
