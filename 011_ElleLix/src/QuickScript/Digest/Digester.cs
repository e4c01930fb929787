/*
 * Lowers parsed script syntax nodes into a smaller set of primitive nodes that bind directly to
 * reflection handles. Loops become Loop, IfThenElse and ExitLoop. Declarations gain default
 * values. Assignments to external references, indexers, properties and COM members become method
 * calls. The static constructor resolves every MethodInfo, FieldInfo and ConstructorInfo once, and
 * the Digest overloads embed them in new Method, Field and Constructor nodes. Each call rewrites
 * only the node it is given and passes child nodes through as they are. HasQuality and GetQuality
 * build the data-quality expressions that comparisons, negations and assignments to externals
 * carry.
 */
using ElleLix.Scripting;
using ElleLix.QuickScript.Model;
using ElleLix.QuickScript.Runtime;
using System;
using System.Collections;
using System.Reflection;
using ExternalReference = ElleLix.QuickScript.Runtime.ExternalReference;

namespace ElleLix.QuickScript.Digest
{
	public class Digester
	{
		/// <summary>
		/// Reflection handles are resolved once per process and shared by every Digest call, so
		/// rewriting never repeats a by-name lookup.
		/// </summary>
		private static readonly MethodInfo GetEnumerator;
		private static readonly MethodInfo Reset;
		private static readonly MethodInfo MoveNext;
		private static readonly PropertyInfo Current;
		private static readonly MethodInfo TimedOut;
		private static readonly MethodInfo SetExternalFromValue;
		private static readonly MethodInfo SetExternalFromExternal;
		private static readonly MethodInfo SetExternalElementFromValue;
		private static readonly MethodInfo SetExternalElementFromExternal;
		private static readonly MethodInfo InvokeSetProperty;
		private static readonly MethodInfo ActivatorCreateInstance;
		/// <summary>
		/// Expression node for DateTime.MinValue, passed as the timestamp argument when one
		/// external is copied into another.
		/// </summary>
		private static readonly Field MinDateTime;
		private static readonly MethodInfo IsUsable;
		private static readonly MethodInfo InvokeMethod;
		private static readonly MethodInfo InvokeGetProperty;
		private static readonly MethodInfo IsAcceptableQualityProc;
		private static readonly MethodInfo GetTypeFromHandle;
		private static readonly FieldInfo Type_Missing;
		private static readonly MethodInfo IndirectArrayBuilder;
		private static readonly MethodInfo CreateArray;
		private static readonly ConstructorInfo ExternalReferenceConstructor;
		private static readonly ConstructorInfo IndexedExternalReferenceConstructor;
		private static readonly MethodInfo WorseQuality;
		private static readonly MethodInfo AndQuality;
		private static readonly MethodInfo OrQuality;
		private static readonly MethodInfo GetExternalQuality;
		/// <summary>
		/// Expression node for DataQuality.Good, used as the quality of anything that reads no
		/// external reference and as the result of short-circuited logic.
		/// </summary>
		private static readonly Field Good;
		
