/*
 * Arithmetic for scripts. The double operations throw OverflowException when a result is infinite
 * and DivideByZeroException for a zero divisor. The object overloads of Add and Subtract first
 * unwrap ExternalReference values and turn null into NaN, unless the other operand can pass
 * through unchanged. They then dispatch on string, TimeSpan and DateTime, and all other pairs fall
 * through to the checked double versions.
 */
using System;

namespace ElleLix.QuickScript.Runtime {
    public class QuickMath
    {
        public static double Add(double left, double right)
        {
            double result = left + right;
            // Only infinity is rejected, so a NaN result, for example from a NaN input, is
            // returned unchanged.
            TestForOverflow(result);
            return result;
        }

        public static double Subtract(double left, double right)
        {
            double result = left - right;
            TestForOverflow(result);
            return result;
        }

        public static double Multiply(double left, double right)
        {
            double result = left * right;
            TestForOverflow(result);
            return result;
        }

        public static double Divide(double left, double right)
        {
            // An exact zero divisor is rejected before dividing, so 1 / 0 throws
            // DivideByZeroException instead of yielding infinity.
            if (right == 0d)
                throw new DivideByZeroException();

            double result = left / right;
            TestForOverflow(result);
            return result;
        }

        public static double Modulus(double left, double right)
        {
            if (right == 0d)
                throw new DivideByZeroException();

            // The result keeps the sign of left, e.g. -7 % 3 gives -1.
            return left % right;
        }

        private static object GetObject(object o)
        {
            // After this step every later type check sees the value an ExternalReference holds,
            // not the wrapper.
            if (!(o is ExternalReference))
                return o;

            return (o as ExternalReference).GetValue();
        }

        public static object Add(object a, object b)
        {
            a = GetObject(a);
            b = GetObject(b);

            // Null plus a string, DateTime or TimeSpan returns that operand as is. Any other case
            // involving null gives NaN.
            if (a == null && b == null)
                return double.NaN;

            if (a == null)
            {
                if (b is string || b is DateTime || b is TimeSpan)
                    return b;
                return double.NaN;
            }

            if (b == null)
            {
                if (a is string || a is DateTime || a is TimeSpan)
                    return a;
                return double.NaN;
            }

            // Any string operand turns the operation into concatenation of both
            // QuickConvert.ToString results. This check runs before the TimeSpan and DateTime
            // cases.
            if (a is string || b is string)
                return QuickConvert.ToString(a) + QuickConvert.ToString(b);

            if (a is TimeSpan)
            {
                if (b is DateTime)
                {
                    DateTime dateTime = (DateTime)b;
                    // The span is added to the UTC form and the sum converted back to local time,
                    // so it counts elapsed time across a change in UTC offset.
                    DateTime sum = dateTime.ToUniversalTime() + (TimeSpan)a;
                    return sum.ToLocalTime();
                }
                if (b is TimeSpan)
                    return (TimeSpan)a + (TimeSpan)b;

                // Any other right operand counts as seconds, e.g. a one-minute TimeSpan plus 30
                // gives 00:01:30.
                return (TimeSpan)a + TimeSpan.FromSeconds(QuickConvert.ToDouble(b));
            }

            if (a is DateTime)
            {
                if (b is TimeSpan)
                {
                    DateTime dateTime = (DateTime)a;
                    return (dateTime.ToUniversalTime() + (TimeSpan)b).ToLocalTime();
                }
                // Other right operands count as seconds and are added to the local value without
                // the UTC round trip.
                return (DateTime)a + TimeSpan.FromSeconds(QuickConvert.ToDouble(b));
            }

            // The remaining pairs become doubles and use the checked double Add.
            return Add(QuickConvert.ToDouble(a), QuickConvert.ToDouble(b));
        }

        public static object Subtract(object a, object b)
        {
            a = GetObject(a);
            b = GetObject(b);

            if (a == null && b == null)
                return double.NaN;

            if (a == null)
            {
                // Unlike Add, only a string passes through when the other operand is null, so null
                // minus a DateTime gives NaN.
                if (!(b is string))
                    return double.NaN;
                return b;
            }

            if (b == null)
            {
                if (!(a is string))
                    return double.NaN;
                return a;
            }

            if (a is TimeSpan)
            {
                if (b is TimeSpan)
                    return (TimeSpan)a - (TimeSpan)b;

                // A numeric right operand is subtracted as seconds, e.g. 00:01:30 minus 30 gives
                // 00:01:00.
                return (TimeSpan)a - TimeSpan.FromSeconds(QuickConvert.ToDouble(b));
            }

            if (a is DateTime)
            {
                if (b is TimeSpan)
                {
                    DateTime dateTime = (DateTime)a;
                    DateTime difference = dateTime.ToUniversalTime() - (TimeSpan)b;
                    return difference.ToLocalTime();
                }
                if (b is DateTime)
                {
                    DateTime dateTime = (DateTime)a;
                    // Two DateTimes give a TimeSpan, both taken in UTC, so a change in UTC offset
                    // between them does not skew the difference.
                    return dateTime.ToUniversalTime() - ((DateTime)b).ToUniversalTime();
                }
                return (DateTime)a - TimeSpan.FromSeconds(QuickConvert.ToDouble(b));
            }

            return Subtract(QuickConvert.ToDouble(a), QuickConvert.ToDouble(b));
        }

        public static double Pow(double a, double b)
        {
            // A zero base yields 0 for every exponent, e.g. Pow(0, 0) is 0, and Pow(0, -1) is 0
            // instead of infinity.
            double result;
            // A negative base with a fractional exponent yields 0 instead of Math.Pow's NaN, e.g.
            // Pow(-8, 0.5) is 0 while Pow(-2, 3) is -8.
            if (a < 0d)
                result = (b != Math.Floor(b)) ? 0d : Math.Pow(a, b);
            else
                result = (a == 0d) ? 0d : Math.Pow(a, b);

            TestForOverflow(result);
            return result;
        }

        private static void TestForOverflow(double d)
        {
            // Both positive and negative infinity throw, e.g. double.MaxValue * 2 is infinite and
            // raises OverflowException.
            if (double.IsInfinity(d))
                throw new OverflowException();
        }
    }
}
