/*
 * Defines the expression nodes of the QuickScript model: literals, arithmetic, bitwise, comparison
 * and logical operators, and references to fields, properties, attributes, controls, parameters
 * and the running script object. Each node fixes its static result type through the base
 * constructor. Operator constructors check their operands with CheckConvertTo, Error or NoStrings
 * as soon as the node is built. Nodes that can be worked out while parsing answer CanGetDouble and
 * compute GetDouble from their operands, so constant subtrees fold bottom-up. GetAllExpressions
 * walks a tree depth first, listing each node before its operands.
 */
using System;
using System.Collections;
using System.Reflection;
using ElleLix.QuickScript.Runtime;
using ElleLix.Scripting;
using ExternalReference = ElleLix.QuickScript.Runtime.ExternalReference;

namespace ElleLix.QuickScript.Model
{
    /// <summary>
    /// Base of the literal nodes; it only passes the literal's type on to Expression.
    /// </summary>
    public abstract class Constant : Expression
    {
        protected Constant(Type type) : base(type) { }
    }

    /// <summary>A numeric literal: an int for whole constants, otherwise a double.</summary>
    public sealed class Number : Constant
    {
        /// <summary>
        /// Held as a double by both constructors, and Type tells them apart: Number(3) has Type int
        /// and Value 3.0, while Number(2.5) has Type double.
        /// </summary>
        public readonly double Value;

        public Number(int value) : base(typeof(int)) { Value = value; }
        public Number(double value) : base(typeof(double)) { Value = value; }

        /// <summary>
        /// A literal always folds, which lets a parent such as Binary fold a whole constant
        /// subtree.
        /// </summary>
        public override bool CanGetDouble { get { return true; } }
        public override double GetDouble() { return Value; }
    }

    public sealed class Bool : Constant
    {
        public readonly bool Value;
        public Bool(bool value) : base(typeof(bool)) { Value = value; }
    }

    /// <summary>Stands where an expression could not be built; an error has been reported.</summary>
    public sealed class PlaceHolder : Expression
    {
        /// <summary>
        /// Typed object; the parser pushes one wherever CreateExpression yields null, so parsing
        /// goes on with a node in that place.
        /// </summary>
        public PlaceHolder() : base(typeof(object)) { }
    }

    public abstract class Binary : Expression
    {
        public readonly Expression LeftOperand;
        public readonly Expression RightOperand;

        /// <summary>
        /// The node's code span is set from both operands, so it covers the whole operation.
        /// </summary>
        protected Binary(Expression leftOperand, Expression rightOperand, Type type) : base(type)
        {
            LeftOperand = leftOperand;
            RightOperand = rightOperand;
            SetCodeSpan(leftOperand, rightOperand);
        }

        /// <summary>
        /// Folds only if both sides fold: in "2 &amp; x" with x a variable the node cannot fold,
        /// even though 2 can.
        /// </summary>
        public override bool CanGetDouble
        {
            get { return LeftOperand.CanGetDouble && RightOperand.CanGetDouble; }
        }

        /// <summary>
        /// Pre-order, with the node first, then the whole left subtree, then the right: for "a | b
        /// &amp; c" the list gets BitwiseOr, a, BitwiseAnd, b, c.
        /// </summary>
        public override void GetAllExpressions(IList list)
        {
            list.Add(this);
            LeftOperand.GetAllExpressions(list);
            RightOperand.GetAllExpressions(list);
        }
    }

    /// <summary>
    /// '+' and '-': numbers use the double method of QuickMath, anything else its object method,
    /// which also joins strings and adds seconds or TimeSpans to times.
    /// </summary>
    public abstract class AddOrSubtract : MathOperation
    {
        /// <summary>
        /// The QuickMath overload chosen by GetMethod; its return type drives both Type and
        /// CanGetDouble.
        /// </summary>
        public readonly MethodInfo MethodInfo;

        protected AddOrSubtract(Expression leftOperand, Expression rightOperand, MethodInfo mi)
            : base(leftOperand, rightOperand)
        {
            MethodInfo = mi;
        }

