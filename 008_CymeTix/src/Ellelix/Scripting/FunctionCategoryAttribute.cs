using System;

namespace Ellelix.Scripting
{
	/// <summary>
	/// Zero or more instances of this attribute may added to a method to designate
	/// the functional category of the method. Multiple categories may be applied
	/// to a given method in hopes of ensuring discoverability.
	/// </summary>
	/// <example>
	///   <code>
	///      <i>This method is useful for...</i>
	///      [FunctionCategory("Control Flow")]
	///      public void MyMethod() {}
	///   </code>
	///   <p>
	///     This code will cause the <tt>MyMethod()</tt> documentation to displayed under the
	///     'Control Flow' category.
	///   </p>
	/// </example>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple=true)]
	public class FunctionCategoryAttribute : Attribute
	{
		/// <summary>
		/// Holds the category exactly as passed to the constructor; no trimming, null check or
		/// validation is applied.
		/// </summary>
		private string categoryName;

		/// <summary>
		///   Constructor.
		/// </summary>
		/// <param name="categoryName">The name of the functional category.</param>
		public FunctionCategoryAttribute(string categoryName)
		{
			this.categoryName = categoryName;
		}

		/// <summary>
		/// Returns the category name itself, which is the only way the name can be read back, since
		/// there is no public property for it. Returns null if null was passed in.
		/// </summary>
		public override string ToString()
		{
			return categoryName;
		}
	}
}
