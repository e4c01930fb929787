/*
 * Plain int operations that bitwise nodes receive as delegates, as ShiftLeft shows. C# shift rules
 * apply: only the low five bits of right count, so 1 << 33 is 2, and >> keeps the sign.
 */
namespace ElleLix.QuickScript.Runtime
{
	public class QuickBits
	{
        public static int BitwiseAnd(int left, int right)
        {
            return left & right;
        }

        public static int BitwiseOr(int left, int right)
        {
            return left | right;
        }

        public static int ExclusiveOr(int left, int right)
        {
            return left ^ right;
        }

        public static int ShiftLeft(int left, int right)
        {
            return left << right;
        }

        public static int ShiftRight(int left, int right)
        {
            return left >> right;
        }
	}
}
