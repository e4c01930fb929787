/*
 * Base classes of the script model: Expression for typed nodes and Statement for statements. Both
 * carry an optional code span and report errors through Errors.Add at a span. Expression adds
 * conversion and string checks built on Binder, an optional constant value as a double, recursive
 * collection of nodes, and the index of the external reference a node stands for. Statements holds
 * a whole script and walks its statements and expressions into new lists.
 */
using System;
using System.Collections;
using System.Reflection;
using ElleLix.QuickScript.Runtime;

namespace ElleLix.QuickScript.Model
{
    /// <summary>
    /// A typed node of the script model. Errors found while building a node are reported at its
    /// code span.
    /// </summary>
    public abstract class Expression : ICodeSpan
    {
        /// <summary>
        /// Fixed at construction; a subclass can override Type to give something else.
        /// </summary>
        private readonly Type ExpressionType;
        private CodeSpan Span;

        protected Expression(Type type)
        {
            ExpressionType = type;
        }

        public virtual Type Type
        {
            get { return ExpressionType; }
        }

        /// <summary>
        /// Never null: CodeSpan.Unknown until a span is set.
        /// </summary>
        public CodeSpan CodeSpan
        {
            get { return Span ?? CodeSpan.Unknown; }
        }

        /// <summary>
        /// A null source, or one without a span, leaves the current span as it was.
        /// </summary>
        public void SetCodeSpan(ICodeSpan codeSpan)
        {
            if (codeSpan != null && codeSpan.CodeSpan != null)
                Span = codeSpan.CodeSpan;
        }

        public void SetCodeSpan(ICodeSpan start, ICodeSpan end)
        {
            // Replaces any earlier span with one covering the start node through the end node.
            Span = CodeSpan.Combine(start, end);
        }

        public void Error(string message, params object[] args)
        {
            Errors.Add(this, message, args);
        }

        public void CheckConvertTo(Type type)
        {
            // Reports an error at this node when Binder.CanConvertTo refuses, e.g. bool to
            // DateTime; no conversion node is inserted here.
            if (!Binder.CanConvertTo(Type, type))
                Error("Cannot convert {0} to {1}", Types.ToQuickScriptType(Type), Types.ToQuickScriptType(type));
        }

        protected void NoStrings(string op)
        {
            // Only binary nodes are checked; a String on either side raises the error naming op.
            if (this is Binary && (((Binary)this).LeftOperand.Type == typeof(string) || ((Binary)this).RightOperand.Type == typeof(string)))
                Error("Operator '{0}' cannot be applied to a String", op);
        }

        /// <summary>
        /// Callers test this before GetDouble, which throws in the base class.
        /// </summary>
        public virtual bool CanGetDouble
        {
            get { return false; }
        }

        public virtual double GetDouble()
        {
            throw new InvalidOperationException();
        }

        public virtual void GetAllExpressions(IList list)
        {
            // The base adds only itself; the overload below collects into a new list on each call.
            list.Add(this);
        }

        public IEnumerable GetAllExpressions()
        {
            IList list = new ArrayList();
            GetAllExpressions(list);
            return list;
        }

        public virtual Assembly GetReferencedAssembly()
        {
            return null;
        }

        /// <summary>
        /// An expression giving the index of the external reference this expression stands for:
        /// a constant for a named attribute, or the Index of an Indirect held in a variable.
        /// </summary>
        public Expression GetExternalReferenceIndex(bool read)
        {
            return GetExternalReferenceIndex(read, false);
        }

        public Expression GetExternalReferenceIndex(bool read, bool whole)
        {
            // A named external, or an element whose instance is one, gives a constant index.
            // Anything else is a value holding an ExternalReference, whose Index field is read at
            // run time.
            External external = this as External;
            if (external == null && this is Element && ((Element)this).Instance is External)
                external = (External)((Element)this).Instance;
            if (external != null)
            {
                // A negative Index marks an external not yet registered. It is registered once, as
                // read or write, and the index is kept, so a later call with the other read flag
                // reuses the first registration.
                if (external.Index < 0)
                    external.Index = read ? ExternalReferences.AddRead(external.Name) : ExternalReferences.AddWrite(external.Name);
                return new Number(external.Index);
            }
            return new Field(this, typeof(ExternalReference).GetField("Index"));
        }

        public static Type[] GetTypes(IList expressions)
        {
            // The types in the same order as the expressions, in the form the Binder lookups take.
            Type[] types = new Type[expressions.Count];
            for (int i = 0; i < types.Length; i++)
                types[i] = ((Expression)expressions[i]).Type;
            return types;
        }
    }

    /// <summary>
    /// A statement of the script model.
    /// </summary>
    public abstract class Statement : ICodeSpan
    {
        private CodeSpan Span;

        public CodeSpan CodeSpan
        {
            get { return Span ?? CodeSpan.Unknown; }
        }

        public void SetCodeSpan(ICodeSpan codeSpan)
        {
            if (codeSpan != null && codeSpan.CodeSpan != null)
                Span = codeSpan.CodeSpan;
        }

        public virtual void GetAllStatements(IList list)
        {
            // The base adds itself only, and GetAllExpressions adds nothing.
            list.Add(this);
        }

        public virtual void GetAllExpressions(IList list)
        {
        }

        public static void GetAllStatements(IList list, IEnumerable statements)
        {
            // Every item must be a Statement, or the cast in the foreach throws.
            foreach (Statement statement in statements)
                statement.GetAllStatements(list);
        }

        public static void GetAllExpressions(IEnumerable statements, IList list)
        {
            foreach (Statement statement in statements)
                statement.GetAllExpressions(list);
        }

        public void Error(ICodeSpan codeSpan, string message, params object[] args)
        {
            // Reports at the span given, such as one of the statement's expressions, not at the
            // statement's own span.
            Errors.Add(codeSpan, message, args);
        }
    }

    /// <summary>
    /// The statements of a whole script.
    /// </summary>
    public class Statements : ArrayList
    {
        public IEnumerable GetAllStatements()
        {
            // Collects the whole script into a new list on each call, in list order.
            IList list = new ArrayList();
            Statement.GetAllStatements(list, this);
            return list;
        }

        public IEnumerable GetAllExpressions()
        {
            IList list = new ArrayList();
            Statement.GetAllExpressions(this, list);
            return list;
        }
    }
}
