/*
 * Parses arithmetic formulas over named variables or indexed parameters into trees of IExpression
 * nodes, which are evaluated against a Single array. Parser is a recursive-descent reader.
 * ParseExpression handles + and -, ParseTerm handles *, / and ^, and ParseFactor reads signs,
 * numbers, variables, brackets and function calls. Function splits its own argument text and runs
 * a fresh Parser on each argument, and node constructors check what they can while the tree is
 * built. IsValidFormula reports whether a formula parses, reusing trees cached per thread by exact
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;

namespace ReportTemplateDesigner.ViewModel
{
    public class MathCalculator
    {
        /// <summary>
        /// ThreadStatic gives each thread its own lazily created instance, and with it its own
        /// expression cache, so the Dictionary is not shared between threads.
        /// </summary>
        [ThreadStatic]
        private static MathCalculator _instance;

        public static MathCalculator Instance
        {
            get
            {
                return _instance ?? (_instance = new MathCalculator());
            }
        }
        /// <summary>
        /// Parsed trees keyed by the exact formula text, so texts that differ only in spacing are
        /// stored separately; only successful parses are stored.
        /// </summary>
        readonly Dictionary<string, IExpression> _storedExpressions = new Dictionary<string, IExpression>();

        public interface IExpression
        {
            /// <summary>
            /// Evaluates the node with args as the positional parameter values: index 0 is x or a,
            /// index 1 is y or b, and so on.
            /// </summary>
            Single Eval(Single[] args);
        }

        private class Constant : IExpression
        {
            readonly Single _value;

            public Constant(String text)
            {
                // Invariant culture makes '.' the decimal separator whatever the current culture
                // is.
                if (!Single.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _value))
                {
                    throw new ArgumentException("'" + text + "' is not a valid number");
                }
            }

            public Single Eval(Single[] args)
            {
                return _value;
            }
        }

        private class Variable : IExpression
        {
            /// <summary>
            /// Position in the args array that this node reads.
            /// </summary>
            readonly int _index;

            public Variable(String text)
            {
                // Used for the {n} form: the text must be a non-negative integer.
                if (!Int32.TryParse(text, out _index) || _index < 0)
                {
                    throw new ArgumentException("'" + text + "' is not a valid parameter index");
                }
            }

            public Variable(int n)
            {
                _index = n;
            }

            public Single Eval(Single[] args)
            {
                // The index is checked against the supplied array only at evaluation time, so a
                // tree parsed from {5} fails only when evaluated with fewer than six values.
                if (_index >= args.Length)
                {
                    throw new ArgumentException(string.Format(
                        "MathConverter: parameter index {0} is out of range. {1} parameter(s) supplied", _index, args.Length));
                }

                return args[_index];
            }
        }

        private class BinaryOperation : IExpression
        {
            readonly IExpression _left;
            readonly Func<Single, Single, Single> _operation;
            readonly IExpression _right;

            public BinaryOperation(Char operation, IExpression left, IExpression right)
            {
                _left = left;
                _right = right;

                switch (operation)
                {
                    case '+':
                        _operation = (a, b) => a + b;
                        break;
                    case '-':
                        _operation = (a, b) => a - b;
                        break;
                    case '*':
                        _operation = (a, b) => (a * b);
                        break;
                    case '/':
                        // A divisor that is a literal constant near zero is rejected while the
                        // tree is built, as in 'x/0'; a divisor computed from other nodes is
                        // divided as Single at evaluation. Constant ignores its args, so
                        // Eval(null) is enough here.
                        var constant = right as Constant;
                        if (constant != null && constant.Eval(null).AlmostEquals(0, 0.000001f))
                        {
                            throw new ArgumentException("Invalid argument: Divisor should not be zero");
                        }

                        _operation = (a, b) => a / b;
                        break;
                    case '^':
                        // Pow computes in double and narrows the result to Single.
                        _operation = Pow;
                        break;
                    default:
                        throw new ArgumentException("Invalid operation " + operation);
                }
            }

            public Single Eval(Single[] args)
            {
                // Left is evaluated before right on every call; nothing is cached between
                // evaluations.
                return _operation(_left.Eval(args), _right.Eval(args));
            }

            private static Single Pow(Single a, Single b)
            {
                return (Single)Math.Pow(a, b);
            }
        }

        private class Negate : IExpression
        {
            readonly IExpression _param;

            public Negate(IExpression param)
            {
                _param = param;
            }

            public Single Eval(Single[] args)
            {
                return -_param.Eval(args);
            }
        }

        private class Function : IExpression
        {
            /// <summary>
            /// Names whose Math method takes two double arguments; every other reflected name is
            /// looked up with one double.
            /// </summary>
            static readonly IList<String> BinaryMathFunctions;
            static readonly Dictionary<String, Func<Single[], Single>> CustomFunctions;
            /// <summary>
            /// The keys of this table are the accepted function names. Each maps to the routine
            /// that splits and parses the argument text under that name's count rule: one
            /// expression, exactly two, at least two, or at least one.
            /// </summary>
            static readonly Dictionary<String, Func<String, IList<IExpression>>> FunctionsParamsParser;
            readonly Func<Single[], Single> _customMethod;
            readonly bool _isCustomFunction;
            readonly MethodInfo _mathMethod;
            readonly IList<IExpression> _parameters;

            static Function()
            {
                BinaryMathFunctions = new List<String>() {"pow", "log"};
                FunctionsParamsParser = new Dictionary<string, Func<String, IList<IExpression>>>
                {
                    {"sin", ParseSingleParam},
                    {"cos", ParseSingleParam},
                    {"tan", ParseSingleParam},
                    {"atan", ParseSingleParam},
                    {"sqrt", ParseSingleParam},
                    {"exp", ParseSingleParam},
                    {"abs", ParseSingleParam},
                    {"pow", ParseDoubleParams},
                    {"log", ParseDoubleParams},
                    {"ln", ParseSingleParam},
                    {"max", ParseMultiParams},
                    {"min", ParseMultiParams},
                    {"avg", ParseAtLeastOneParam}
                };
                // Names handled by local routines instead of reflection on Math; sin, cos and tan
                // pass their argument through ToRadians, atan passes its result through ToDegrees,
                // and ln calls the one-argument Math.Log.
                CustomFunctions = new Dictionary<string, Func<Single[], Single>>
                {
                    {"ln", Ln},
                    {"max", Max},
                    {"min", Min},
                    {"avg", Avg},
                    {"sin", Sin },
                    {"cos", Cos },
                    {"tan", Tan },
                    {"atan", Atan }

                };
            }

            /// <summary>
            /// name is the text before the opening bracket and paramsString the text inside the
            /// outermost brackets, e.g. 'max' and 'x, 2'.
            /// </summary>
            public Function(String name, String paramsString)
            {
                if (!FunctionsParamsParser.ContainsKey(name))
                {
                    throw new ArgumentException("Invalid operation '" + name + "'");
                }

                if (String.IsNullOrEmpty(paramsString))
                {
                    throw new ArgumentException("Invalid parameters");
                }

                if (CustomFunctions.ContainsKey(name))
                {
                    _isCustomFunction = true;
                    _customMethod = CustomFunctions[name];
                }
                else
                {
                    // The remaining names resolve to a public static Math method by capitalising
                    // the first letter, e.g. 'sqrt' becomes Math.Sqrt(double) and 'log' becomes
                    // Math.Log(double, double).
                    String methodName = Char.ToUpperInvariant(name[0]) + name.Substring(1);
                    var types = new[] { typeof(double) };
                    if (BinaryMathFunctions.Contains(name))
                    {
                        types = new[] {typeof(double), typeof(double)};
                    }
                    _mathMethod = typeof(Math).GetMethod(methodName, BindingFlags.Static | BindingFlags.Public, null,
                                                             types, null);
                    if (_mathMethod == null)
                    {
                        throw new ArgumentException("Invalid operation '" + name + "'");
                    }
                }

                var paramsParser = FunctionsParamsParser[name];
                // Arguments are parsed only after the name has been validated, and each argument
                // becomes its own subtree.
                _parameters = paramsParser(paramsString);
            }

            public Single Eval(Single[] args)
            {
                // Every argument subtree is evaluated on each call before the function runs.
                var pValues = new Single[_parameters.Count];
                for (var i = 0; i < _parameters.Count; i++)
                {
                    pValues[i] = _parameters[i].Eval(args);
                }

                var result = Single.NaN;
                if (_isCustomFunction)
                {
                    result = _customMethod(pValues);
                }
                else
                {
                    var tempResult = Double.NaN;
                    // Reflected Math methods get the first value, or the first two when there are
                    // two or more; parameter parsing has already fixed the count for these names.
                    if (pValues.Length == 1)
                    {
                        tempResult = (double)_mathMethod.Invoke(null, new object[] { pValues[0] });
                    }
                    else if (pValues.Length >= 2)
                    {
                        tempResult = (double)_mathMethod.Invoke(null,new object[] { pValues[0],pValues[1] });
                    }
                    result = (float) tempResult;
                }
                return result;
            }
            private static Single Atan(Single[] parameters)
            {
                return (Single)System.Math.Atan(parameters[0]).ToDegrees();
            }
            private static Single Avg(Single[] parameters)
            {
                return parameters.Average();
            }
            private static Single Cos(Single[] parameters)
            {

                return (Single)Math.Cos(parameters[0].ToRadians());
            }

            /// <summary>
            /// Splits argument text at commas that are not inside brackets and recurses on the rest
            /// after each split. '1,max(2,3)' gives '1' and 'max(2,3)'; '(1+2),3' gives '(1+2)' and
            /// '3'; '(1,2)', wrapped whole in brackets, is unwrapped to '1' and '2'.
            /// </summary>
            private static List<String> GetParametersFrom(String paramString)
            {
                if (paramString == null)
                {
                    throw new ArgumentNullException("paramString");
                }

                var parameterList = new List<String>();

                var posComma = paramString.IndexOf(',');
                var posLeftBracket = paramString.IndexOf('(');

                // A comma before the first '(' is a top-level split point, so the part before it
                // is one argument and the rest is split again.
                if (posComma >= 0 && posLeftBracket > posComma)
                {
                    parameterList.Add(paramString.Substring(0, posComma));
                    parameterList.AddRange(GetParametersFrom(paramString.Substring(posComma + 1)));
                    return parameterList;
                }

                // Here the first '(' comes before any comma, and scanning to the ')' that closes
                // it finds where the bracketed part ends.
                if (paramString.Contains("("))
                {
                    var matches = new Stack<char>();
                    for (var i = 0; i < paramString.Length; i++)
                    {
                        if (paramString[i] == '(')
                        {
                            matches.Push(paramString[i]);
                        }
                        else if (paramString[i] == ')')
                        {
                            // A ')' with no open '(' before it means the brackets are unbalanced.
                            if (matches.Count == 0)
                            {
                                throw new ArgumentException("'" + paramString + "' doesn't a valid paramstring");
                            }

                            matches.Pop();

                            if (matches.Count == 0)
                            {
                                // 匹配第0个字符'('和最后一个字符')'
                                if (paramString[0] == '(' && (i + 1) == paramString.Length)
                                {
                                    paramString = paramString.Substring(1, paramString.Length - 2);
                                    parameterList.AddRange(GetParametersFrom(paramString));
                                    break;
                                }

                                // After the closing bracket, the next comma at depth zero ends
                                // this argument: 'max(2,3)+1,4' splits into 'max(2,3)+1' and '4'.
                                var indexComma = IndexOfTopLevelComma(paramString, i + 1);

                                if (indexComma > 0)
                                {
                                    parameterList.Add(paramString.Substring(0, indexComma));
                                    string remainder = paramString.Substring(indexComma + 1);
                                    parameterList.AddRange(GetParametersFrom(remainder));
                                    break;
                                }

                                // With no further top-level comma, the whole remaining text is one
                                // argument.
                                parameterList.Add(paramString);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Without brackets a plain comma split gives the arguments; an empty piece, as
                    // in '1,,2', stays in the list and fails later when parsed.
                    parameterList = (paramString.Split(',')).ToList();
                }

                return parameterList;
            }
            /// <summary>
            /// Returns the index of the first comma at bracket depth zero from start onward, or -1
            /// when there is none.
            /// </summary>
            private static int IndexOfTopLevelComma(String s, int start)
            {
                var depth = 0;
                for (var k = start; k < s.Length; k++)
                {
                    if (s[k] == '(')
                    {
                        depth++;
                    }
                    else if (s[k] == ')')
                    {
                        depth--;
                    }
                    else if (s[k] == ',' && depth == 0)
                    {
                        return k;
                    }
                }

                return -1;
            }
            private static Single Ln(Single[] parameters)
            {
                return (Single)Math.Log(parameters[0]);
            }
            private static Single Max(Single[] parameters)
            {
                return parameters.Max();
            }
            private static Single Min(Single[] parameters)
            {
                return parameters.Min();
            }

            /// <summary>
            /// avg takes one or more arguments.
            /// </summary>
            private static IList<IExpression> ParseAtLeastOneParam(String paramString)
            {
                var pList = GetParametersFrom(paramString);

                if (pList.Count == 0)
                {
                    throw new ArgumentException("'" + paramString + "' doesn't contain valid parameter.");
                }

                return ParseParameter(pList);
            }

            /// <summary>
            /// pow and log take exactly two arguments, e.g. 'pow(x, 2)'.
            /// </summary>
            private static IList<IExpression> ParseDoubleParams(String paramString)
            {
                var pList = GetParametersFrom(paramString);

                if (pList.Count != 2)
                {
                    throw new ArgumentException("'" + paramString + "' doesn't contain two valid parameters.");

                }

                return ParseParameter(pList);
            }

            /// <summary>
            /// max and min need two or more arguments, so 'max(x)' is rejected at parse time.
            /// </summary>
            private static IList<IExpression> ParseMultiParams(String paramString)
            {
                var pList = GetParametersFrom(paramString);

                if (pList.Count < 2)
                {
                    throw new ArgumentException("'" + paramString + "' doesn't contain multi valid parameters.");

                }

                return ParseParameter(pList);
            }

            /// <summary>
            /// Each argument text is parsed by a fresh Parser, so an argument error carries
            /// positions relative to that argument and is then wrapped again by the outer Parser
            /// with the full text.
            /// </summary>
            private static List<IExpression> ParseParameter(IList<String> parameters)
            {
                return (from parameter in parameters
                        select new Parser().Parse(parameter)).ToList();
            }

            /// <summary>
            /// Single-argument names parse the whole text as one expression, so 'sin(1,2)' fails on
            /// the unread comma.
            /// </summary>
            private static IList<IExpression> ParseSingleParam(String paramString)
            {
                var pExp = new Parser().Parse(paramString);

                return new List<IExpression> { pExp };
            }
            private static Single Sin(Single[] parameters)
            {
              return (Single)Math.Sin(parameters[0].ToRadians());
            }

            /// <summary>
            /// Returns NaN when the argument is within a small tolerance of an odd multiple of 90,
            /// where the tangent is undefined. Truncating x/90 and moving an even result one step
            /// away from zero gives the candidate. For 90, range is 1 and the result is NaN. For
            /// 45, range 0 becomes 1, 45 is not near 90, so Math.Tan is used. For -90, range is -1,
            /// which stays odd, and the result is NaN.
            /// </summary>
            private static Single Tan(Single[] parameters)
            {
                const float angleTolerance = 0.000001f;
                int range = (int)(parameters[0] / 90);

                if (range % 2 == 0)
                {
                    range = parameters[0] < 0 ? (range - 1) : (range + 1);
                }
                float tangentOfFixed90Angle = range * 90;

                if (parameters[0].AlmostEquals(tangentOfFixed90Angle, angleTolerance))
                {
                    return Single.NaN;
                }
                return (Single)Math.Tan(parameters[0].ToRadians());
            }
        }

        /// <summary>
        /// Recursive-descent reader over one text at a time; pos is the shared cursor that every
        /// parse method advances.
        /// </summary>
        private class Parser
        {
            private int pos;
            private String text;

            /// <summary>
            /// Consumes the single variable letter at the cursor and any spaces after it.
            /// </summary>
            IExpression CreateVariable(int n)
            {
                pos++;
                SkipWhiteSpace();
                return new Variable(n);
            }

            /// <summary>
            /// Resets the cursor, parses one expression and then demands that nothing is left over.
            /// Any failure is rethrown as an ArgumentException carrying the whole text and the
            /// cursor position at the time of the error.
            /// </summary>
            public IExpression Parse(String text)
            {
                try
                {
                    pos = 0;
                    this.text = text;

                    var r = ParseExpression();
                    RequireEndOfText();
                    return r;
                }
                catch (Exception ex)
                {
                    throw new ArgumentException(
                        string.Format("MathConverter: error parsing expression '{0}'. {1} at position {2}", text,
                                      ex.Message, pos), ex);
                }
            }

            /// <summary>
            /// Reads the right operand of * and /, so '^' binds tighter there: '2*3^2' parses as
            /// 2*(3^2) = 18. Repeated carets group from the left, so '2^3^2' read here gives
            /// (2^3)^2.
            /// </summary>
            IExpression ParseCaret()
            {
                // {0} ^ {1}
                var node = ParseFactor();

                while (true)
                {
                    if (pos >= text.Length)
                    {
                        return node;
                    }

                    var c = text[pos];
                    if (c == '^')
                    {
                        pos++;

                        var right = ParseFactor();
                        node = new BinaryOperation(c, node, right);
                    }
                    else
                    {
                        return node;
                    }
                }
            }

            /// <summary>
            /// Lowest precedence level: terms joined by + or - and grouped from the left, so
            /// '5-2-1' gives (5-2)-1 = 2. It stops at the first character that is not + or - and
            /// leaves that character to the caller.
            /// </summary>
            IExpression ParseExpression()
            {
                var node = ParseTerm();

                while (true)
                {
                    if (pos >= text.Length)
                    {
                        return node;
                    }

                    var c = text[pos];
                    if (c == '+' || c == '-')
                    {
                        pos++;

                        var right = ParseTerm();
                        node = new BinaryOperation(c, node, right);
                    }
                    else
                    {
                        return node;
                    }
                }
            }

            IExpression ParseFactor()
            {
                char c;
                while (true)
                {
                    // Leading '+' signs are skipped as unary plus, with spaces allowed between
                    // them.
                    SkipWhiteSpace();
                    if (pos >= text.Length)
                    {
                        throw new ArgumentException("Unexpected end of text");
                    }

                    c = text[pos];

                    // {0} + ...
                    if (c != '+')
                    {
                        break;
                    }

                    pos++;
                }

                // {0} - ...
                if (c == '-')
                {
                    // A leading '-' wraps the next factor in Negate; a following '^' is applied
                    // afterwards by ParseTerm, so '-x^2' is read as (-x)^2.
                    pos++;
                    return new Negate(ParseFactor());
                }

                // Parse functions
                var function = ParseFunction();
                // Functions are tried before single letters, so 'abs(x)' is a call while a lone
                // 'a' is variable 0.
                if (function != null)
                {
                    return function;
                }

                // {0}
                switch (c)
                {
                    // Letters name the first four parameters: x or a is index 0, y or b is 1, z or
                    // c is 2, t or d is 3.
                    case 'x':
                    case 'a':
                        return CreateVariable(0);
                    case 'y':
                    case 'b':
                        return CreateVariable(1);
                    case 'z':
                    case 'c':
                        return CreateVariable(2);
                    case 't':
                    case 'd':
                        return CreateVariable(3);
                    case '(':
                        {
                            // A bracketed sub-expression starts a fresh + and - level, and its
                            // closing ')' is required.
                            pos++;
                            var node = ParseExpression();
                            SkipWhiteSpace();
                            Require(')');
                            SkipWhiteSpace();
                            return node;
                        }
                    case '{':
                        {
                            pos++;
                            var index = text.IndexOf('}', pos);
                            if (index < 0)
                            {
                                // The cursor is stepped back so the error position points at the
                                // '{'.
                                pos--;
                                throw new ArgumentException("Unmatched '{'");
                            }
                            if (index == pos)
                            {
                                throw new ArgumentException("Missing parameter index after '{'");
                            }

                            // The trimmed text between the braces must be a non-negative integer
                            // index, so '{ 4 }' reads args[4].
                            var node = new Variable(text.Substring(pos, index - pos).Trim());
                            pos = index + 1;
                            SkipWhiteSpace();
                            return node;
                        }

                    default:
                        // A number is digits with an optional point, matched only at the cursor,
                        // e.g. '12', '12.5' or '.5'; Constant then parses the matched text.
                        var match = Regex.Match(text.Substring(pos), @"^(\d+\.?\d*|\d*\.?\d+)");
                        if (!match.Success)
                        {
                            throw new ArgumentException(string.Format("Unexpeted character '{0}'", c));
                        }

                        pos += match.Length;
                        SkipWhiteSpace();
                        return new Constant(match.Value);
                }
            }

            IExpression ParseFunction()
            {
                // A call needs two lowercase letters at the cursor and at least one more character
                // after them; otherwise null lets the caller try the other forms.
                if (!(Char.IsLower(text[pos])) || pos + 2 >= text.Length
                    || !(Char.IsLower(text[pos + 1])))
                {
                    return null;
                }

                // The name is everything from the cursor up to the first '(' found at or after the
                // third character.
                var posBracket = text.IndexOf('(', pos + 2);

                if (posBracket < pos + 2)
                {
                    return null;
                }

                var name = text.Substring(pos, posBracket - pos);
                var matchs = new Stack<char>();

                // Counts brackets from the opening '(' to find its matching ')'; the text between
                // them becomes the argument string and the cursor moves past the ')'. Without a
                // matching ')' null is returned and pos is left unchanged.
                for (var i = posBracket; i < text.Length; i++)
                {
                    switch (text[i])
                    {
                        case '(':
                            matchs.Push(text[i]);
                            break;
                        case ')':
                            if (matchs.Count > 1)
                            {
                                matchs.Pop();
                                break;
                            }
                            if (matchs.Count == 1)
                            {
                                var paramString = text.Substring(posBracket + 1, i - posBracket - 1);
                                pos = i + 1;
                                SkipWhiteSpace();

                                return new Function(name, paramString);
                            }
                            break;
                    }
                }

                return null;
            }

            /// <summary>
            /// Middle precedence level: factors joined by *, / or ^ and grouped from the left, so
            /// '8/2*2' gives (8/2)*2 = 8.
            /// </summary>
            IExpression ParseTerm()
            {
                // {0} * {1}
                var node = ParseFactor();

                while (true)
                {
                    if (pos >= text.Length)
                    {
                        return node;
                    }

                    var c = text[pos];
                    switch (c)
                    {
                        case '*':
                        case '/':
                            pos++;
                            var right1 = ParseCaret();
                            node = new BinaryOperation(c, node, right1);
                            break;
                        case '^':
                            pos++;
                            // A '^' met at this level takes just the next factor as its right
                            // operand.
                            var right2 = ParseFactor();
                            node = new BinaryOperation(c, node, right2);
                            break;
                        default:
                            return node;
                    }
                }
            }

            /// <summary>
            /// Consumes c at the cursor, or fails with an 'Expected' message.
            /// </summary>
            void Require(Char c)
            {
                if (pos >= text.Length || text[pos] != c)
                {
                    throw new ArgumentException("Expected '" + c + "'");
                }

                pos++;
            }

            /// <summary>
            /// Any unread character, such as a ')' with no '(' after a complete expression, fails
            /// the whole parse.
            /// </summary>
            void RequireEndOfText()
            {
                if (pos != text.Length)
                {
                    throw new ArgumentException("Unexpected character '" + text[pos] + "'");
                }
            }

            void SkipWhiteSpace()
            {
                while (pos < text.Length && Char.IsWhiteSpace(text[pos]))
                {
                    pos++;
                }
            }
        }

        /// <summary>
        /// Blank or whitespace-only text is invalid without parsing. Otherwise a parse error is
        /// written to the console and gives false, and a successful parse stays in the cache.
        /// </summary>
        public Boolean IsValidFormula(String formula)
        {
            if (string.IsNullOrWhiteSpace(formula))
            {
                return false;
            }

            var result = false;
            
            try
            {
                Parse(formula);
                result = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0}", ex.Message);
            }
            
            return result;
        }

        /// <summary>
        /// A tree found for the exact text is returned as is; otherwise the text is parsed and
        /// stored. A parse that throws stores nothing, so invalid text is parsed again on each
        /// call.
        /// </summary>
        private IExpression Parse(string s)
        {
            IExpression pExp;
            if (_storedExpressions.TryGetValue(s, out pExp))
            {
                return pExp;
            }

            // Parse and save in cache
            pExp = new Parser().Parse(s);
            _storedExpressions[s] = pExp;

            return pExp;
        }
    }
}