        /// <summary>
        /// When Binder.IsNumber holds for both operand types, the (double, double) overload of the
        /// named QuickMath method is looked up; otherwise the (object, object) one is.
        /// </summary>
        public static MethodInfo GetMethod(string name, Type left, Type right)
        {
            Type type = Binder.IsNumber(left) && Binder.IsNumber(right) ? typeof(double) : typeof(object);
            return typeof(QuickMath).GetMethod(name, new Type[] { type, type });
        }

        public override Type Type
        {
            // Checked in order: a double-returning overload gives double; otherwise a string on
            // either side gives string, DateTime minus DateTime gives TimeSpan, a DateTime on
            // either side gives DateTime (so DateTime plus TimeSpan is a DateTime), a TimeSpan
            // with neither of those gives TimeSpan, and anything else gives object.
            get
            {
                Type left = LeftOperand.Type, right = RightOperand.Type;
                if (MethodInfo.ReturnType == typeof(double))
                    return typeof(double);
                if (left == typeof(string) || right == typeof(string))
                    return typeof(string);
                if (MethodInfo.Name == "Subtract" && left == typeof(DateTime) && right == typeof(DateTime))
                    return typeof(TimeSpan);
                if (left == typeof(DateTime) || right == typeof(DateTime))
                    return typeof(DateTime);
                if (left == typeof(TimeSpan) || right == typeof(TimeSpan))
                    return typeof(TimeSpan);
                return typeof(object);
            }
        }

        public override bool CanGetDouble
        {
            // Besides both operands folding, the double overload must have been chosen, so a node
            // resolved to the object overload never folds.
            get { return MethodInfo.ReturnType == typeof(double) && base.CanGetDouble; }
        }
    }

    public sealed class Subtraction : AddOrSubtract
    {
        /// <summary>
        /// The overload is looked up from the operands' static types as an argument to the base
        /// constructor, so MethodInfo is fixed once per node.
        /// </summary>
        public Subtraction(Expression leftOperand, Expression rightOperand)
            : base(leftOperand, rightOperand, GetMethod("Subtract", leftOperand.Type, rightOperand.Type))
        {
            NoStrings("-");
        }

        public override MathFunction Function { get { return Func; } }
        /// <summary>
        /// A single delegate over QuickMath.Subtract, created once and shared by every Subtraction
        /// node through Function; Division and Modulus follow the same pattern.
        /// </summary>
        private static readonly MathFunction Func = new MathFunction(QuickMath.Subtract);
    }

    public sealed class Division : MathOperation
    {
        public Division(Expression leftOperand, Expression rightOperand) : base(leftOperand, rightOperand)
        {
            NoStrings("/");
        }

        public override MathFunction Function { get { return Func; } }
        private static readonly MathFunction Func = new MathFunction(QuickMath.Divide);
    }

    public sealed class Modulus : MathOperation
    {
        public Modulus(Expression leftOperand, Expression rightOperand) : base(leftOperand, rightOperand)
        {
            NoStrings("Mod");
        }

        public override MathFunction Function { get { return Func; } }
        private static readonly MathFunction Func = new MathFunction(QuickMath.Modulus);
    }

    /// <summary>Integer operators on two operands that convert to int.</summary>
    public abstract class Bitwise : Binary
    {
        /// <summary>
        /// The signature of the QuickBits operations that BitwiseAnd, BitwiseOr and ExclusiveOr
        /// return from Function.
        /// </summary>
        public delegate int BitwiseFunction(int left, int right);

        /// <summary>
        /// The result is int whatever the operands are, and each operand must convert to int.
        /// </summary>
        protected Bitwise(Expression leftOperand, Expression rightOperand)
            : base(leftOperand, rightOperand, typeof(int))
        {
            leftOperand.CheckConvertTo(typeof(int));
            rightOperand.CheckConvertTo(typeof(int));
        }

        public abstract BitwiseFunction Function { get; }

        /// <summary>
        /// Folds by truncating each operand's double toward zero before applying Function: 6.9
        /// &amp; 3.2 becomes 6 &amp; 3, which is 2, and -2.7 becomes -2.
        /// </summary>
        public override double GetDouble()
        {
            return Function((int)LeftOperand.GetDouble(), (int)RightOperand.GetDouble());
        }
    }