		/// <summary>
		/// Lookups are by name and, for overloaded members, by exact parameter types; reflection
		/// returns null when nothing matches, so a renamed member leaves a null handle that fails
		/// only when a rewritten node uses it.
		/// </summary>
		static Digester() {
			GetEnumerator = typeof(IEnumerable).GetMethod("GetEnumerator");
			Reset = typeof(IEnumerator).GetMethod("Reset");
			MoveNext = typeof(IEnumerator).GetMethod("MoveNext");
			Current = typeof(IEnumerator).GetProperty("Current");
			TimedOut = typeof(ScriptTimer).GetProperty("TimedOut").GetGetMethod();
			// The four exchange handles are overloads of Set and SetElement told apart only by
			// their parameter type arrays, so the arrays must match the interface signatures
			// exactly.
			SetExternalFromValue = typeof(IScriptExchange).GetMethod("Set", new Type[] { typeof(int), typeof(object), typeof(DataQuality) });
			SetExternalFromExternal = typeof(IScriptExchange).GetMethod("Set", new Type[] { typeof(int), typeof(int), typeof(DateTime) });
			SetExternalElementFromValue = typeof(IScriptExchange).GetMethod("SetElement", new Type[] { typeof(int), typeof(int), typeof(object) });
			SetExternalElementFromExternal = typeof(IScriptExchange).GetMethod("SetElement", new Type[] { typeof(int), typeof(int), typeof(int) });
			InvokeSetProperty = typeof(QuickInvoke).GetMethod("InvokeSetProperty");
			ActivatorCreateInstance = typeof(Activator).GetMethod("CreateInstance", new Type[] { typeof(Type) });
			MinDateTime = new Field(null, typeof(DateTime).GetField("MinValue"));
			IsUsable = typeof(QuickQuality).GetMethod("IsUsable");
			InvokeMethod = typeof(QuickInvoke).GetMethod("InvokeMethod");
			InvokeGetProperty = typeof(QuickInvoke).GetMethod("InvokeGetProperty");
			IsAcceptableQualityProc = typeof(QuickQuality).GetMethod("IsAcceptableQuality");
			GetTypeFromHandle = typeof(Type).GetMethod("GetTypeFromHandle");
			Type_Missing = typeof(Type).GetField("Missing");
			IndirectArrayBuilder = typeof(QuickArray).GetMethod("BuildIndirectArray");
			CreateArray = typeof(Array).GetMethod("CreateInstance", new Type[] { typeof(Type), typeof(int[]) });
			ExternalReferenceConstructor = typeof(ExternalReference).GetConstructor(new Type[] { typeof(int), typeof(IScriptExchange) });
			IndexedExternalReferenceConstructor = typeof(ExternalReference).GetConstructor(new Type[] {typeof(int), typeof(int), typeof(IScriptExchange)});
			WorseQuality = typeof(QuickQuality).GetMethod("WorseQuality");
			AndQuality = typeof(QuickQuality).GetMethod("AndQuality");
			OrQuality = typeof(QuickQuality).GetMethod("OrQuality");
			GetExternalQuality = typeof(IScriptExchange).GetMethod("GetQuality");
			Good = new Field(null, typeof(DataQuality).GetField("Good"));
		}
		
