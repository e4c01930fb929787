using System;

namespace Ellelix.Scripting
{
	/// <summary>
	/// Attribute to indicate that all methods within a given assembly should be
	/// considered for display by tools that organize methods by functional 
	/// category.  
	/// </summary>
	/// <example>
	///   <code>
	///     [assembly: Ellelix.Scripting.UsesFunctionCategories()]
	///   </code>
	///   <p>
	///     This code will cause all methods in an assembly to
	///     be considered for display by tools that examine the function
	///     categories.
	///   </p>
	/// </example>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple=false )]
	public class UsesFunctionCategoriesAttribute : Attribute
	{
		/// <summary>
		///   Constructor.
		/// </summary>
		public UsesFunctionCategoriesAttribute()
		{
		}
	}
}
