/*
 * Models a method call on an object resolved only by name, so its result type is object.
 * GetAllExpressions flattens the subtree in order.
 */
using System.Collections.Generic;
using System.Collections;
namespace ElleLix.QuickScript.Model
{
	/// <summary>
	/// Represents an expression evaluating to a COM method call
	/// </summary>
	public sealed class ComMethod : Expression
	{
		public readonly Expression Instance;
		public readonly string MethodName;
		public readonly IList Arguments;

		public ComMethod(Expression instance, string methodName, IList arguments) 
			: base(typeof(object))
		{
			Instance = instance;
			MethodName = methodName;
			Arguments = arguments;
		}

        /// <summary>
        /// Adds itself, then the instance, then each argument. Instance must be non-null here.
        /// </summary>
        public override void GetAllExpressions(IList list)
        {
            list.Add(this);
            Instance.GetAllExpressions(list);
            foreach (Expression expression in Arguments)
                expression.GetAllExpressions(list);
        }
	}
}
