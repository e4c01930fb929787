/*
 * Keeps a string together with its source CodeSpan; it converts implicitly to string, returning
 * the stored value.
 */
namespace ElleLix.QuickScript.Model
{
	public class Text : ICodeSpan
	{
		public readonly CodeSpan InternalCodeSpan;
		string Value;
		public Text(string value, CodeSpan codeSpan)
		{
			Value = value;
			InternalCodeSpan = codeSpan;
		}
		public static implicit operator string(Text text)
		{
			return text.ToString();
		}
		public override string ToString()
		{
			return Value;
		}

		public CodeSpan CodeSpan
		{
			get { return InternalCodeSpan; }
		}
	}
}
