/*
 * Turns expression text into tokens, one per call to Scan. Scan skips whitespace, notes where the
 * token starts and lets ScanKind move the shared position to its end. ScanKind picks the token
 * class from the first character and hands numbers to ScanNumber and quoted literals to
 * ScanQuoted, both of which read ahead through Peek. Position, line and line start carry over
 * between calls, so tokens must be read in order from one Scanner.
 */
namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// A token of the expression text. Lines and columns count from 1.
    /// </summary>
    internal class Token
    {
        /// <summary>
        /// One of the Scanner kind constants below.
        /// </summary>
        public int kind;
        /// <summary>
        /// Zero-based offset of the first character; val is the raw slice from there, so literals
        /// keep their quotes, any leading @ and their escapes.
        /// </summary>
        public int pos;
        public int line;
        public int col;
        public string val;
    }

    /// <summary>
    /// Splits expression text into tokens: identifiers (keywords included), integer and real
    /// numbers, "strings" with backslash escapes, @"verbatim strings", 'c'haracters and the
    /// operator symbols. A character that starts no token makes an invalid token.
    /// </summary>
    internal class Scanner
    {
        internal const int EofKind = 0;
        internal const int IdentKind = 1;
        internal const int IntKind = 2;
        internal const int RealKind = 3;
        internal const int StringKind = 4;
        internal const int CharKind = 5;
        internal const int SymbolKind = 6;
        internal const int InvalidKind = 7;

        /// <summary>
        /// Two-character symbols come before the one-character ones that start them, since the
        /// first match wins: "&lt;=" gives one token, not "&lt;" and then "=".
        /// </summary>
        private static readonly string[] Symbols = { "<>", ">=", "<=", "<<", ">>", "<", ">", "=", "+", "-", "*", "/", "\\", "(", ")", ",", ".", "!" };

        private readonly string _text;
        private int _pos;
        private int _line = 1;
        /// <summary>
        /// Offset just after the last newline passed, from which Scan works out the column.
        /// </summary>
        private int _lineStart;

        internal Scanner(string text)
        {
            this._text = text;
        }

        internal Token Scan()
        {
            while (this._pos < this._text.Length && char.IsWhiteSpace(this._text[this._pos]))
            {
                // Only this loop counts lines, so a newline inside a quoted literal does not
                // advance the line of later tokens.
                if (this._text[this._pos] == '\n')
                {
                    this._line++;
                    this._lineStart = this._pos + 1;
                }

                this._pos++;
            }

            int start = this._pos;
            int kind = this.ScanKind();
            // Column example: in "a\n  b" the newline at offset 1 sets _lineStart to 2, b starts
            // at 4, so its column is 4 - 2 + 1 = 3.
            return new Token
            {
                kind = kind,
                pos = start,
                line = this._line,
                col = start - this._lineStart + 1,
                val = this._text.Substring(start, this._pos - start)
            };
        }

        private int ScanKind()
        {
            // Nothing is consumed at the end, so each further call gives another empty end token.
            if (this._pos >= this._text.Length)
                return EofKind;

            char c = this._text[this._pos];
            if (char.IsLetter(c) || c == '_')
            {
                while (this._pos < this._text.Length && (char.IsLetterOrDigit(this._text[this._pos]) || this._text[this._pos] == '_'))
                    this._pos++;
                return IdentKind;
            }

            if (char.IsDigit(c))
                return this.ScanNumber();

            if (c == '"')
                return this.ScanQuoted('"', false) ? StringKind : InvalidKind;

            if (c == '@' && this.Peek(1) == '"')
            {
                // Skips the @ so ScanQuoted starts on the quote; the @ still belongs to the token
                // text.
                this._pos++;
                return this.ScanQuoted('"', true) ? StringKind : InvalidKind;
            }

            if (c == '\'')
                return this.ScanQuoted('\'', false) ? CharKind : InvalidKind;

            foreach (var symbol in Symbols)
            {
                if (string.CompareOrdinal(this._text, this._pos, symbol, 0, symbol.Length) == 0)
                {
                    this._pos += symbol.Length;
                    return SymbolKind;
                }
            }

            // A character that starts no token is consumed alone, so scanning always moves on.
            this._pos++;
            return InvalidKind;
        }

        private int ScanNumber()
        {
            // Example "12.5e-3": digits 12, then a dot before 5 makes it real, then e before - and
            // 3 takes the exponent. "1." before a non-digit stays an integer and leaves the dot to
            // be scanned as a symbol; "1e" with no digit after also stays an integer.
            int kind = IntKind;
            this.SkipDigits();
            if (this.Peek(0) == '.' && char.IsDigit(this.Peek(1)))
            {
                kind = RealKind;
                this._pos++;
                this.SkipDigits();
            }

            char sign = this.Peek(1);
            if ((this.Peek(0) == 'e' || this.Peek(0) == 'E') && (char.IsDigit(sign) || ((sign == '+' || sign == '-') && char.IsDigit(this.Peek(2)))))
            {
                kind = RealKind;
                // Skips the e and its sign, or the e and the first exponent digit when there is no
                // sign.
                this._pos += 2;
                this.SkipDigits();
            }

            return kind;
        }

        /// <summary>
        /// Moves past a quoted literal whose opening quote is at the current position. In a
        /// verbatim string a doubled quote is part of the text; elsewhere a backslash escapes the
        /// next character. Gives false when the closing quote is missing.
        /// </summary>
        private bool ScanQuoted(char quote, bool verbatim)
        {
            this._pos++;
            while (this._pos < this._text.Length)
            {
                char c = this._text[this._pos++];
                if (!verbatim && c == '\\')
                {
                    // The escaped character is skipped whatever it is, so \" does not end the
                    // literal.
                    this._pos++;
                }
                else if (c == quote)
                {
                    if (!verbatim || this.Peek(0) != quote)
                        return true;
                    // A quote followed by another quote in a verbatim string is one doubled quote:
                    // both are consumed and scanning goes on.
                    this._pos++;
                }
            }

            // A trailing backslash can push the position one past the end; resetting it keeps the
            // Substring in Scan in range, and the rest of the text becomes the invalid token.
            this._pos = this._text.Length;
            return false;
        }

        private void SkipDigits()
        {
            while (char.IsDigit(this.Peek(0)))
                this._pos++;
        }

        private char Peek(int offset)
        {
            int index = this._pos + offset;
            // Past the end this gives '\0', which is neither a digit nor a quote, so all lookahead
            // stops there.
            return index < this._text.Length ? this._text[index] : '\0';
        }
    }
}
