/*
 * Constant expression of type string holding its literal text.
 */
namespace ElleLix.QuickScript.Model
{
	public sealed class ConstantString : Constant
	{
		public readonly string Value;
		public ConstantString(string value)
			: base(typeof(string))
		{
			Value = value;
		}
	}
}
