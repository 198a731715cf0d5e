// Stands in for Excel's calculation of a formula: constants, references and defined names, the operators + - * /, the
// functions the project writes into names and formulas (MAX, MIN, IF, NA, ISTEXT) and the worksheet functions a loaded
// XLL add-in registers. Errors are the boxed int codes Excel hands to managed code; arrays are 1-based object[,].
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    internal class Formula
    {
        internal const int ErrorNull = -2146826288, ErrorDiv0 = -2146826281, ErrorValue = -2146826273, ErrorRef = -2146826265,
            ErrorName = -2146826259, ErrorNum = -2146826252, ErrorNA = -2146826246;

        private static readonly Dictionary<string, int> errors = new Dictionary<string, int>
        {
            { "#NULL!", ErrorNull }, { "#DIV/0!", ErrorDiv0 }, { "#VALUE!", ErrorValue }, { "#REF!", ErrorRef },
            { "#NAME?", ErrorName }, { "#NUM!", ErrorNum }, { "#N/A", ErrorNA }
        };

        private static readonly Regex constantRx = new Regex(@"\G(?:(?<n>(?:[0-9]+(?:\.[0-9]*)?|\.[0-9]+)(?:[eE][+-]?[0-9]+)?)|(?<s>""(?:[^""]|"""")*"")|(?<e>#[A-Za-z0-9/]+[!?]?))");
        private static readonly Regex wordRx = new Regex(@"\G(?:'(?:[^']|'')*'!|[A-Za-z0-9_.\\]+!)?[A-Za-z0-9_.$:\\?]+");

        private readonly _Worksheet sheet;
        private readonly string text;
        private int at;

        private Formula(_Worksheet sheet, string text)
        {
            this.sheet = sheet;
            this.text = text;
        }

        /// <summary>
        /// The value of a formula (with or without '=') on a sheet: a Range for a reference, else a number, text, TRUE/FALSE,
        /// an error code or an array. What it cannot read, or a function nobody registered, gives #NAME?.
        /// </summary>
        internal static object Evaluate(_Worksheet sheet, string formula)
        {
            var parser = new Formula(sheet, formula.Trim());
            if (parser.text.StartsWith("=")) parser.at = 1;
            object value = parser.Sum();
            parser.Take();
            return parser.at < parser.text.Length ? ErrorName : value;
        }

        /// <summary>An array as a formula writes it: {a,b;c,d}.</summary>
        internal static string ArrayConstant(Array array)
        {
            int columns = array.Rank == 2 ? array.GetLength(1) : array.Length;
            var builder = new StringBuilder("{");
            int i = 0;
            foreach (object item in array)
            {
                if (i > 0) builder.Append(i % columns == 0 ? ";" : ",");
                builder.Append(Literal(item));
                i++;
            }
            return builder.Append("}").ToString();
        }

        /// <summary>A value as a formula writes it: text quoted, TRUE/FALSE, an error (code or ErrorWrapper) as its literal.</summary>
        internal static string Literal(object value)
        {
            if (value is string s) return "\"" + s.Replace("\"", "\"\"") + "\"";
            if (value is bool b) return b ? "TRUE" : "FALSE";
            if (value is ErrorWrapper wrapper) value = wrapper.ErrorCode;
            if (value is int code && errors.ContainsValue(code)) return errors.First(e => e.Value == code).Key;
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The element at 0-based row r, column c of a value, as an array formula's cell shows it: a scalar repeats, a one-row
        /// or one-column array repeats along it; past an array's end it is #N/A.
        /// </summary>
        internal static object Element(object value, int r, int c)
        {
            if (value is Range range) value = range.Value2;
            if (!(value is object[,] array)) return value;
            int rows = array.GetLength(0), columns = array.GetLength(1);
            if (rows == 1) r = 0;
            if (columns == 1) c = 0;
            return r < rows && c < columns ? array[array.GetLowerBound(0) + r, array.GetLowerBound(1) + c] : ErrorNA;
        }

        private object Sum()
        {
            object value = Product();
            for (char op; (op = Take('+', '-')) != '\0';)
            {
                value = Arithmetic(value, Product(), op == '+' ? (Func<double, double, object>)((a, b) => a + b) : (a, b) => a - b);
            }
            return value;
        }

        private object Product()
        {
            object value = Unary();
            for (char op; (op = Take('*', '/')) != '\0';)
            {
                value = Arithmetic(value, Unary(), op == '*' ? (Func<double, double, object>)((a, b) => a * b) : (a, b) => b == 0 ? (object)ErrorDiv0 : a / b);
            }
            return value;
        }

        private object Unary()
        {
            if (Take('-') != '\0') return Arithmetic(0.0, Unary(), (a, b) => a - b);
            return Take('+') != '\0' ? Unary() : Primary();
        }

        private object Primary()
        {
            if (Take('(') != '\0')
            {
                object inner = Sum();
                Take(')');
                return inner;
            }
            if (Take('{') != '\0') return ArrayConstant();
            object constant = Constant();
            if (constant != null) return constant;
            string word = Word();
            if (word.Length == 0) return ErrorName;
            if (Take('(') != '\0') return Call(word, Arguments());
            if (word.Equals("TRUE", StringComparison.OrdinalIgnoreCase)) return true;
            if (word.Equals("FALSE", StringComparison.OrdinalIgnoreCase)) return false;
            Range range = sheet.TryResolve(word);
            if (range != null) return range;
            Name name = sheet.Book.FindName(word, (Worksheet)sheet);
            return name == null ? ErrorName : Evaluate(name.Scope ?? sheet, (string)name.RefersTo);
        }

        /// <summary>Skips blanks, then takes one of the characters if it comes next; '\0' when none does.</summary>
        private char Take(params char[] any)
        {
            while (at < text.Length && char.IsWhiteSpace(text[at])) at++;
            if (at >= text.Length || !any.Contains(text[at])) return '\0';
            return text[at++];
        }

        /// <summary>A number, "text" or #error next; null when none comes.</summary>
        private object Constant()
        {
            Take();
            Match m = constantRx.Match(text, at);
            if (!m.Success) return null;
            at += m.Length;
            if (m.Groups["n"].Success) return double.Parse(m.Value, CultureInfo.InvariantCulture);
            if (m.Groups["s"].Success) return m.Value.Substring(1, m.Length - 2).Replace("\"\"", "\"");
            return errors.TryGetValue(m.Value.ToUpperInvariant(), out int code) ? code : ErrorName;
        }

        /// <summary>A reference, defined name or function name next (with its "Sheet!" or "'Sheet'!"); empty when none comes.</summary>
        private string Word()
        {
            Take();
            Match m = wordRx.Match(text, at);
            at += m.Length;
            return m.Value;
        }

        /// <summary>{a,b;c,d} after its '{': constants, rows split by ';'.</summary>
        private object ArrayConstant()
        {
            var rows = new List<List<object>> { new List<object>() };
            for (char separator = ','; separator == ',' || separator == ';'; separator = Take(',', ';', '}'))
            {
                if (separator == ';') rows.Add(new List<object>());
                bool negative = Take('-') != '\0';
                object item = Constant();
                if (item == null)
                {
                    string word = Word();
                    item = word.Equals("TRUE", StringComparison.OrdinalIgnoreCase) ? true : word.Equals("FALSE", StringComparison.OrdinalIgnoreCase) ? (object)false : ErrorName;
                }
                rows[rows.Count - 1].Add(negative && item is double d ? -d : item);
            }
            int columns = rows.Max(r => r.Count);
            object[,] array = NewArray(rows.Count, columns);
            for (int r = 0; r < rows.Count; r++)
                for (int c = 0; c < columns; c++)
                    array[r + 1, c + 1] = c < rows[r].Count ? rows[r][c] : ErrorNA;
            return array;
        }

        /// <summary>The arguments after '(' up to ')'; one left empty is Type.Missing.</summary>
        private List<object> Arguments()
        {
            var arguments = new List<object>();
            if (Take(')') != '\0') return arguments;
            do
            {
                Take();
                arguments.Add(at < text.Length && (text[at] == ',' || text[at] == ')') ? Type.Missing : Sum());
            }
            while (Take(',') != '\0');
            Take(')');
            return arguments;
        }

        private object Call(string function, List<object> arguments)
        {
            switch (function.ToUpperInvariant())
            {
                case "MAX":
                    return Extreme(arguments, numbers => numbers.Max());
                case "MIN":
                    return Extreme(arguments, numbers => numbers.Min());
                case "NA":
                    return ErrorNA;
                case "ISTEXT":
                    return Lift(a => a[0] is string, arguments[0]);
                case "IF":
                    return Lift(a => a[0] is int error ? (object)error : Truth(a[0]) ? a[1] : a[2],
                        arguments[0], arguments.Count > 1 ? arguments[1] : true, arguments.Count > 2 ? arguments[2] : false);
            }
            AddinExpress.MSO.ADXXLLModule xll = sheet.Application.AddIns.Registering(function);
            if (xll == null) return ErrorName;
            try
            {
                return xll.CallFunction(function, arguments.ToArray());
            }
            catch (Exception)
            {
                return ErrorValue;
            }
        }

        /// <summary>MAX or MIN of the numbers among the arguments (0 when there is none); an error among them is the result.</summary>
        private static object Extreme(List<object> arguments, Func<List<double>, double> pick)
        {
            var items = arguments.Select(Value).SelectMany(v => v is object[,] array ? array.Cast<object>() : new[] { v }).ToList();
            object error = items.FirstOrDefault(v => v is int);
            if (error != null) return error;
            var numbers = items.OfType<double>().ToList();
            return numbers.Count == 0 ? 0.0 : pick(numbers);
        }

        private static bool Truth(object value)
        {
            if (value is string s) return s.Equals("TRUE", StringComparison.OrdinalIgnoreCase);
            return value is bool b ? b : Convert.ToDouble(value ?? 0.0, CultureInfo.InvariantCulture) != 0;
        }

        /// <summary>An operator on two values (element by element over arrays); an error in either is the result.</summary>
        private static object Arithmetic(object left, object right, Func<double, double, object> op)
        {
            return Lift(a =>
            {
                object x = Number(a[0]), y = Number(a[1]);
                return x is double dx && y is double dy ? op(dx, dy) : x is double ? y : x;
            }, left, right);
        }

        /// <summary>A value as a number: empty is 0, TRUE 1, text that reads as a number that number; an error stays, other text is #VALUE!.</summary>
        private static object Number(object value)
        {
            if (value == null) return 0.0;
            if (value is bool b) return b ? 1.0 : 0.0;
            if (value is string s) return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : (object)ErrorValue;
            return value is double || value is int ? value : ErrorValue;
        }

        /// <summary>f over the arguments' values; element by element, into an array as large as the largest, when any is an array.</summary>
        private static object Lift(Func<object[], object> f, params object[] arguments)
        {
            object[] values = arguments.Select(Value).ToArray();
            var arrays = values.OfType<object[,]>().ToList();
            if (arrays.Count == 0) return f(values);
            int rows = arrays.Max(a => a.GetLength(0)), columns = arrays.Max(a => a.GetLength(1));
            object[,] result = NewArray(rows, columns);
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < columns; c++)
                    result[r + 1, c + 1] = f(values.Select(v => Element(v, r, c)).ToArray());
            return result;
        }

        private static object Value(object value) => value is Range range ? range.Value2 : value;

        private static object[,] NewArray(int rows, int columns) =>
            (object[,])Array.CreateInstance(typeof(object), new[] { rows, columns }, new[] { 1, 1 });
    }
}