		/// <summary>
		/// Rewrites one statement and copies its code span onto the result; statement kinds with no
		/// branch here are returned unchanged.
		/// </summary>
		public static Statement Digest(Statement statement) {
			Statement digested = statement;
			// A While becomes an endless Loop whose single body statement tests the condition at
			// the top of each pass and exits when it is false.
			if(statement is While) {
				While loop=(While)statement;
				digested=new Loop(new Statement[] { 
					new IfThenElse(
						loop.Condition, loop.Statements, 
						new Statement[] { new ExitLoop() }
					)
				});
			}
			else if(statement is ForEach) {
				// The enumerator is fetched and reset once, then driven by a While on MoveNext;
				// that While is itself a node this method rewrites into a Loop.
				ForEach forEach=(ForEach)statement;
				IList finallyStatements=new ArrayList();
				
				TemporaryDeclaration enumerator=new TemporaryDeclaration(typeof(IEnumerator));
				finallyStatements.Add(enumerator);
				TemporaryVariable enumeratorTemp=new TemporaryVariable(enumerator);
				finallyStatements.Add(new Assignment(
					enumeratorTemp,
					new Method(forEach.Collection, GetEnumerator)
				));
				finallyStatements.Add(new ExpressionStatement(
					new Method(enumeratorTemp, Reset)
				));
				
				While loop=new While(
					new Method(enumeratorTemp, MoveNext),
					new ArrayList()
				);
				// Current is assigned first in the body, so the loop variable holds the element
				// before any user statement runs.
				loop.Statements.Add(
					new Assignment(
						forEach.Variable,
						new Property(enumeratorTemp, Current)
					)
				);
				foreach(Statement inner in forEach.Statements) {
					loop.Statements.Add(inner);
				}
				finallyStatements.Add(loop);
				
				// This list becomes the finally part of the TryFinally, so the enumerator is
				// disposed on every exit path, but only when it implements IDisposable.
				IList catchStatements=new ArrayList();
				Expression isDisposableTest=new IsInstance(enumeratorTemp, typeof(IDisposable));
				MethodInfo disposableDispose=typeof(IDisposable).GetMethod("Dispose");
				catchStatements.Add(
					new IfThenElse(
						isDisposableTest,
						new Statement[] {
							new ExpressionStatement(
								new Method(enumeratorTemp, disposableDispose)
							) 
						},
						new Statement[] {}
					)
				);
				digested=new TryFinally(finallyStatements, catchStatements);
			}
			else if(statement is ForNext) {
				// Start, end and step are each evaluated exactly once, in that order, into double
				// temporaries; the loop variable receives start before end is evaluated.
				ForNext forNext=(ForNext)statement;
				CompoundStatement digestedFor=new CompoundStatement(); //empty statement.
				TemporaryDeclaration startTemp=new TemporaryDeclaration(typeof(double)); //we use doubles since the end and step may
				TemporaryDeclaration endTemp=new TemporaryDeclaration(typeof(double)); //be infinite or NaN and hence the index may not be integral.
				TemporaryDeclaration stepTemp=new TemporaryDeclaration(typeof(double));
				digestedFor.Add(startTemp); //we don't want these to be considered modified by the DeadCode phase,
				digestedFor.Add(endTemp);   //so we add them with naked Add()s instead of AddInitialization.
				digestedFor.Add(stepTemp);
				TemporaryVariable startTempVar=new TemporaryVariable(startTemp);
				TemporaryVariable endTempVar=new TemporaryVariable(endTemp);
				TemporaryVariable stepTempVar=new TemporaryVariable(stepTemp);
				digestedFor.Add(new Assignment(startTempVar, forNext.Start));
				digestedFor.Add(new Assignment(forNext.Variable, startTempVar));
				digestedFor.Add(new Assignment(endTempVar, forNext.End));
				Expression step=forNext.Step;
				// Without an explicit step the direction follows the bounds: For i = 5 To 1 gets
				// step -1 and visits 5, 4, 3, 2, 1.
				if(step==null) step=new IIF(
					new LessThanOrEqual(startTempVar, endTempVar),
					new Number(1.0),
					new Number(-1.0),
					typeof(double)
				);
				Number zero=new Number(0.0);
				digestedFor.Add(new Assignment(stepTempVar, step));
				// A positive step continues while the variable is at most end; zero or a negative
				// step continues while it is at least end.
				Expression continueTest=new IIF(
					new GreaterThan(stepTempVar, zero),
					new LessThanOrEqual(forNext.Variable, endTempVar),
					new GreaterThanOrEqual(forNext.Variable, endTempVar),
					typeof(bool)
				);
				Statement termination=new IfThenElse(
					continueTest,
					forNext.Statements,
					new Statement[] { new ExitLoop() }
				);
				// Termination comes before increment in the Loop, so a normal exit leaves the
				// variable one step past end: 1 To 3 ends with the variable at 4.
				Statement increment=new Assignment(
					forNext.Variable,
					new Addition(forNext.Variable, stepTempVar)
				);
				// True when start equals end, or when the step points from start toward end;
				// otherwise the loop is skipped entirely. For example, 10 To 1 Step 0 and 1 To 10
				// Step -1 both fail this test and never run.
				Expression noProgressTest=new Or(
					new Equal(startTempVar, endTempVar),
					new IIF(
						new LessThan(startTempVar, endTempVar),
						new GreaterThan(stepTempVar, zero),
						new LessThan(stepTempVar, zero),
						typeof(bool)
					)
				);
				digestedFor.Add(new IfThenElse(
					noProgressTest,
					new Statement[] {
						new Loop(
							termination,
							increment
						)
					},
					new Statement[] { }
				));
				digested=digestedFor;
			}
			else if(statement is ExitFor || statement is ExitWhile) {
				// Both exits can share one generic ExitLoop because For and While are both lowered
				// to Loop.
				digested=new ExitLoop();
			}
			else if(statement is Declaration) {
				// An explicit initial value wins. Otherwise strings start empty, float and double
				// start as NaN, external references get an IndirectInitialValue, and enums start
				// at the first value Enum.GetValues returns. Dimensioned declarations get an array
				// builder; any other type is declared without an assignment.
				Declaration decl=(Declaration)statement;
				DeclareVariable declare=new DeclareVariable(decl.VariableName,decl.Type);
				Expression initialValue=null;
				if(decl.InitialValue != null) {
					initialValue=decl.InitialValue;
				}
				else if(decl.Type== typeof(string)) {
					initialValue=new ConstantString(string.Empty);
				}
				else if(decl.Type== typeof(float) || decl.Type== typeof(double)) {
					initialValue=new Number(double.NaN);
				}
				else if (decl.Type==typeof(ExternalReference)) {
					initialValue=new IndirectInitialValue();
				}
				else if(decl.Type.IsEnum) {
					initialValue=new Number(Convert.ToDouble(Enum.GetValues(decl.Type).GetValue(0)));
				}
				else if(decl.Dimensions.Count > 0) {
					initialValue=new ArrayBuilder(decl.Type, decl.ElementType, decl.Dimensions);
				}
				if(initialValue != null) {
					Assignment assign=new Assignment(new Variable(decl.VariableName, decl.Type),initialValue);
					digested=new CompoundStatement(declare,assign);
				}
				else {
					digested=declare;
				}
			}
			else if(statement is CheckForTimeout) {
				// Script argument 1 is read as a ScriptTimer, and the script returns as soon as
				// its TimedOut getter reports true.
				Expression activeCheck=new Method(new ScriptArgument(1), TimedOut);
				digested=new IfThenElse(activeCheck,new Statement[] {new Return()},new Statement[] {});
			}
			else if(statement is Assignment) {
				Assignment assign=(Assignment)statement;
				Expression source=assign.Source;
				Expression destination=assign.Destination;
				// An IndirectInitialValue source stays a plain assignment, so the expression pass
				// later turns it into an ExternalReference constructed with index -1.
				if(source is IndirectInitialValue) {
					digested=statement;
				}
				else if(destination.Type==typeof(ExternalReference)) {
					if(source is Constructor && source.Type==typeof(ExternalReference)) {
						return digested;
					}
					Expression destinationIndex=destination.GetExternalReferenceIndex(false);
					Expression exchange=new ScriptExchange();
					Method setExternal=null;
					// Only the first index of an external element is used. A whole external as
					// source is copied by index; anything else, including another external's
					// element, is written as a value.
					if(destination is Element && ((Element)destination).Instance.Type==typeof(ExternalReference)) {
						Element destElement=(Element)destination;
						Expression destElementIndex=(Expression)destElement.Indices[0];
						if(source.Type==typeof(ExternalReference) && !(source is Element)) {
							Expression sourceIndex=source.GetExternalReferenceIndex(true);
							setExternal=new Method(exchange,SetExternalElementFromExternal,new Expression[] {
								destinationIndex,
								destElementIndex,
								sourceIndex
							});
						}
						else {
							setExternal=new Method(exchange,SetExternalElementFromValue,new Expression[] {
								destinationIndex,
								destElementIndex,
								source
							});
						}
					}
					else if(source.Type==typeof(ExternalReference) && !(source is Element)) {
						Expression sourceIndex=source.GetExternalReferenceIndex(true);
						setExternal=new Method(exchange,SetExternalFromExternal,new Expression[] {
							destinationIndex,
							sourceIndex,
							MinDateTime
						});
					}
					else {
						// A computed value is written together with the quality of its inputs. For
						// example, x = a + 5 with a external writes a's quality, while x = 5
						// writes Good.
						setExternal=new Method(exchange,SetExternalFromValue,new Expression[] {
							destinationIndex,
                            source,
							GetQuality(source)
						});
					}
					digested=new ExpressionStatement(setExternal);
				}
				else if(destination is Element) {
					Element element=destination as Element;
					// Array element stores are left as plain assignments. Other element targets
					// call the setter of the Item indexer, chosen by the index types, with the
					// first index and the value.
					if(element.Instance.Type.IsArray) {
						digested=statement;
					}
					else {
						PropertyInfo property=Binder.GetPropertyInfo(element.Instance.Type,BindingFlags.Instance,"Item",Expression.GetTypes(element.Indices));
						MethodInfo setProperty=property.GetSetMethod();
						digested=new ExpressionStatement(
							new Method(
								element.Instance,
								setProperty,
								new Expression[]{
									(Expression)element.Indices[0],
									source
								}
							)
						);
					}
				}
				else if(destination is Property) {
					Property prop=destination as Property;
					// Reflection setters for indexed properties take the index arguments first and
					// the value last, so the source is appended after them.
					ArrayList setArguments=new ArrayList();
					setArguments.AddRange(prop.Arguments);
					setArguments.Add(source);
					Method setProperty=new Method(prop.Instance, prop.PropertyInfo.GetSetMethod(), setArguments);
					digested=new ExpressionStatement(setProperty);
				}
				else if(destination is ComProperty) {
					ComProperty property=destination as ComProperty;
					Expression properting=new ConstantString(property.PropertyName);
					// COM property stores are late bound by name through
					// QuickInvoke.InvokeSetProperty(instance, name, value).
					Method set=new Method(InvokeSetProperty, new Expression[] { property.Instance, properting, source });
					digested=new ExpressionStatement(set);
				}
				else if (destination is ComMethod) {
					// An assignment to a COM method call is treated as a parameterized property
					// set: instance, name, arguments, then the value.
					ComMethod method=destination as ComMethod;
					ArrayList args=new ArrayList();
					args.Add(method.Instance);
					args.Add(new ConstantString(method.MethodName));
					args.AddRange(method.Arguments);
					args.Add(source);
					digested = new ExpressionStatement(new Method(InvokeSetProperty, args));
				}
			}
			digested.SetCodeSpan(statement);
			return digested;
		}

