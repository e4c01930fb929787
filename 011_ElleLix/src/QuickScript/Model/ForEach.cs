/*
 * Holds a for-each statement: a loop variable, a collection expression and its body. The
 * constructor requires the collection to convert to IEnumerable and reports an error when an
 * array-typed variable, or an External whose name lacks "[]", is written without "[]". VtMissing
 * is a constant of type System.Reflection.Missing.
 */
using System.Collections;

namespace ElleLix.QuickScript.Model
{
	public sealed class ForEach : Statement
	{
		public readonly Variable Variable;
		public readonly Expression Collection;
		public readonly IList Statements;
		public ForEach(Variable variable, Expression collection, IList statements)
		{
			Variable = variable;
			Collection = collection;
			Statements = statements;
			collection.CheckConvertTo(typeof(IEnumerable));
			if (collection is External)
			{
				string name = (collection as External).Name;
				if (!name.EndsWith("[]"))
				{
					collection.Error("Should be '{0}[]', not '{0}'", name);
				}
			}
			else if (collection is Variable && collection.Type.IsArray && !(collection is WholeArray))
			{
				collection.Error("Should be '{0}[]', not '{0}'", (collection as Variable).Name);
			}
		}
		public override void GetAllStatements(IList list)
		{
			// The loop itself is listed before the statements of its body.
			list.Add(this);
			GetAllStatements(list, Statements);
		}
		public override void GetAllExpressions(IList list)
		{
			Collection.GetAllExpressions(list);
			GetAllExpressions(Statements, list);
		}
	}

	public sealed class VtMissing : Constant
	{
		public VtMissing()
			: base(typeof(System.Reflection.Missing))
		{
		}
	}
}
