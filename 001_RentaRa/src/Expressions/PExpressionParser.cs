/*
 * Recursive-descent parser that turns formula text into a tree of IExpression nodes. Parse resets
 * the scanner state and the identifier list, reads the first token, then descends from ParseOr
 * through one method per precedence level down to ParsePrimary. Next always keeps exactly one
 * token of lookahead in current, and the grammar methods test it with IsSymbol and IsWord before
 * consuming it. Each level loops, so chains of one operator nest to the left. Every identifier met
 * is collected in Identifiers for the caller to bind afterwards, and each call to Parse overwrites
 * the state of the previous parse.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using RentaRa.Characteristics.Expressions.Operation;
using RentaRa.Expressions.Function;

namespace RentaRa.Expressions
{
    /// <summary>
    /// Parses the formula language that the operation classes print: numbers (with an optional
    /// leading minus), dotted identifiers, + - * /, ==, gt gteq lt lteq, and, or, !, parentheses
    /// and the functions if, pow, round3 and switch3. Precedence, lowest first: or, and, ==,
    /// comparisons, + -, * /, !.
    /// </summary>
    public class PExpressionParser
    {
        /// <summary>
        /// The number format of the language: "." decimal, no grouping.
        /// </summary>
        public static readonly IFormatProvider NumberFormat = CultureInfo.InvariantCulture.NumberFormat;

        /// <summary>
        /// The formula being scanned; Parse turns a null formula into empty text.
        /// </summary>
        private string text;

        /// <summary>
        /// Index of the first character not yet consumed by the scanner.
        /// </summary>
        private int position;

        /// <summary>
        /// The lookahead token; grammar methods inspect it and call Next to consume it.
        /// </summary>
        private Token current;

        /// <summary>
        /// The identifiers of the last parsed formula, to be bound to their variables.
        /// </summary>
        public List<Identifier> Identifiers { get; private set; }

        /// <summary>
        /// Parses the formula; a syntax error raises ParserException with its line and column.
        /// </summary>
        public IExpression Parse(string formula)
        {
            // An empty or null formula gives an End token at once, so ParsePrimary throws
            // "Unexpected token" reading "end of formula".
            text = formula ?? string.Empty;
            position = 0;
            // A fresh list, so identifiers of an earlier formula are not kept.
            Identifiers = new List<Identifier>();
            Next();
            var expression = ParseOr();
            // Text left over after a complete expression is an error: in "a b", "a" is parsed as
            // an identifier and "b" is reported here.
            if (current.Kind != TokenKind.End)
            {
                throw Error("Unexpected token", "end of formula");
            }
            return expression;
        }

        #region Grammar

        private IExpression ParseOr()
        {
            // Lowest level: "a or b or c" becomes Or(Or(a, b), c).
            var left = ParseAnd();
            while (IsWord("or"))
            {
                Next();
                // The right side is parsed one level higher, so "a or b and c" gives Or(a, And(b,
                // c)).
                left = new OrOperation(left, ParseAnd());
            }
            return left;
        }

        private IExpression ParseAnd()
        {
            var left = ParseEquality();
            while (IsWord("and"))
            {
                Next();
                left = new AndOperation(left, ParseEquality());
            }
            return left;
        }

        private IExpression ParseEquality()
        {
            // Equality sits below the comparisons, so "a gt b == c lt d" gives Eq(Gt(a, b), Lt(c,
            // d)).
            var left = ParseComparison();
            while (IsSymbol("=="))
            {
                Next();
                left = new EqOperation(left, ParseComparison());
            }
            return left;
        }

        private IExpression ParseComparison()
        {
            // The loop lets comparisons chain to the left: "a lt b lt c" gives Lt(Lt(a, b), c).
            var left = ParseAdditive();
            while (true)
            {
                // The scanner reads whole words, so "gteq" is never taken for "gt"; these words
                // are keywords and cannot be identifiers.
                if (IsWord("gt"))
                {
                    Next();
                    left = new GtOperation(left, ParseAdditive());
                }
                else if (IsWord("gteq"))
                {
                    Next();
                    left = new GtEqOperation(left, ParseAdditive());
                }
                else if (IsWord("lt"))
                {
                    Next();
                    left = new LtOperation(left, ParseAdditive());
                }
                else if (IsWord("lteq"))
                {
                    Next();
                    left = new LtEqOperation(left, ParseAdditive());
                }
                else
                {
                    return left;
                }
            }
        }

        private IExpression ParseAdditive()
        {
            var left = ParseMultiplicative();
            while (IsSymbol("+") || IsSymbol("-"))
            {
                // Which operator it was must be read before Next replaces the token.
                bool add = IsSymbol("+");
                Next();
                var right = ParseMultiplicative();
                // The cast gives both branches of the conditional a common type.
                left = add ? (IExpression)new AdditionOperation(left, right) : new SubtractionOperation(left, right);
            }
            return left;
        }

        private IExpression ParseMultiplicative()
        {
            var left = ParseUnary();
            while (IsSymbol("*") || IsSymbol("/"))
            {
                bool multiply = IsSymbol("*");
                Next();
                var right = ParseUnary();
                left = multiply ? (IExpression)new MultiplicationOperation(left, right) : new DivisionOperation(left, right);
            }
            return left;
        }

        private IExpression ParseUnary()
        {
            // Prefix "!" recurses, so "!!a" nests twice, and it binds tighter than "*": "!a*b"
            // gives Mul(Not(a), b).
            if (IsSymbol("!"))
            {
                Next();
                return new NotOperator(ParseUnary());
            }
            return ParsePrimary();
        }

        private IExpression ParsePrimary()
        {
            if (current.Kind == TokenKind.Number)
            {
                var number = new Number(ParseNumber(current.Text));
                Next();
                return number;
            }
            // A binary minus has already been consumed by ParseAdditive, so only a minus in
            // operand position gets here, as in "a*-5". It must be followed by a number: "-x" and
            // "-(1)" are errors. Whitespace between the minus and the number is skipped, so "- 5"
            // also gives -5.
            if (IsSymbol("-"))
            {
                // A minus before a literal belongs to the number, as in (x*-5).
                Next();
                if (current.Kind != TokenKind.Number)
                {
                    throw Error("Unexpected token", "number");
                }
                var number = new Number(-ParseNumber(current.Text));
                Next();
                return number;
            }
            if (IsSymbol("("))
            {
                Next();
                var inner = ParseOr();
                Expect(")");
                return inner;
            }
            // A keyword in operand position, such as "and" in "1 + and", falls through to the
            // error below.
            if (current.Kind == TokenKind.Word && !IsKeyword(current.Text))
            {
                var nameToken = current;
                Next();
                // A word followed by "(" is a function call, even with whitespace between them, as
                // in "pow (2, 3)".
                if (IsSymbol("("))
                {
                    return ParseFunction(nameToken);
                }
                // Every occurrence gets its own Identifier, so a name used twice is listed twice.
                var identifier = new Identifier(nameToken.Text);
                Identifiers.Add(identifier);
                return identifier;
            }
            throw Error("Unexpected token", "number, identifier, function, '(', '!' or '-'");
        }

        private IExpression ParseFunction(Token nameToken)
        {
            var name = nameToken.Text;
            // Consumes the "(". At least one argument is required: in "pow()" ParseOr fails on
            // ")".
            Next();
            // Each argument is a full expression, so "if(a gt 0, 1, 2)" is accepted.
            var parameters = new List<IExpression> { ParseOr() };
            while (IsSymbol(","))
            {
                Next();
                parameters.Add(ParseOr());
            }
            Expect(")");

            // Names are matched exactly and case-sensitively. An unknown name is reported only
            // after its arguments have been parsed.
            switch (name)
            {
                case IfFunction.FunctionName:
                    CheckNumberParameters(nameToken, parameters, IfFunction.NumberParameters);
                    return new IfFunction(parameters);
                case PowFunction.FunctionName:
                    CheckNumberParameters(nameToken, parameters, PowFunction.NumberParameters);
                    return new PowFunction(parameters);
                case Round3Function.FunctionName:
                    CheckNumberParameters(nameToken, parameters, Round3Function.NumberParameters);
                    return new Round3Function(parameters);
                case Switch3Function.FunctionName:
                    CheckNumberParameters(nameToken, parameters, Switch3Function.NumberParameters);
                    return new Switch3Function(parameters);
                default:
                    throw new ParserException("Unknown function", nameToken.Line, nameToken.Column, name,
                        "if, pow, round3 or switch3");
            }
        }

        private static void CheckNumberParameters(Token nameToken, List<IExpression> parameters, int numberParameters)
        {
            // Only too few arguments are rejected; extra ones are passed on to the function
            // constructor.
            if (parameters.Count < numberParameters)
            {
                throw new ParserException("Too few parameters", nameToken.Line, nameToken.Column, nameToken.Text,
                    numberParameters + " parameters");
            }
        }

        #endregion

        #region Scanner

        private enum TokenKind
        {
            Number,
            Word,
            Symbol,
            End
        }

        /// <summary>
        /// A value type, so the copy held in nameToken keeps its text and position after Next
        /// changes current.
        /// </summary>
        private struct Token
        {
            public TokenKind Kind;
            public string Text;
            public int Line;
            public int Column;
        }

        /// <summary>
        /// The first symbol that matches at the position wins, so "==" must come before any shorter
        /// symbol that starts it. A lone "=" matches nothing and becomes an invalid character.
        /// </summary>
        private static readonly string[] Symbols = { "==", "+", "-", "*", "/", "!", "(", ")", "," };

        private static readonly string[] Keywords = { "and", "or", "gt", "gteq", "lt", "lteq" };

        private void Next()
        {
            // Whitespace, line breaks included, only separates tokens.
            while (position < text.Length && char.IsWhiteSpace(text[position]))
            {
                position++;
            }

            current = new Token { Line = 1, Column = 1 };
            for (int i = 0; i < position; i++)
            {
                if (text[i] == '\n')
                {
                    current.Line++;
                    current.Column = 1;
                }
                else
                {
                    current.Column++;
                }
            }

            if (position >= text.Length)
            {
                // The End token has empty text, so Error reports "end of formula" in its place.
                current.Kind = TokenKind.End;
                current.Text = string.Empty;
                return;
            }

            int start = position;
            char c = text[position];
            // A number starts with a digit, or with "." followed by a digit, so ".5" is a number
            // and a lone "." is an invalid character. "1.2.3" is scanned as "1.2" then ".3", which
            // fails as an unexpected token.
            if (char.IsDigit(c) || (c == '.' && position + 1 < text.Length && char.IsDigit(text[position + 1])))
            {
                current.Kind = TokenKind.Number;
                ScanDigits();
                if (position < text.Length && text[position] == '.')
                {
                    position++;
                    ScanDigits();
                }
                // The exponent text is only scanned here; ParseNumber decides whether the whole
                // text is a valid number.
                if (position < text.Length && (text[position] == 'e' || text[position] == 'E'))
                {
                    position++;
                    if (position < text.Length && (text[position] == '+' || text[position] == '-'))
                    {
                        position++;
                    }
                    ScanDigits();
                }
            }
            else if (char.IsLetter(c) || c == '_')
            {
                current.Kind = TokenKind.Word;
                // Dots are part of a word, so a dotted path such as "initialState.T_hot_tank_0" is
                // one identifier. A word must start with a letter or "_".
                while (position < text.Length
                    && (char.IsLetterOrDigit(text[position]) || text[position] == '_' || text[position] == '.'))
                {
                    position++;
                }
            }
            else
            {
                current.Kind = TokenKind.Symbol;
                foreach (var symbol in Symbols)
                {
                    // Compares only the symbol's length from the current position. Near the end of
                    // the text, a lone "=" does not match "==".
                    if (string.CompareOrdinal(text, position, symbol, 0, symbol.Length) == 0)
                    {
                        position += symbol.Length;
                        break;
                    }
                }
                // If the position did not move, no symbol matched, and the character is reported
                // with its line and column.
                if (position == start)
                {
                    throw new ParserException("Invalid character", current.Line, current.Column, c.ToString());
                }
            }
            current.Text = text.Substring(start, position - start);
        }

        private void ScanDigits()
        {
            while (position < text.Length && char.IsDigit(text[position]))
            {
                position++;
            }
        }

        #endregion

        #region Helpers

        private void Expect(string symbol)
        {
            if (!IsSymbol(symbol))
            {
                // Expect consumes the symbol only when it is the current token; otherwise the
                // error names the missing symbol.
                throw Error("Unexpected token", "'" + symbol + "'");
            }
            Next();
        }

        /// <summary>
        /// Builds the exception but does not throw it; the callers throw.
        /// </summary>
        private ParserException Error(string errorType, string expected)
        {
            var read = current.Kind == TokenKind.End ? "end of formula" : current.Text;
            return new ParserException(errorType, current.Line, current.Column, read, expected);
        }

        private static bool IsKeyword(string word)
        {
            return Array.IndexOf(Keywords, word) >= 0;
        }

        private bool IsSymbol(string symbol)
        {
            return current.Kind == TokenKind.Symbol && current.Text == symbol;
        }

        private bool IsWord(string word)
        {
            return current.Kind == TokenKind.Word && current.Text == word;
        }

        private double ParseNumber(string number)
        {
            double value;
            // The invariant format means "1.5" reads as 1.5 whatever the machine's culture. Float
            // allows a decimal point and an exponent.
            if (!double.TryParse(number, NumberStyles.Float, NumberFormat, out value))
            {
                // Both callers call this before Next, so the error points at the number token
                // itself.
                throw Error("Invalid number", "number");
            }
            return value;
        }

        #endregion
    }
}