		/// <summary>
		/// Rewrites one expression by node kind and copies its code span onto the result; kinds
		/// with no branch here fall through to constant folding.
		/// </summary>
		public static Expression Digest(Expression expression) {
			Expression digested = expression;
			if(expression is Binary) {
				 digested=Digest((Binary)expression);
			}
			else if(expression is Unary) {
				digested=Digest((Unary)expression);
			}
			else if(expression is Property) {
				Property prop=(Property)expression;
				digested=new Method(prop.Instance, prop.PropertyInfo.GetGetMethod(), prop.Arguments);
			}
			else if(expression is Element) {
				digested=Digest((Element)expression);
			}
			else if(expression is External) {
				External external=(External)expression;
				// Registers a read of the named external and stores the returned index on the node
				// itself, so the node is mutated rather than replaced.
				external.Index=ExternalReferences.AddRead(external.Name);
				digested=expression;
			}
			else if(expression is ComMethod) {
				digested=Digest((ComMethod)expression);
			}
			else if(expression is ComProperty) {
				digested=Digest((ComProperty)expression);
			}
			else if(expression is Constructor) {
				Constructor cons=expression as Constructor;
				// A constructor call with no ConstructorInfo yields a default value. Non-primitive
				// types use Activator.CreateInstance(Type); primitives use 0.0 converted to the
				// type, so an int yields 0.
				if(cons.ConstructorInfo==null) {
					Expression zero;
					if(!cons.Type.IsPrimitive) { // A struct
						zero=new Method(ActivatorCreateInstance, new Expression[] { new TypeExpression(cons.Type) });
					}
					else {
						zero=new Number(0.0);
					}
					Expression valueExpression=zero;
					digested=Coerce.ChangeType(valueExpression,cons.Type);
				}
			}
			else if (expression is QualityOf) {
				digested=GetQuality((expression as QualityOf).Expression);
			}
			else if (expression is Usable) {
				Expression usable=(expression as Usable).Expression;
				// Usable becomes QuickQuality.IsUsable(exchange, index), which works on the
				// reference's index rather than its value.
				digested=new Method(IsUsable, new ScriptExchange(), usable.GetExternalReferenceIndex(true));
			}
			else if(expression is TypeExpression) {
				TypeExpression type=(TypeExpression)expression;
				// Emits Type.GetTypeFromHandle on a type token, the same pattern typeof uses.
				digested=new Method(GetTypeFromHandle, new TypeHandle(type.TypeToEmit));
			}
			else if(expression is VtMissing) {
				digested=new Field(null, Type_Missing);
			}
			else if(expression is IndirectInitialValue) {
				// A declared external reference starts as an ExternalReference with index -1 bound
				// to the script exchange.
				digested=new Constructor(ExternalReferenceConstructor,new Number(-1.0), new ScriptExchange());
			}
			else if(expression is ArrayBuilder) {
				ArrayBuilder alloc=(ArrayBuilder)expression;
				ArrayList args=new ArrayList();
				MethodInfo createArray;
				// Arrays of external references are built by QuickArray.BuildIndirectArray with
				// the exchange; other arrays use Array.CreateInstance with the element type. The
				// dimension expressions are appended in both cases.
				if(alloc.ElementType==typeof(ExternalReference)) {
					args.Add(new ScriptExchange());
					createArray=IndirectArrayBuilder;
				}
				else {
					args.Add(new TypeExpression(alloc.ElementType));
					createArray=CreateArray;
				}
				args.AddRange(alloc.Dimensions);
				digested=new Method(null, createArray, args);
			}
			else if(expression is Field) {
				digested=expression;
			}
			else if (expression is ConstantString) {
				// Collapses doubled quotes in the literal text, so a""b becomes a"b.
				string s= (expression as ConstantString).Value;
				digested=new ConstantString(s.Replace("\"\"", "\""));
			}
			else {
				digested=AsNumberMaybe(expression);
			}
			digested.SetCodeSpan(expression);
			return digested;
		}

