/*
 * Recursive-descent evaluator for decimal arithmetic: Sum handles + and -, Product handles *, /
 * and %, and Factor handles unary minus, parentheses and numbers, so multiplication binds tighter
 * and equal operators group left to right. All three share the pos cursor over the space-stripped
 * expression; DoCal resets it and requires the whole string to be consumed.
 */
using System;
using System.Globalization;

namespace Meta
{
    /// <summary>
    /// 四则运算表达式(+ - * / % 与括号)的计算, 各运算由 IOper 实现(OperAdd 等)
    /// </summary>
    public class Calculator
    {
        private readonly string expression;
        private int pos;

        public Calculator(string expression)
        {
            // Spaces are removed up front so the parsers never skip whitespace; null becomes
            // empty, which Factor rejects with FormatException.
            this.expression = expression == null ? "" : expression.Replace(" ", "");
        }

        public static object Calculate(string expression)
        {
            return new Calculator(expression).DoCal();
        }

        public object DoCal()
        {
            pos = 0;
            object result = Sum();
            // Leftover characters, as in "2)" or "3a", raise FormatException.
            if (pos < expression.Length) throw new FormatException("表达式错误: " + expression);
            return result;
        }

        private object Sum()
        {
            // Example: for "2+3*4", Product returns 2, then '+' makes a second Product evaluate
            // 3*4 = 12, giving 14.
            object left = Product();
            while (pos < expression.Length && (expression[pos] == '+' || expression[pos] == '-'))
            {
                IOper oper = expression[pos++] == '+' ? (IOper)new OperAdd() : new OperDec();
                left = oper.Oper(left, Product());
            }
            return left;
        }

        private object Product()
        {
            object left = Factor();
            while (pos < expression.Length && "*/%".IndexOf(expression[pos]) >= 0)
            {
                char c = expression[pos++];
                IOper oper = c == '*' ? (IOper)new OperRide() : c == '/' ? (IOper)new OperDiv() : new OperRem();
                left = oper.Oper(left, Factor());
            }
            return left;
        }

        private object Factor()
        {
            if (pos < expression.Length && expression[pos] == '-')
            {
                pos++;
                // Unary minus is 0 minus the factor, so "--2" gives 2 and "-2*3" gives -6.
                return new OperDec().Oper(0, Factor());
            }
            if (pos < expression.Length && expression[pos] == '(')
            {
                pos++;
                object value = Sum();
                if (pos >= expression.Length || expression[pos] != ')') throw new FormatException("表达式错误: " + expression);
                pos++;
                return value;
            }
            int start = pos;
            while (pos < expression.Length && (char.IsDigit(expression[pos]) || expression[pos] == '.')) pos++;
            if (start == pos) throw new FormatException("表达式错误: " + expression);
            // Invariant culture keeps '.' as the decimal point on any server locale; "1.2.3"
            // passes the scan but fails in decimal.Parse.
            return decimal.Parse(expression.Substring(start, pos - start), CultureInfo.InvariantCulture);
        }
    }
}