    public sealed class BitwiseAnd : Bitwise
    {
        public BitwiseAnd(Expression l, Expression r) : base(l, r) { }
        public override BitwiseFunction Function { get { return QuickBits.BitwiseAnd; } }
    }

    public sealed class BitwiseOr : Bitwise
    {
        public BitwiseOr(Expression l, Expression r) : base(l, r) { }
        public override BitwiseFunction Function { get { return QuickBits.BitwiseOr; } }
    }

    public sealed class ExclusiveOr : Bitwise
    {
        public ExclusiveOr(Expression l, Expression r) : base(l, r) { }
        public override BitwiseFunction Function { get { return QuickBits.ExclusiveOr; } }
    }

    public class GreaterThan : Comparison
    {
        public GreaterThan(Expression l, Expression r) : base(l, r) { }
        /// <summary>
        /// Gives Comparison the QuickCompare test to apply to two doubles for '&gt;'.
        /// </summary>
        protected override CompareDoublesFunction CompareDoubles { get { return QuickCompare.GreaterThan; } }
    }

    public class NotEqual : Comparison
    {
        public NotEqual(Expression l, Expression r) : base(l, r) { }
        protected override CompareDoublesFunction CompareDoubles { get { return QuickCompare.NotEqual; } }
    }

    public sealed class LogicalAnd : Logical
    {
        public LogicalAnd(Expression l, Expression r) : base(l, r) { }
        /// <summary>
        /// Overrides Binary's both-operands rule, so AND never folds, even between two constants;
        /// OR below does the same.
        /// </summary>
        public override bool CanGetDouble { get { return false; } }
    }

    public sealed class LogicalOr : Logical
    {
        public LogicalOr(Expression l, Expression r) : base(l, r) { }
        public override bool CanGetDouble { get { return false; } }
    }

    public sealed class LogicalNot : Unary
    {
        /// <summary>
        /// The result is bool and the operand must convert to bool; like AND and OR, NOT never
        /// folds.
        /// </summary>
        public LogicalNot(Expression expression) : base(expression, typeof(bool))
        {
            expression.CheckConvertTo(typeof(bool));
        }

        public override bool CanGetDouble { get { return false; } }
    }

    public sealed class Negative : Unary
    {
        /// <summary>
        /// The result is double; after the convertibility check, a string operand also gets the
        /// message below.
        /// </summary>
        public Negative(Expression expression) : base(expression, typeof(double))
        {
            expression.CheckConvertTo(typeof(double));
            if (expression.Type == typeof(string))
                Error("Operator '-' cannot be applied to a String");
        }

        /// <summary>
        /// Folds by negating the operand's folded value: an operand that folds to 4 gives -4.
        /// </summary>
        public override double GetDouble() { return -Expression.GetDouble(); }
    }

    public sealed class Box : Unary
    {
        /// <summary>
        /// Types the node as object over its unchanged operand.
        /// </summary>
        public Box(Expression expression) : base(expression, typeof(object)) { }
    }

    /// <summary>True when the reference has acceptable quality and is not NaN.</summary>
    public sealed class Usable : Expression
    {
        public readonly Expression Expression;

        /// <summary>
        /// Typed bool; the operand is stored without a convertibility check.
        /// </summary>
        public Usable(Expression expression) : base(typeof(bool))
        {
            Expression = expression;
        }

        public override void GetAllExpressions(IList list)
        {
            list.Add(this);
            Expression.GetAllExpressions(list);
        }
    }

    public sealed class Field : Expression
    {
        public readonly Expression Instance;
        public readonly FieldInfo FieldInfo;

        /// <summary>
        /// Takes its type from the field's declared type; Instance may be null, and the traversal
        /// then skips it.
        /// </summary>
        public Field(Expression instance, FieldInfo fieldInfo) : base(fieldInfo.FieldType)
        {
            Instance = instance;
            FieldInfo = fieldInfo;
        }

        /// <summary>A member of an enumeration.</summary>
        public bool IsEnum
        {
            // Enumeration members appear through reflection as literal fields of the enum type, so
            // a constant declared in any other type gives false.
            get { return FieldInfo.IsLiteral && FieldInfo.DeclaringType.IsEnum; }
        }