		/// <summary>
		/// Folds constant expressions. When the value can be computed now, it becomes a Number
		/// converted back to the node's type; for example, 2 * 3 of type int becomes 6.
		/// </summary>
		private static Expression AsNumberMaybe(Expression expression) {
			if(!expression.CanGetDouble) {
				return expression;
			}
			return Coerce.ChangeType(new Number(expression.GetDouble()),expression.Type);
		}
		

		/// <summary>
		/// Non-constant add, subtract and math nodes call their bound methods. Bitwise nodes always
		/// call the method behind their delegate. Logical and/or become And/Or nodes.
		/// </summary>
		private static Expression Digest(Binary expression) {
			Expression leftOperand=expression.LeftOperand;
			Expression rightOperand=expression.RightOperand;
			if(expression is AddOrSubtract && !expression.CanGetDouble) {
				return new Method(((AddOrSubtract)expression).MethodInfo, leftOperand,rightOperand);
			}
			else if (expression is Bitwise) {
				return new Method(((Bitwise)expression).Function.Method, leftOperand, rightOperand);
			}
			else if(expression is Comparison) {
				// The QuickCompare overload is the one named after the comparison node's class and
				// matching both operand types.
				MethodInfo method=Binder.GetMethodInfo(typeof(QuickCompare),BindingFlags.Static,expression.GetType().Name, new Type[] { leftOperand.Type,rightOperand.Type });
				Method function=new Method(method, leftOperand, rightOperand);
				// When either side reads an external, the comparison is ANDed with an
				// acceptable-quality check on those inputs.
				if(HasQuality(expression)) {
					return new And(function,IsAcceptableQuality(expression)); 
				}
				else {
					return function;
				}
			}
			else if(expression is LogicalAnd) {
				return new And(leftOperand, rightOperand);
			}
			else if(expression is LogicalOr) {
				return new Or(leftOperand,rightOperand);
			}
			else if(expression is MathOperation && !expression.CanGetDouble) {
				return new Method(((MathOperation)expression).Function.Method, leftOperand, rightOperand);
			}
			else {
				return AsNumberMaybe(expression);
			}
		}

