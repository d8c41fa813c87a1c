/*
 * Turns a maths-channel formula into a FormulaNode tree in two passes. Tokenize splits the text
 * into number, name and single-character operator tokens. The private recursive-descent Parser
 * then walks that list with one forward-only cursor, using one method per precedence level.
 * TryParse is the real entry point: any FormatException raised in either pass becomes an error
 * string, and IsValid and Parse are thin wrappers over it. A parse only succeeds when every token
 * has been consumed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Velbebex.GarraRio.Model.Maths
{
    /// <summary>
    /// Parser of maths-channel formulas: numbers, channels by letter (A..H), + - * / ^, unary minus,
    /// brackets and the functions in <see cref="Functions"/>. Parse builds a tree that evaluates
    /// sample by sample over the channel buffers.
    /// </summary>
    public static class FormulaParser
    {
        /// <summary>Function names accepted, each taking one argument.</summary>
        public static readonly IReadOnlyList<string> Functions = new[] { "abs", "sqrt", "log", "ln", "exp", "sin", "cos", "tan", "integral", "derivative" };

        /// <summary>Operators accepted.</summary>
        public static readonly IReadOnlyList<string> Operators = new[] { "+", "-", "*", "/", "^", "(", ")" };

        /// <summary>Channel letters accepted.</summary>
        public static readonly IReadOnlyList<string> Channels = new[] { "A", "B", "C", "D", "E", "F", "G", "H" };

        /// <summary>
        /// True when TryParse succeeds; the tree and the error text are discarded.
        /// </summary>
        public static bool IsValid(string formula)
        {
            return TryParse(formula, out _, out _);
        }

        /// <summary>
        /// Malformed text never throws here. Both the tokenizer and the parser signal problems with
        /// FormatException, which is caught and turned into the error message, leaving node null.
        /// Whitespace-only text fails before tokenizing.
        /// </summary>
        public static bool TryParse(string formula, out FormulaNode node, out string error)
        {
            node = null;
            error = null;
            if (string.IsNullOrWhiteSpace(formula))
            {
                error = "Empty formula";
                return false;
            }

            try
            {
                var parser = new Parser(Tokenize(formula));
                node = parser.ParseExpression();
                // ParseExpression stops at the first token it cannot continue with, so leftover
                // tokens mean trailing junk: "A B" parses A and then fails with Unexpected 'B'.
                if (!parser.AtEnd) throw new FormatException("Unexpected '" + parser.Peek + "'");
                return true;
            }
            catch (FormatException e)
            {
                error = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Throwing counterpart of TryParse; the exception carries the same message TryParse would
        /// report.
        /// </summary>
        public static FormulaNode Parse(string formula)
        {
            if (!TryParse(formula, out var node, out var error)) throw new FormatException(error);
            return node;
        }

        /// <summary>
        /// Makes a single pass over the characters, and whitespace only separates tokens. A number
        /// run takes digits and dots without counting the dots, so "1.2.3" becomes one token that
        /// double.TryParse in ParsePrimary then rejects.
        /// </summary>
        private static List<string> Tokenize(string s)
        {
            var tokens = new List<string>();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (char.IsDigit(c) || c == '.')
                {
                    int j = i;
                    while (j < s.Length && (char.IsDigit(s[j]) || s[j] == '.')) j++;
                    // An exponent is taken only when e or E is followed by a digit, or by a sign
                    // and then a digit. "2e-3" is one token, while in "2e" or "2ex" the e starts a
                    // separate name token.
                    if (j < s.Length && (s[j] == 'e' || s[j] == 'E') && j + 1 < s.Length &&
                        (char.IsDigit(s[j + 1]) || ((s[j + 1] == '-' || s[j + 1] == '+') && j + 2 < s.Length && char.IsDigit(s[j + 2]))))
                    {
                        // Skips the e and either the first digit or the sign; the loop then takes
                        // the remaining digits.
                        j += 2;
                        while (j < s.Length && char.IsDigit(s[j])) j++;
                    }

                    tokens.Add(s.Substring(i, j - i));
                    i = j;
                }
                else if (char.IsLetter(c))
                {
                    // Takes letters only, so names cannot contain digits; "A2" becomes the tokens
                    // "A" and "2".
                    int j = i;
                    while (j < s.Length && char.IsLetter(s[j])) j++;
                    tokens.Add(s.Substring(i, j - i));
                    i = j;
                }
                else if ("+-*/^()".IndexOf(c) >= 0)
                {
                    tokens.Add(c.ToString());
                    i++;
                }
                else
                {
                    throw new FormatException("Unexpected '" + c + "'");
                }
            }

            return tokens;
        }

        /// <summary>
        /// Each Parse method consumes exactly the tokens of its own rule and leaves the cursor on
        /// the first token it does not use.
        /// </summary>
        private class Parser
        {
            private readonly List<string> _tokens;
            private int _pos;

            public Parser(List<string> tokens) { _tokens = tokens; }

            public bool AtEnd => _pos >= _tokens.Count;
            /// <summary>
            /// Null at the end, so comparisons such as Peek == "+" are simply false there.
            /// </summary>
            public string Peek => AtEnd ? null : _tokens[_pos];

            private string Next()
            {
                if (AtEnd) throw new FormatException("Unexpected end of formula");
                return _tokens[_pos++];
            }

            // expression := term (('+'|'-') term)*
            public FormulaNode ParseExpression()
            {
                // The loop builds left-associative trees: "A-B-C" becomes (A-B)-C.
                var left = ParseTerm();
                while (Peek == "+" || Peek == "-")
                {
                    string op = Next();
                    left = new FormulaNode.Binary(op[0], left, ParseTerm());
                }

                return left;
            }

            // term := unary (('*'|'/') unary)*
            private FormulaNode ParseTerm()
            {
                var left = ParseUnary();
                while (Peek == "*" || Peek == "/")
                {
                    string op = Next();
                    left = new FormulaNode.Binary(op[0], left, ParseUnary());
                }

                return left;
            }

            // unary := '-' unary | power
            private FormulaNode ParseUnary()
            {
                // Unary minus binds looser than ^, so "-A^2" parses as -(A^2). Unary plus is
                // dropped without making a node.
                if (Peek == "-") { Next(); return new FormulaNode.Negate(ParseUnary()); }
                if (Peek == "+") { Next(); return ParseUnary(); }
                return ParsePower();
            }

            // power := primary ('^' unary)?
            private FormulaNode ParsePower()
            {
                // The exponent is parsed by ParseUnary, which reaches ParsePower again. This makes
                // ^ right-associative and allows a signed exponent: "2^-3^2" is 2^(-(3^2)).
                var b = ParsePrimary();
                if (Peek == "^")
                {
                    Next();
                    return new FormulaNode.Binary('^', b, ParseUnary());
                }

                return b;
            }

            private FormulaNode ParsePrimary()
            {
                string t = Next();
                if (t == "(")
                {
                    var inner = ParseExpression();
                    if (Next() != ")") throw new FormatException("Missing ')'");
                    return inner;
                }

                // A token starting with a digit or a dot can only come from the number branch of
                // Tokenize.
                if (char.IsDigit(t[0]) || t[0] == '.')
                {
                    if (!double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out double v))
                        throw new FormatException("Bad number '" + t + "'");
                    return new FormulaNode.Constant(v);
                }

                // A channel must be a single upper-case letter from Channels and maps to index 0
                // to 7 (A is 0, H is 7). A lower-case "a" falls through to the name lookup and is
                // rejected as unknown.
                if (t.Length == 1 && char.IsUpper(t[0]) && Channels.Contains(t))
                    return new FormulaNode.Channel(t[0] - 'A');

                // Function names and pi are matched regardless of case.
                string name = t.ToLowerInvariant();
                if (Functions.Contains(name))
                {
                    // A function name must be followed by a bracketed argument, so "sin A" fails
                    // here.
                    if (Next() != "(") throw new FormatException("'(' expected after " + t);
                    var argument = ParseExpression();
                    if (Next() != ")") throw new FormatException("Missing ')'");
                    return new FormulaNode.Function(name, argument);
                }

                if (name == "pi") return new FormulaNode.Constant(Math.PI);
                throw new FormatException("Unknown name '" + t + "'");
            }
        }
    }
}