        public override void GetAllExpressions(IList list)
        {
            list.Add(this);
            if (Instance != null)
                Instance.GetAllExpressions(list);
        }

        /// <summary>
        /// The assembly of the type that declares the field, not of the field's own type.
        /// </summary>
        public override Assembly GetReferencedAssembly()
        {
            return FieldInfo.DeclaringType.Assembly;
        }
    }

    public sealed class Property : Expression
    {
        public readonly Expression Instance;
        public readonly PropertyInfo PropertyInfo;
        public readonly IList Arguments;

        /// <summary>
        /// Without arguments an empty list is given, so Arguments is never null when this
        /// constructor is used and the traversal can enumerate it.
        /// </summary>
        public Property(Expression instance, PropertyInfo propertyInfo) : this(instance, propertyInfo, new ArrayList()) { }

        public Property(Expression instance, PropertyInfo propertyInfo, IList arguments) : base(propertyInfo.PropertyType)
        {
            Instance = instance;
            PropertyInfo = propertyInfo;
            Arguments = arguments;
        }

        /// <summary>
        /// Pre-order: the property, then its instance if there is one, then each index argument in
        /// order.
        /// </summary>
        public override void GetAllExpressions(IList list)
        {
            list.Add(this);
            if (Instance != null)
                Instance.GetAllExpressions(list);
            foreach (Expression argument in Arguments)
                argument.GetAllExpressions(list);
        }

        public override Assembly GetReferencedAssembly()
        {
            return PropertyInfo.DeclaringType.Assembly;
        }
    }

    /// <summary>A reference to an attribute by name; Index is its slot once registered.</summary>
    public sealed class External : Expression
    {
        public readonly string Name;
        /// <summary>
        /// Unlike Name it is writable, because it is filled in after the node is built; -1 means no
        /// slot yet.
        /// </summary>
        public int Index = -1;

        public External(string name) : base(typeof(ExternalReference))
        {
            Name = name;
        }
    }

    /// <summary>An embedded graphic of a hosted or embedded control.</summary>
    public sealed class Embedded : Expression
    {
        public readonly string Name;
        public readonly Expression Instance;
        public readonly ScriptMemberInfo ScriptMemberInfo;

        public Embedded(string name, Expression instance, Type type, ScriptMemberInfo smi) : base(type)
        {
            Name = name;
            Instance = instance;
            ScriptMemberInfo = smi;
        }

        public string FullName
        {
            // Built recursively through Embedded instances: a node "b" whose Instance is an
            // Embedded "a" gives "a.b"; the recursion stops at the first instance that is not
            // Embedded.
            get { return Instance is Embedded ? ((Embedded)Instance).FullName + "." + Name : Name; }
        }
    }

    /// <summary>The control that hosts the script.</summary>
    public sealed class Hosted : Expression
    {
        public readonly ScriptMemberInfo ScriptMemberInfo;

        public Hosted(ScriptMemberInfo smi, Type type) : base(type)
        {
            ScriptMemberInfo = smi;
        }
    }

    /// <summary>The inner control of a hosted or embedded control.</summary>
    public sealed class Inner : Expression
    {
        public readonly Expression Instance;

        public Inner(Expression instance, Type type) : base(type)
        {
            Instance = instance;
        }
    }

    /// <summary>A parameter the host hands to the script, such as an event argument.</summary>
    public sealed class Parameter : Expression
    {
        public readonly string Name;

        public Parameter(string name, Type type) : base(type)
        {
            Name = name;
        }
    }

    /// <summary>The IScriptExchange the script reads and writes its references through.</summary>
    public sealed class ScriptExchange : Expression
    {
        public ScriptExchange() : base(typeof(IScriptExchange)) { }
    }

    /// <summary>An array variable written with empty brackets, meaning the whole array.</summary>
    public sealed class WholeArray : Variable
    {
        public WholeArray(string name, Type type) : base(name, type) { }
    }

    /// <summary>The object whose method the emitted script is.</summary>
    public sealed class This : Expression
    {
        public This(Type type) : base(type) { }
    }
}