		private static Expression Digest(Unary expression) {
			Expression operand=expression.Expression;
			if(expression is LogicalNot) {
				if(HasQuality(expression)) {
					// A negation that reads an external is likewise ANDed with the quality check
					// on its operand.
					return new And(new Not(operand),IsAcceptableQuality(expression));
				}
				else {
					return new Not(operand);
				}
			}
			else if(expression is Negative) {
				// Negation becomes -1 times the operand and goes through the binary rewrite, so a
				// constant negation folds: -(3) becomes -3.
				return Digest((Binary)new Multiplication(new Number(-1.0), operand));
			}
			else if(expression is Box || expression is ByRef) {
				return expression;
			}
			else {
				return AsNumberMaybe(expression);
			}
		}

		/// <summary>
		/// Array elements are left unchanged. An external element yields a new indexed
		/// ExternalReference rather than a read value. Any other instance calls the indexer getter
		/// with the first index only.
		/// </summary>
		private static Expression Digest(Element element) {
			if(element.Instance.Type.IsArray) {
				return element;
			}
			else {
				if(element.Instance.Type==typeof(ExternalReference)) {
					Expression instanceIndex=element.Instance.GetExternalReferenceIndex(true,true);
					Expression elementIndex=(Expression)element.Indices[0];
					return new Constructor(IndexedExternalReferenceConstructor,instanceIndex,elementIndex,new ScriptExchange());
				}
				else {
					return new Method(element.Instance, Element.GetGetMethod(element.Instance,element.Indices), (Expression)element.Indices[0]);
				}
			}
		}

