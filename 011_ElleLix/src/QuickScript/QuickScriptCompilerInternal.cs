/*
 * Compiles QuickScript text in two stages: a shared parse resets the static variable, indirect and
 * external-reference tables, runs the parser, and collects the errors and the names of referenced
 * assemblies. Only when there are no errors does Translator walk the parsed model into
 * IScriptExpression and IScriptStatement nodes. CompileExpression expects the tree to be one
 * expression and reports its type, while CompileClientScript expects a statement list and wraps
 * the translated statements in a ClientScript. Translation reads the same static tables the parse
 * filled, so each translation must follow its own parse. Values are converted to target types
 * along the way, constants are folded at compile time, and COM and external accesses are routed
 * through QuickInvoke and reference nodes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using ElleLix.QuickScript.Model;
using ElleLix.QuickScript.Runtime;
using ElleLix.Scripting;
using ExternalReference = ElleLix.QuickScript.Runtime.ExternalReference;

namespace ElleLix.QuickScript
{
    /// <summary>
    /// Compiles in the AppDomain of ScriptImports: parses the text and, when it has no errors,
    /// turns the model into the serializable Evaluate*/Run* trees the interpreter runs.
    /// </summary>
    public sealed class QuickScriptCompilerInternal : MarshalByRefObject
    {
        /// <summary>
        /// Returns null, with at least one error, when the text has errors or parses to something
        /// other than an expression, such as a statement list; expressionType is then null.
        /// </summary>
        public IScriptExpression CompileExpression(string text, IReferenceManager referenceManager,
            out Type expressionType, out IList libraries, out IList errors)
        {
            ParserBase parser = Parse(text, referenceManager, out libraries, out errors);
            Expression expression = parser.Tree as Expression;
            expressionType = null;
            if (errors.Count == 0 && expression == null)
                errors.Add(new ErrorInfo("Expected an expression", 1, 1, 1, 1));
            if (errors.Count > 0)
                return null;
            // An expression typed as ExternalReference is reported to the caller as object rather
            // than as the reference type.
            expressionType = expression.Type == typeof(ExternalReference) ? typeof(object) : expression.Type;
            return Translator.Translate(expression);
        }

        /// <summary>
        /// Returns null when there are errors; otherwise the parsed tree is taken as a statement
        /// list.
        /// </summary>
        public IClientScript CompileClientScript(string text, List<string> graphicAssemblyLocations,
            IReferenceManager referenceManager, out IList libraries, out IList errors)
        {
            ParserBase parser = Parse(text, referenceManager, out libraries, out errors);
            Expression expression = parser.Tree as Expression;
            if (errors.Count == 0 && expression != null)
            {
                // A script's statements end with ';': a text without one parsed as an expression.
                CodeSpan end = expression.CodeSpan;
                errors.Add(new ErrorInfo("Expected ';'", end.End.Line, end.End.Column + 1, end.End.Line, end.End.Column + 1));
            }
            if (errors.Count > 0)
                return null;
            // With no errors and no bare expression, the tree is cast to the list of statements.
            return new ClientScript(Translator.Translate((IList)parser.Tree));
        }

        /// <summary>
        /// Sets the reference manager and clears the static variable-index and indirect tables
        /// before parsing, so indexes from an earlier compilation are dropped; the translation that
        /// follows depends on the indexes filled here.
        /// </summary>
        private static ParserBase Parse(string text, IReferenceManager referenceManager, out IList libraries, out IList errors)
        {
            Parser parser = new Parser();
            ExternalReferences.ReferenceManager = referenceManager;
            VariableIndexes.Clear();
            // A fresh outermost scope is entered for the script's top-level declarations.
            VariableIndexes.EnterScope();
            Indirects.Clear();
            parser.Parse(text);
            errors = new ArrayList(parser.Errors);
            // Keyed by assembly, so each referenced assembly is listed once; it is filled only
            // when the parse had no errors, so a failed parse reports no libraries.
            Hashtable assemblies = new Hashtable();
            if (errors.Count == 0)
                parser.GetReferencedAssemblies(assemblies);
            libraries = new ArrayList();
            foreach (Assembly assembly in assemblies.Keys)
                libraries.Add(assembly.FullName);
            return parser;
        }
    }

    /// <summary>
    /// Model to interpreter tree. Loop bounds, indexes and conditions are delivered in the types
    /// the Run* and Evaluate* nodes unbox (double, int, bool); other values are converted to the
    /// declared type of the variable or parameter they go to.
    /// </summary>
    internal static class Translator
    {
        /// <summary>
        /// Each lookup uses GetMethod by name, so each name must match a single public method of
        /// its class or type initialization fails; these become the runtime calls for conversions
        /// that cannot be folded and for late-bound COM access.
        /// </summary>
        static readonly MethodInfo ChangeType = typeof(QuickConvert).GetMethod("ChangeType");
        static readonly MethodInfo InvokeMethod = typeof(QuickInvoke).GetMethod("InvokeMethod");
        static readonly MethodInfo InvokeGetProperty = typeof(QuickInvoke).GetMethod("InvokeGetProperty");
        static readonly MethodInfo InvokeSetProperty = typeof(QuickInvoke).GetMethod("InvokeSetProperty");

        /// <summary>
        /// Model Nop statements are dropped rather than becoming RunNop nodes, and the remaining
        /// statements keep their order.
        /// </summary>
        public static IScriptStatement[] Translate(IList statements)
        {
            List<IScriptStatement> list = new List<IScriptStatement>();
            foreach (Statement statement in statements)
                if (!(statement is Nop))
                    list.Add(Translate(statement));
            return list.ToArray();
        }

        /// <summary>
        /// Dispatches on the model statement class; any class not listed becomes a RunNop.
        /// </summary>
        private static IScriptStatement Translate(Statement statement)
        {
            if (statement is Declaration)
            {
                Declaration declaration = (Declaration)statement;
                List<int> dimensions = new List<int>();
                // Dimensions are evaluated now through GetDouble and the int cast truncates toward
                // zero, so a bound of 3.9 gives 3.
                foreach (Expression dimension in declaration.Dimensions)
                    dimensions.Add((int)dimension.GetDouble());
                IScriptStatement run = new RunDeclaration(declaration.VariableName, declaration.Type, dimensions);
                if (declaration.InitialValue == null)
                    return run;
                // An initializer becomes a second statement that assigns through a Variable of the
                // declared name and type, so it gets the same conversion as a later assignment,
                // such as an int value stored in a declared double.
                return new RunStatements(new IScriptStatement[] {
                    run, Assign(new Variable(declaration.VariableName, declaration.Type), declaration.InitialValue) });
            }
            if (statement is Assignment)
                return Assign(((Assignment)statement).Destination, ((Assignment)statement).Source);
            if (statement is ExpressionStatement)
                return new RunExpressionStatement(Translate(((ExpressionStatement)statement).Expression));
            if (statement is IfThenElse)
            {
                IfThenElse ifThenElse = (IfThenElse)statement;
                // Conditions go through Condition so the Run node receives a bool.
                return new RunIfThenElse(Condition(ifThenElse.Condition),
                    Translate(ifThenElse.ThenStatements), Translate(ifThenElse.ElseStatements));
            }
            if (statement is While)
                return new RunWhile(Condition(((While)statement).Condition), Translate(((While)statement).Statements));
            if (statement is ForNext)
            {
                ForNext forNext = (ForNext)statement;
                // The loop variable is addressed by its slot index; start, end and step are
                // converted to double, and an omitted step stays null.
                return new RunForNext(VariableIndexes.GetIndex(forNext.Variable.Name),
                    Convert(forNext.Start, typeof(double)), Convert(forNext.End, typeof(double)),
                    forNext.Step == null ? null : Convert(forNext.Step, typeof(double)), Translate(forNext.Statements));
            }
            if (statement is ForEach)
            {
                ForEach forEach = (ForEach)statement;
                return new RunForEach(VariableIndexes.GetIndex(forEach.Variable.Name),
                    Translate(forEach.Collection), Translate(forEach.Statements));
            }
            // Both exit kinds translate to the same RunBreak node.
            if (statement is ExitFor || statement is ExitWhile)
                return new RunBreak();
            return new RunNop();
        }

        /// <summary>
        /// Chooses the store node by destination kind. Writes to externals, ExternalReference
        /// variables and custom properties pass the source unconverted, while plain variables,
        /// fields and array elements convert it to their declared type.
        /// </summary>
        private static IScriptStatement Assign(Expression destination, Expression source)
        {
            if (destination is External)
                return new RunSetAttribute(ExternalReferences.AddWrite(((External)destination).Name), Translate(source));
            // A variable of type ExternalReference is not overwritten: its slot index is mapped
            // through Indirects and the value is set as an attribute.
            if (destination is Variable && destination.Type == typeof(ExternalReference))
                return new RunSetAttribute(Indirects.GetReferenceIndex(VariableIndexes.GetIndex(((Variable)destination).Name)), Translate(source));
            if (destination is Variable)
                return new RunSetVariable(VariableIndexes.GetIndex(((Variable)destination).Name), Convert(source, destination.Type));
            if (destination is Element)
            {
                Element element = (Element)destination;
                // An indexed external uses only its first index, converted to int.
                if (element.Instance is External)
                    return new RunIndexedSetAttribute(ExternalReferences.AddWrite(((External)element.Instance).Name),
                        Convert((Expression)element.Indices[0], typeof(int)), Translate(source));
                if (element.Instance.Type.IsArray)
                    return new RunSetIndexedExpression(Translate(element.Instance), Indexes(element.Indices),
                        Convert(source, element.Type));
                // Other indexed instances use the Item indexer that matches the index types; its
                // setter is called with the indices followed by the value, so list[2] = x calls
                // set_Item(2, x).
                PropertyInfo item = Binder.GetPropertyInfo(element.Instance.Type, BindingFlags.Instance, "Item", Expression.GetTypes(element.Indices));
                return Call(item.GetSetMethod(), element.Instance, Append(element.Indices, source));
            }
            if (destination is Field)
            {
                Field field = (Field)destination;
                // A null instance marks a static field.
                return new RunSetField(field.Instance == null ? null : Translate(field.Instance), field.FieldInfo, Convert(source, field.Type));
            }
            if (destination is CustomProperty)
            {
                CustomProperty property = (CustomProperty)destination;
                return new RunSetCustomProperty(Translate(property.Instance), property.Name, Translate(source));
            }
            if (destination is Property)
            {
                Property property = (Property)destination;
                // Like the indexer case, the setter receives the property's arguments with the
                // value appended as the last one.
                return Call(property.PropertyInfo.GetSetMethod(), property.Instance, Append(property.Arguments, source));
            }
            if (destination is ComProperty)
            {
                ComProperty property = (ComProperty)destination;
                // Late-bound set: InvokeSetProperty gets the instance, the property name, and an
                // object array holding only the value.
                return new RunExpressionStatement(EvaluateFunction.Create(InvokeSetProperty, null, new IScriptExpression[] {
                    Translate(property.Instance), new EvaluateConstant(property.PropertyName),
                    new EvaluateParamsArray(new IScriptExpression[] { Translate(source) }, typeof(object)) }));
            }
            if (destination is ComMethod)
            {
                // A COM method used as an assignment target is set as a parameterized property,
                // with its arguments followed by the value forming the object array, none of them
                // converted.
                ComMethod method = (ComMethod)destination;
                List<IScriptExpression> values = new List<IScriptExpression>();
                foreach (Expression argument in Append(method.Arguments, source))
                    values.Add(Translate(argument));
                return new RunExpressionStatement(EvaluateFunction.Create(InvokeSetProperty, null, new IScriptExpression[] {
                    Translate(method.Instance), new EvaluateConstant(method.MethodName),
                    new EvaluateParamsArray(values.ToArray(), typeof(object)) }));
            }
            // Any other destination kind produces no action.
            return new RunNop();
        }

        private static IScriptStatement Call(MethodInfo mi, Expression instance, IList arguments)
        {
            // Built as a Method model so the setter arguments get the same conversion as any other
            // call.
            return new RunExpressionStatement(Translate(new Method(instance, mi, arguments)));
        }

        private static IList Append(IList list, Expression last)
        {
            // Copies the list, so the model's own argument list is not changed.
            ArrayList result = new ArrayList(list);
            result.Add(last);
            return result;
        }

        private static IScriptExpression[] Indexes(IList indices)
        {
            IScriptExpression[] result = new IScriptExpression[indices.Count];
            for (int i = 0; i < result.Length; i++)
                result[i] = Convert((Expression)indices[i], typeof(int));
            return result;
        }

        /// <summary>A condition that is a boxed bool and keeps the quality of its inputs.</summary>
        private static IScriptExpression Condition(Expression condition)
        {
            IScriptExpression translated = Translate(condition);
            // Comparisons, logical operators and Bool constants already give a bool; any other
            // value is combined with true through EvaluateAnd, so the condition comes out of an
            // And node.
            if (condition is Comparison || condition is Logical || condition is LogicalNot || condition is Bool)
                return translated;
            return new EvaluateAnd(translated, new EvaluateConstant(true));
        }

        /// <summary>The expression converted to the type; constants are converted at once.</summary>
        private static IScriptExpression Convert(Expression expression, Type type)
        {
            IScriptExpression translated = Translate(expression);
            Type from = expression.Type;
            // Returns the translation unchanged when no target type is given, when the target is
            // object or ExternalReference, or when the types already match.
            if (type == null || type == typeof(object) || type == typeof(ExternalReference) || from == type)
                return translated;
            if (translated.IsConstant)
            {
                // A constant is converted now, so the int constant 3 for a double target becomes
                // the constant 3.0; results of other types, such as a DateTime or an enum, fall
                // through to a runtime call.
                object value = QuickConvert.ChangeType(translated.Evaluate(null).Value, type);
                if (value == null || value is bool || value is int || value is double || value is string)
                    return new EvaluateConstant(value);
            }
            // Otherwise QuickConvert.ChangeType runs on each evaluation, with the target type
            // passed as a constant argument.
            return EvaluateFunction.Create(ChangeType, null, new IScriptExpression[] { translated, new EvaluateConstant(type) });
        }

        /// <summary>
        /// Maps each model expression to its Evaluate node; unknown kinds evaluate to null.
        /// </summary>
        public static IScriptExpression Translate(Expression expression)
        {
            if (expression is Number)
            {
                Number number = (Number)expression;
                // Integer-typed numbers are stored as boxed int and others keep Value as is,
                // matching the types the Run and Evaluate nodes unbox.
                return new EvaluateConstant(number.Type == typeof(int) ? (object)(int)number.Value : number.Value);
            }
            if (expression is Bool)
                return new EvaluateConstant(((Bool)expression).Value);
            if (expression is ConstantString)
                return new EvaluateConstant(((ConstantString)expression).Value.Replace("\"\"", "\""));
            if (expression is Null)
                return new EvaluateNull();
            if (expression is Variable)
                return new EvaluateVariable(VariableIndexes.GetIndex(((Variable)expression).Name));
            if (expression is External)
                return new EvaluateReference(ExternalReferences.AddRead(((External)expression).Name));
            if (expression is Addition)
                return new EvaluateAddition(Translate(((Binary)expression).LeftOperand), Translate(((Binary)expression).RightOperand));
            if (expression is Subtraction)
                return new EvaluateSubtraction(Translate(((Binary)expression).LeftOperand), Translate(((Binary)expression).RightOperand));
            if (expression is Comparison)
            {
                Binary binary = (Binary)expression;
                // The node class is found by name: a comparison model class named X maps to
                // ElleLix.QuickScript.EvaluateX in this assembly, which is constructed with the
                // two translated operands.
                Type type = typeof(QuickScriptCompilerInternal).Assembly.GetType("ElleLix.QuickScript.Evaluate" + expression.GetType().Name);
                return (IScriptExpression)Activator.CreateInstance(type, Translate(binary.LeftOperand), Translate(binary.RightOperand));
            }
            if (expression is LogicalAnd)
                return new EvaluateAnd(Translate(((Binary)expression).LeftOperand), Translate(((Binary)expression).RightOperand));
            if (expression is LogicalOr)
                return new EvaluateOr(Translate(((Binary)expression).LeftOperand), Translate(((Binary)expression).RightOperand));
            if (expression is LogicalNot)
                return new EvaluateNot(Translate(((Unary)expression).Expression));
            // Bitwise complement is computed as XOR with -1, which has all bits set, so 5 gives
            // -6.
            if (expression is Complement)
                return new EvaluateOperator(new Bitwise.BitwiseFunction(QuickBits.ExclusiveOr), new EvaluateConstant(-1), Translate(((Unary)expression).Expression));
            // Negation is computed as multiplication by -1.0, so 4 gives -4.
            if (expression is Negative)
                return new EvaluateOperator(new MathOperation.MathFunction(QuickMath.Multiply), new EvaluateConstant(-1.0), Translate(((Unary)expression).Expression));
            if (expression is MathOperation)
                return new EvaluateOperator(((MathOperation)expression).Function, Translate(((Binary)expression).LeftOperand), Translate(((Binary)expression).RightOperand));
            if (expression is Bitwise)
                return new EvaluateOperator(((Bitwise)expression).Function, Translate(((Binary)expression).LeftOperand), Translate(((Binary)expression).RightOperand));
            if (expression is Method)
            {
                Method method = (Method)expression;
                // A method called on an external takes its instance from an EvaluateReferenceParam
                // over a read registration; a null instance stays null for static methods.
                IScriptExpression instance = method.Instance is External
                    ? new EvaluateReferenceParam(ExternalReferences.AddRead(((External)method.Instance).Name))
                    : method.Instance == null ? null : Translate(method.Instance);
                return EvaluateFunction.Create(method.MethodInfo, instance, Arguments(method.Arguments, method.Parameters));
            }
            if (expression is Property)
            {
                Property property = (Property)expression;
                // A property read becomes a call of its getter with the property's arguments.
                return Translate(new Method(property.Instance, property.PropertyInfo.GetGetMethod(), property.Arguments));
            }
            if (expression is Field)
            {
                Field field = (Field)expression;
                return new EvaluateField(field.Instance == null ? null : Translate(field.Instance), field.FieldInfo);
            }
            if (expression is Element)
            {
                Element element = (Element)expression;
                if (element.Instance is External)
                    return new EvaluateIndexedReference(ExternalReferences.AddRead(((External)element.Instance).Name),
                        Convert((Expression)element.Indices[0], typeof(int)));
                if (element.Instance.Type.IsArray)
                    return new EvaluateElement(Translate(element.Instance), Indexes(element.Indices));
                // Non-array indexers are read through the getter that Element.GetGetMethod picks
                // for the instance and indices.
                return Translate(new Method(element.Instance, Element.GetGetMethod(element.Instance, element.Indices), element.Indices));
            }
            if (expression is Constructor)
            {
                Constructor constructor = (Constructor)expression;
                if (constructor.ConstructorInfo == null)
                    return Convert(new Number(0), constructor.Type);
                return new EvaluateConstructor(constructor.ConstructorInfo, Arguments(constructor.Arguments, constructor.Parameters));
            }
            if (expression is QualityOf)
                return new EvaluateQuality(Translate(((QualityOf)expression).Expression));
            if (expression is Usable)
                return new EvaluateUsable(Translate(((Usable)expression).Expression));
            if (expression is Parameter)
                return new EvaluateParameter(((Parameter)expression).Name);
            if (expression is Hosted)
                return new EvaluateHosted();
            if (expression is Inner)
                return new EvaluateInner(Translate(((Inner)expression).Instance));
            if (expression is Embedded)
                return new EvaluateEmbedded(((Embedded)expression).Name, Translate(((Embedded)expression).Instance));
            if (expression is CustomProperty)
                return new EvaluateCustomProperty(((CustomProperty)expression).Name, Translate(((CustomProperty)expression).Instance));
            if (expression is ScriptExchange)
                return new EvaluateScriptExchange();
            if (expression is ComMethod)
            {
                ComMethod method = (ComMethod)expression;
                List<IScriptExpression> values = new List<IScriptExpression>();
                foreach (Expression argument in method.Arguments)
                    values.Add(Translate(argument));
                // Late-bound call: InvokeMethod gets the instance, the method name and the
                // unconverted arguments as an object array.
                return EvaluateFunction.Create(InvokeMethod, null, new IScriptExpression[] {
                    Translate(method.Instance), new EvaluateConstant(method.MethodName),
                    new EvaluateParamsArray(values.ToArray(), typeof(object)) });
            }
            if (expression is ComProperty)
                return EvaluateFunction.Create(InvokeGetProperty, null, new IScriptExpression[] {
                    Translate(((ComProperty)expression).Instance), new EvaluateConstant(((ComProperty)expression).PropertyName) });
            if (expression is VtMissing)
                return new EvaluateField(null, typeof(Type).GetField("Missing"));
            if (expression is Box)
                return Translate(((Unary)expression).Expression);
            return new EvaluateNull();
        }

        /// <summary>Arguments converted to the parameter types; a params array is gathered.</summary>
        private static IScriptExpression[] Arguments(IList arguments, ParameterInfo[] parameters)
        {
            List<IScriptExpression> result = new List<IScriptExpression>();
            // Walks the parameters, not the arguments: extra arguments reach only a params array,
            // and parameters beyond the last argument get no entry.
            for (int i = 0; i < parameters.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                // The last parameter gathers the remaining arguments unless exactly one argument
                // fills it with a value already assignable to the array type. For f(string s,
                // params int[] v), the call ("a", 1, 2.5) builds an int array of two, ("a",
                // someIntArray) passes the array through, and ("a") gives an empty array.
                if (i == parameters.Length - 1 && parameters[i].IsDefined(typeof(ParamArrayAttribute), false)
                    && !(arguments.Count == parameters.Length && type.IsAssignableFrom(((Expression)arguments[i]).Type)))
                {
                    List<IScriptExpression> rest = new List<IScriptExpression>();
                    for (int j = i; j < arguments.Count; j++)
                        rest.Add(Convert((Expression)arguments[j], type.GetElementType()));
                    result.Add(new EvaluateParamsArray(rest.ToArray(), type.GetElementType()));
                }
                else if (i < arguments.Count)
                    result.Add(type.IsByRef ? Translate((Expression)arguments[i]) : Convert((Expression)arguments[i], type));
            }
            return result.ToArray();
        }
    }
}
