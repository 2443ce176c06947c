/*
 * Binary arithmetic operators behind the IOper interface. Each one turns both operands into text
 * with ToString and parses that text as a decimal, so a null operand throws and a non-numeric one
 * fails to parse.
 */
namespace Meta{
    public class OperAdd: IOper{
        #region IOperExpr 成员
        public object Oper(object o1, object o2){
            decimal d1 = decimal.Parse(o1.ToString());
            decimal d2 = decimal.Parse(o2.ToString());
            return d1 + d2;
        }
        #endregion
    }

    public class OperDec: IOper{
        #region IOperExpr 成员

        public object Oper(object o1, object o2){
            decimal d1 = decimal.Parse(o1.ToString());
            decimal d2 = decimal.Parse(o2.ToString());
            return d1 - d2;
        }

        #endregion
    }

    public class OperRide: IOper{
        #region IOperExpr 成员

        public object Oper(object o1, object o2){
            decimal d1 = decimal.Parse(o1.ToString());
            decimal d2 = decimal.Parse(o2.ToString());
            return d1 * d2;
        }

        #endregion
    }

    public class OperDiv: IOper{
        #region IOperExpr 成员

        public object Oper(object o1, object o2){
            decimal d1 = decimal.Parse(o1.ToString());
            decimal d2 = decimal.Parse(o2.ToString());
            // A zero divisor gives a boxed int 0 rather than an exception, while other results are
            // boxed decimals.
            if (d2 == 0) return 0;
            return d1 / d2;
        }

        #endregion
    }

    public class OperRem: IOper{
        #region IOperExpr 成员

        public object Oper(object o1, object o2){
            decimal d1 = decimal.Parse(o1.ToString());
            decimal d2 = decimal.Parse(o2.ToString());
            if (d2 == 0) return 0;
            return d1 % d2;
        }

        #endregion
    }

    public class OperDecNo0: IOper{
        #region IOperExpr 成员

        public object Oper(object o1, object o2){
            decimal d1 = decimal.Parse(o1.ToString());
            decimal d2 = decimal.Parse(o2.ToString());
            // If either operand is zero the result is 0, otherwise it is plain subtraction: (5, 3)
            // gives 2, but (5, 0) and (0, 3) both give 0.
            if (d2 == 0 || d1 == 0) return 0;
            return d1 - d2;
        }

        #endregion
    }
}