		/// <summary>
		/// COM calls are late bound: QuickInvoke.InvokeMethod receives the instance, the method
		/// name, and then the original arguments in order.
		/// </summary>
		private static Expression Digest(ComMethod comMethod) {
			ArrayList list=new ArrayList();
			list.Add(comMethod.Instance);
			list.Add(new ConstantString(comMethod.MethodName));
			list.AddRange(comMethod.Arguments);
			return new Method(InvokeMethod, list);
		}

		private static Expression Digest(ComProperty comProperty) {
			return new Method(InvokeGetProperty, comProperty.Instance, new ConstantString(comProperty.PropertyName));
		}

		/// <summary>
		/// Wraps the combined input quality of the expression in QuickQuality.IsAcceptableQuality.
		/// </summary>
		public static Expression IsAcceptableQuality(Expression expression) {
			return new Method(IsAcceptableQualityProc,GetQuality(expression));
		}

		/// <summary>
		/// Recurses through binary and unary nodes and is true if any leaf has type
		/// ExternalReference; other nodes, such as method calls, are judged only by their own type.
		/// </summary>
		public static bool HasQuality(Expression expression) {
			if(expression is Binary) {
				Binary binary=(Binary)expression;
				return HasQuality(binary.LeftOperand) || HasQuality(binary.RightOperand);
			}
			else if(expression is Unary) {
				return HasQuality(((Unary)expression).Expression);
			}
			else {
				return expression.Type==typeof(ExternalReference);
			}
		}

		/// <summary>
		/// Builds an expression of type DataQuality describing how trustworthy the expression's
		/// value is, following the same structure as the expression itself.
		/// </summary>
		public static Expression GetQuality(Expression expression) {
            if (expression is Binary) {
                Binary binary = (Binary)expression;
                Expression left = binary.LeftOperand;
                Expression right = binary.RightOperand;
                if (binary is LogicalOr) {
                    if (!HasQuality(left)) {
                        // If only one side reads externals, a true plain side decides the Or with
                        // Good quality; otherwise the other side's quality is used. For example,
                        // flag Or ext > 5 with flag true gives Good.
                        return new IIF(left,Good, GetQuality(right), typeof(DataQuality));
                    }
                    else if (!HasQuality(right)) {
                        return new IIF(right, Good, GetQuality(left), typeof(DataQuality));
                    }

                    // When both sides read externals, the left value and its quality are evaluated
                    // once into temporaries. A true left of Good quality yields Good; otherwise
                    // OrQuality combines both values and qualities.
                    TemporaryDeclaration leftConditionDeclaration = new TemporaryDeclaration(typeof(bool));
                    TemporaryDeclaration conditionQualityDeclaration = new TemporaryDeclaration(typeof(DataQuality));

                    TemporaryVariable leftCondition = new TemporaryVariable(leftConditionDeclaration);
                    TemporaryVariable conditionQuality = new TemporaryVariable(conditionQualityDeclaration);

                    Assignment assignLeftCondition = new Assignment(leftCondition, left);
                    Assignment assignConditionQuality = new Assignment(conditionQuality, GetQuality(left));
                    Expression test = new And(leftCondition, new Equal(conditionQuality, Good));
                    Statement[] trueStatements = new Statement[] { new PushStatement(Good) };
                    Statement[] falseStatements = new Statement[] {
                        new PushStatement(new Method(OrQuality, leftCondition, conditionQuality, right, GetQuality(right)))
                    };

                    Statement si=new IfThenElse(test, trueStatements, falseStatements);
                    return new PushExpression(
                        new Statement[] { leftConditionDeclaration, conditionQualityDeclaration, assignLeftCondition, assignConditionQuality, 
                        si },
                        typeof(DataQuality)
                    );
                }
                else if (binary is LogicalAnd) {
                    if (!HasQuality(left)) {
                        // Mirror of the Or case: a plain side that is false decides the And with
                        // Good quality, whatever the other side's quality.
                        return new IIF(left, GetQuality(right), Good,typeof(DataQuality));
                    }
                    else if (!HasQuality(right)) {
                        return new IIF(right, GetQuality(left), Good, typeof(DataQuality));
                    }
                    TemporaryDeclaration leftConditionDeclaration = new TemporaryDeclaration(typeof(bool));
                    TemporaryDeclaration conditionQualityDeclaration = new TemporaryDeclaration(typeof(DataQuality));

                    TemporaryVariable leftCondition = new TemporaryVariable(leftConditionDeclaration);
                    TemporaryVariable conditionQuality = new TemporaryVariable(conditionQualityDeclaration);

                    Assignment assignLeftCondition = new Assignment(leftCondition, left);
                    Assignment assignConditionQuality = new Assignment(conditionQuality, GetQuality(left));
                    // A false left of Good quality already decides the And, so only then is Good
                    // pushed without consulting AndQuality.
                    Expression test = new And(new Not(leftCondition), new Equal(conditionQuality, Good));
                    Statement[] trueStatements = new Statement[] { new PushStatement(Good) };
                    Statement[] falseStatements = new Statement[] {
                        new PushStatement(new Method(AndQuality, leftCondition, conditionQuality, right, GetQuality(right)))
                    };

                    Statement si=new IfThenElse(test, trueStatements, falseStatements);
                    return new PushExpression(
                        new Statement[] { leftConditionDeclaration, conditionQualityDeclaration, assignLeftCondition, assignConditionQuality, 
                        si },
                        typeof(DataQuality)
                    );
                }
                else if(!HasQuality(left)) {
                    // For other binary nodes, a side without externals contributes nothing. When
                    // both sides read externals, WorseQuality picks between them; for example, a +
                    // b gives WorseQuality(quality of a, quality of b).
                    return GetQuality(right);
                }
                else if(!HasQuality(right)) {
                    return GetQuality(left);
                }
                else {
                    return new Method(WorseQuality, GetQuality(left), GetQuality(right));
                }
            }
            else if (expression is Unary) {
                return GetQuality(((Unary)expression).Expression);
            }
            else if (expression.Type == typeof(ExternalReference)) {
				// Each external leaf reports its quality through the exchange by its reference
				// index.
				return new Method(new ScriptExchange(), GetExternalQuality, expression.GetExternalReferenceIndex(true));
			}
			else {
				return Good;
			}
		}
	}
}
