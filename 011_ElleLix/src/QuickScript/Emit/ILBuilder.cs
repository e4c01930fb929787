/*
 * Compiles a script's statement and expression tree into IL through the supplied ILGenerator. The
 * public Emit overloads run every statement and expression through Digester.Digest, then dispatch
 * on its runtime type to emit opcodes, recursing into children. Variables maps script names to a
 * LocalBuilder or a FieldInfo, and LoadFrom, StoreTo and EmitReference pick local or field opcodes
 * from that. State shared across calls: LoopStack holds the exit labels of enclosing loops,
 * TryDepth and ReturnLabel route returns out of protected regions, and LineNumber limits sequence
 * points to one per new source line. ILGenerator must be set before emitting, and
 * SymbolDocumentWriter as well when DebugEnabled is on.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using ElleLix.QuickScript.Model;
using ElleLix.QuickScript.Digest;
using ElleLix.QuickScript.Runtime;
using ElleLix.Scripting;
using System.Diagnostics.SymbolStore;
using ExternalReference = ElleLix.QuickScript.Runtime.ExternalReference;

namespace ElleLix.QuickScript.Emit
{
	public class ILBuilder
	{
		#region Variables

		public ILGenerator ILGenerator;
		public bool DebugEnabled;
		public ISymbolDocumentWriter SymbolDocumentWriter;
		/// <summary>
		/// When true, each Loop body ends with an emitted CheckForTimeout statement before jumping
		/// back to its start.
		/// </summary>
		public bool CheckForTimeout;
		/// <summary>
		/// Maps each script variable name to a LocalBuilder or a FieldInfo; DeclareVariable treats
		/// a null lookup as a name not yet declared.
		/// </summary>
		public readonly Variables Variables = new Variables();

		/// <summary>
		/// Exit labels of the enclosing Loop statements, innermost on top; ExitLoop leaves to the
		/// top one.
		/// </summary>
		private Stack LoopStack = new Stack();
		// How many protected regions enclose the code being emitted, and the ret that a return
		// inside them leaves to, placed after the outermost one.
		private int TryDepth;
		private Label? ReturnLabel;
		/// <summary>
		/// Highest source line that has received a sequence point; statements starting on this line
		/// or an earlier one get none.
		/// </summary>
		public int LineNumber;
		/// <summary>
		/// When true, DeclareVariable declares no local and registers no name for the variable.
		/// </summary>
		public bool DeclarationsAreFields;
		/// <summary>
		/// Loaded from this for ScriptExchange expressions; External uses that value to construct
		/// its ExternalReference.
		/// </summary>
		public FieldInfo FieldScriptExchange;

		#endregion

		#region Emit statements

		/// <summary>
		/// Emits a statement block. Declarations of ExternalReference (or arrays of it) make the
		/// whole block a try whose finally unbinds them. All names the block declares are dropped
		/// from Variables afterwards, so they do not resolve past the block.
		/// </summary>
		public void Emit(IEnumerable statements)
		{
			List<Declaration> externals = new List<Declaration>();
			List<string> external_names = new List<string>();

			// The statements are enumerated twice, once here and once to emit them, so the
			// argument must be a collection that can be walked again.
			foreach (Statement statement in  statements)
				if (statement is Declaration)
				{
					Declaration declaration = statement as Declaration;
					externals.Add(declaration);
					Type type = declaration.Type;
					// An array declaration counts by its element type, so ExternalReference[] is
					// unbound like a single ExternalReference.
					type = type.IsArray ? type.GetElementType() : type;
					if (type == typeof(ExternalReference))
						external_names.Add(declaration.VariableName);
				}

			// The try is opened only when there is something to unbind. Raising TryDepth makes any
			// Return inside the block emit leave instead of ret.
			if (external_names.Count > 0)
			{
				ILGenerator.BeginExceptionBlock();
				TryDepth++;
			}

			foreach (Statement statement in statements)
				Emit(statement);

			if (external_names.Count > 0)
			{
                    // The finally calls ExternalReference.Unbind on each external variable, loaded
                    // as object, so it runs on normal exit, on a return and on an exception.
                    ILGenerator.BeginFinallyBlock();
				foreach (string external in external_names)
					Emit(new Method(Unbind, new Variable(external, typeof(object))));

				// The helper, not the generator call, is used so TryDepth drops and a pending
				// return ret gets placed.
				EndExceptionBlock();
			}
			
			// Every declaration is removed, not only the external ones. This happens at emit time,
			// so a later DeclareVariable of the same name creates new storage.
			foreach (Declaration declaration in externals)
				Variables.Remove(declaration.VariableName);
		}

		public void Emit(Statement statement)
		{
			// A point is marked only for a statement starting after the last marked line, so
			// several statements on one line share the first point.
			if (DebugEnabled && statement.CodeSpan.Start.Line > LineNumber)
			{
				ICodeSpan codeSpan;
				int l = statement.CodeSpan.Start.Line;
				int c = statement.CodeSpan.Start.Column;
				CodeSpan localCodeSpan = new CodeSpan(l, c, l, c);
				// While and If points cover only the condition. For points run from the statement
				// start to the Step (or End) expression, and ForEach points to the collection, so
				// the point covers the header rather than the body.
				if (statement is While)
					codeSpan = (statement as While).Condition;
				else if (statement is IfThenElse)
					codeSpan = (statement as IfThenElse).Condition;
				else if (statement is ForNext)
				{
					ForNext fornext = statement as ForNext;
					codeSpan = CodeSpan.Combine(localCodeSpan, fornext.Step == null ? fornext.End : fornext.Step);
				}
				else if (statement is ForEach)
				{
					ForEach forEach = statement as ForEach;
					codeSpan = CodeSpan.Combine(localCodeSpan, forEach.Collection);
				}
				else
					codeSpan = statement.CodeSpan;
				// Taken from the chosen span, which for While and If is the condition's line and
				// may be later than the statement's own start.
				LineNumber = codeSpan.CodeSpan.Start.Line;
				SequencePoint(codeSpan);
			}

			// Digest runs after the sequence point, so the point uses the span as written while
			// the branches below see only the digested form.
			statement = Digester.Digest(statement);

			if (statement is ExitLoop)
			{
				// With no enclosing loop, nothing is emitted. leave is used so an exit from inside
				// a try also runs its finally.
				if (LoopStack.Count > 0)
					ILGenerator.Emit(OpCodes.Leave, (Label)LoopStack.Peek());
			}
			else if (statement is ElleLix.QuickScript.Digest.Return)
			{
				// A ret may not stand inside a protected region: there the return leaves to a ret
				// after the outermost region, so that the finally blocks run on the way.
				if (TryDepth > 0)
				{
					// One label serves every return inside the outermost protected region. It is
					// created on first use and placed by EndExceptionBlock.
					if (ReturnLabel == null)
						ReturnLabel = CreateLabel();
					ILGenerator.Emit(OpCodes.Leave, ReturnLabel.Value);
				}
				else
					ILGenerator.Emit(OpCodes.Ret);
			}
			else if (statement is ExpressionStatement)
			{
				Expression expression = (statement as ExpressionStatement).Expression;
				EmitAs(expression, null);
				// A non-void result is popped to keep the stack balanced; a null Type counts as no
				// result.
				if ((expression.Type != null) && (expression.Type != typeof(void)))
					ILGenerator.Emit(OpCodes.Pop);
			}
			else if (statement is IfThenElse)
			{
				IfThenElse ifThenElse = statement as IfThenElse;
				Label exit = CreateLabel();
				// With an else branch: condition, brfalse else, then-block, br exit, else-block,
				// exit. Without one, brfalse goes straight to exit.
				if (ifThenElse.ElseStatements.Count > 0)
				{
					Label elseLabel = CreateLabel();
					
					EmitAs(ifThenElse.Condition, typeof(bool));
					JumpIfFalse(elseLabel);
					Emit(ifThenElse.ThenStatements);
					Jump(exit);
					
					MarkLabel(elseLabel);
					Emit(ifThenElse.ElseStatements);
				}
				else
				{
					EmitAs(ifThenElse.Condition, typeof(bool));
					JumpIfFalse(exit);
					Emit(ifThenElse.ThenStatements);
				}
				MarkLabel(exit);
			}
			else if (statement is PushStatement)
			{
				PushStatement push = statement as PushStatement;
				// Unlike ExpressionStatement, the value stays on the stack; OnTheStack expressions
				// stand for such values later and emit nothing.
				Emit(push.Expression);
			}
			else if (statement is TemporaryDeclaration)
			{
				TemporaryDeclaration temporary = statement as TemporaryDeclaration;
				// The handle is what TemporaryVariable loads and stores, so this declaration must
				// be emitted before any use of the temporary.
				temporary.Handle = DeclareLocal(temporary.Type);
			}
			else if (statement is Loop)
			{
				Loop loop = statement as Loop;
				// The exit label is pushed before the body so ExitLoop statements inside it leave
				// to this loop. The loop has no condition of its own; control leaves only through
				// leave, a return or an exception.
				LoopStack.Push(CreateLabel());
				Label label = CreateLabel();
				MarkLabel(label);
				Emit(loop.Statements);
				if (CheckForTimeout)
				{
					// The flag is off while the check is emitted, so any Loop inside the check's
					// own code gets no check of its own.
					CheckForTimeout = false;
					Emit(new CheckForTimeout());
					CheckForTimeout = true;
				}
				Jump(label);
				MarkLabel((Label)LoopStack.Pop());
			}
			else if (statement is TryFinally)
			{
				TryFinally tryFinally= statement as TryFinally;
				// TryDepth rises here and falls in EndExceptionBlock, so returns in both blocks
				// are routed through leave.
				ILGenerator.BeginExceptionBlock();
				TryDepth++;
				Emit(tryFinally.TryStatements);
				ILGenerator.BeginFinallyBlock();
				Emit(tryFinally.FinallyStatements);
				EndExceptionBlock();

			}
			else if (statement is Nop)
				ILGenerator.Emit(OpCodes.Nop);
			else if (statement is CompoundStatement)
				Emit((statement as CompoundStatement).Statements);
			else if (statement is DeclareVariable)
			{
				// Gives the declaration's sequence point an instruction even when nothing else is
				// emitted for it.
				if (DebugEnabled)
					ILGenerator.Emit(OpCodes.Nop);

				DeclareVariable declareVariable = statement as DeclareVariable;
				Object instance = Variables[declareVariable.Name];

				// A name already known emits nothing, not even zeroing, so the existing storage
				// keeps its value.
				if (instance != null)
					return;

				LocalBuilder localBuilder = null;
				if (!DeclarationsAreFields)
				{
					localBuilder = DeclareLocal(declareVariable.Type);
					Variables[declareVariable.Name] = localBuilder;

					// The local is named in the debug symbols only when a symbol writer is set.
					if (this.SymbolDocumentWriter != null)
					{
						localBuilder.SetLocalSymInfo(declareVariable.Name);
					}
				}

				// Structs that are not numbers are zeroed through initobj on their address;
				// numbers and reference types are not initialized here.
				if ((declareVariable.Type.IsValueType) && (!Binder.IsNumber(declareVariable.Type)))
				{
					Variable variable = new Variable(declareVariable.Name, declareVariable.Type);
					EmitReference(variable);
					ILGenerator.Emit(OpCodes.Initobj, declareVariable.Type);
				}
			}
			else if (statement is Assignment)
			{
				Assignment assignment = statement as Assignment;
				
				if (assignment.Destination is Variable)
				{
					string name = (assignment.Destination as Variable).Name;
					Object variable = Variables[name];
					// stfld takes the object and then the value, so this must be pushed before the
					// source.
					if (variable is FieldInfo)
						This();
					EmitAs(assignment.Source, assignment.Destination.Type);
					StoreTo(variable);
				}
				else if (assignment.Destination is Field)
				{
					Field field = assignment.Destination as Field;
					// The instance is pushed through EmitReference as an address (ldloca, ldflda,
					// or a temporary for other expressions), then the coerced value, then stfld.
					EmitReference(field.Instance);
					EmitAs(assignment.Source, assignment.Destination.Type);
					StoreTo(field.FieldInfo);
				}
                    else if (assignment.Destination is Element)
                    {
                        // Lowered to Array.SetValue(object, int...): array, boxed value, then each
                        // script index minus one, since script indices start at one; a(2,3) = v
                        // becomes SetValue(v, 1, 2).
                        Element element = assignment.Destination as Element;
                        ArrayList list = new ArrayList();

                        Emit(element.Instance);
                        Emit(new Box(Coerce.ChangeType(assignment.Source, element.Type)));

                        list = new ArrayList();
                        // These markers give the call its argument types without emitting code,
                        // because the values are already pushed.
                        list.Add(new OnTheStack(typeof(object)));
                        foreach (Expression index in element.Indices)
                        {
                            EmitAs(index, typeof(int));
                            Emit(1);
                            ILGenerator.Emit(OpCodes.Sub);
                            list.Add(new OnTheStack(typeof(int)));
                        }

                        // One index uses SetValue1, two SetValue2 and three SetValue3; any other
                        // count falls back to SetValue1.
                        MethodInfo setValue = SetValue1;
                        switch (element.Indices.Count)
                        {
                            case 2: setValue = SetValue2; break;
                            case 3: setValue = SetValue3; break;
                        }

                        // The array is also already on the stack, so the instance is an OnTheStack
                        // of the array type; the null target type takes the call's void result as
                        // is.
                        EmitAs(new Method(new OnTheStack(element.Instance.Type), setValue, list), null);
                    }
				else if (assignment.Destination is TemporaryVariable)
				{
					EmitAs(assignment.Source, assignment.Destination.Type);
					TemporaryVariable tv = assignment.Destination as TemporaryVariable;
					// Temporaries are always locals created through DeclareLocal, so the handle is
					// stored with stloc.
					StoreTo(tv.Handle as LocalBuilder);
				}
			}
		}

		#endregion

		#region Emit expressions

		/// <summary>
		/// Coerce.ChangeType wraps the expression for the target type; callers pass null where they
		/// need no particular type.
		/// </summary>
		public void EmitAs(Expression expression, Type type)
		{
			Emit(Coerce.ChangeType(expression, type));
		}

		public void Emit(Expression expression)
		{
			expression = Digester.Digest(expression);

			// The value was pushed by earlier code; the expression only carries its Type.
			if (expression is OnTheStack)
				//do nothing
				return;
			if (expression is Constant)
				Emit(expression as Constant);
			else if (expression is Unary)
				Emit(expression as Unary);
			else if (expression is Binary)
				Emit(expression as Binary);
			else if (expression is External)
			{
				int index = (expression as External).Index;
				// Builds new ExternalReference(index, exchange), with the exchange loaded from
				// FieldScriptExchange.
				Emit(new Constructor(ExternalReference_Constructor, new Number(index), new ScriptExchange()));
			}
			else if (expression is Variable)
				LoadFrom(Variables[(expression as Variable).Name]);
			else if (expression is ScriptExchange)
				LoadFrom(FieldScriptExchange);
			else if (expression is This)
				This();
			else if (expression is Method)
			{
				Method method = expression as Method;

				MethodInfo methodInfo = method.MethodInfo;
				Expression instance = method.Instance;
				// Virtual methods use callvirt and others use call.
				OpCode convention = methodInfo.IsVirtual ? OpCodes.Callvirt : OpCodes.Call;
				if (instance != null)
				{
					EmitInstance(instance, methodInfo);
					// A value-type instance calling a method declared elsewhere, such as one
					// inherited from object, is boxed and called with callvirt; EmitInstance
					// pushed the value itself, not an address, for this case.
					if (methodInfo.DeclaringType != instance.Type)
						if (instance.Type.IsValueType)
						{
							ILGenerator.Emit(OpCodes.Box, instance.Type);
							convention = OpCodes.Callvirt;
						}
				}
				EmitArguments(method.Arguments, method.Parameters);
				ILGenerator.Emit(convention, methodInfo);
			}
			else if (expression is Constructor)
			{
				Constructor constructor = expression as Constructor;
				EmitArguments(constructor.Arguments, constructor.Parameters);
				ILGenerator.Emit(OpCodes.Newobj, constructor.ConstructorInfo);
			}
			else if (expression is ParamsArray)
			{
				// Builds the array in a temporary: Array.CreateInstance(element type, count), then
				// SetValue(argument, i) for each argument from zero, then the temporary is loaded.
				// The array type is found by name, element type name plus "[]".
				IList arguments = (expression as ParamsArray).Arguments;

				Type baseType = expression.Type.GetElementType();

				Type arrayType = Types.GetType(baseType.ToString() + "[]");
				TemporaryDeclaration declaration = new TemporaryDeclaration(arrayType);
				Emit(declaration);
				Method newArray = new Method(CreateArray, new TypeExpression(baseType), new Number(arguments.Count));
				TemporaryVariable temporary = new TemporaryVariable(declaration);
				Emit(new Assignment(temporary, newArray));
				int index = 0;
				foreach (Expression argument in arguments)
					Emit(new Method(temporary, SetValue1, argument, new Number(index++)));
				Emit(temporary);
			}
			else if (expression is ScriptArgument)
				LoadArgument((expression as ScriptArgument).Index);
			else if (expression is Field)
				Emit(expression as Field, false);
			else if (expression is IIF)
			{
				IIF iif = expression as IIF;
				Label elseLabel = CreateLabel();
				Label exit = CreateLabel();
				// Both branches are coerced to the IIF's type so the stack holds one type at the
				// exit label.
				EmitAs(iif.Condition, typeof(bool));
				JumpIfFalse(elseLabel);
				EmitAs(iif.ThenExpression, iif.Type);
				Jump(exit);
				MarkLabel(elseLabel);
				EmitAs(iif.ElseExpression, iif.Type);
				MarkLabel(exit);
			}
			else if (expression is PushExpression)
			{
				// Any value comes from PushStatements inside, which leave theirs on the stack.
				foreach (Statement next in (expression as PushExpression).Statements)
					Emit(next);
			}
			else if (expression is TemporaryVariable)
			{
                TemporaryVariable temporary = expression as TemporaryVariable;
				LoadFrom(temporary.Handle);
			}
			else if (expression is IsInstance)
			{
				IsInstance isInstance = expression as IsInstance;
				Emit(isInstance.Expression);
				// isinst leaves null on the stack when the object is not of the base type.
				ILGenerator.Emit(OpCodes.Isinst, isInstance.BaseType);
			}
			else if (expression is TypeHandle)
			{
				// ldtoken pushes a RuntimeTypeHandle for the type.
				ILGenerator.Emit(OpCodes.Ldtoken, (expression as TypeHandle).TypeToEmit);
			}
			else if (expression is Element)
			{
				// Read through Array.GetValue with each script index minus one: a(2,3) reads
				// GetValue(1, 2). The object result is then coerced to the element's type.
				Element element = expression as Element;
				ArrayList list = new ArrayList();

                Emit(element.Instance);
                foreach (Expression index in element.Indices)
                {
                    EmitAs(index, typeof(int));
                    Emit(1);
                    ILGenerator.Emit(OpCodes.Sub);
                    list.Add(new OnTheStack(typeof(int)));
                }
                
				MethodInfo getValue = GetValue1;
				switch (element.Indices.Count)
				{
					case 2: getValue = GetValue2; break;
					case 3: getValue = GetValue3; break;
				}
                
                EmitAs(new Method(new OnTheStack(element.Instance.Type), getValue, list), element.Type);
			}
		}

		void Emit(Constant expression)
		{
			if (expression is Bool)
				Emit((expression as Bool).Value);
			else if (expression is Number)
			{
				Number number = expression as Number;
				// Numbers typed int become integer constants; others go to the overload chosen by
				// the type of Value.
				if (number.Type == typeof(int))
					Emit((int)number.Value);
				else
					Emit(number.Value);
			}
			else if (expression is ConstantDouble)
				Emit((expression as ConstantDouble).Value);
			else if (expression is ConstantString)
				Emit((expression as ConstantString).Value);
			else if (expression is Null)
				Emit(0);
		}

		void Emit(Unary expression)
		{
			Expression operand = expression.Expression;

			// Compares the bool with zero: true (1) gives 0 and false (0) gives 1.
			if (expression is Not)
			{
				EmitAs(operand, typeof(bool));
				Emit(0);
				ILGenerator.Emit(OpCodes.Ceq);
			}
			else if (expression is Complement)
			{
				// Bitwise complement on an int: 5 becomes -6.
				EmitAs(operand, typeof(int));
				ILGenerator.Emit(OpCodes.Not);
			}
			else if (expression is Box)
			{
				// Only value types get a box instruction; a reference is already an object and
				// passes through.
				EmitAs(operand, null);
				if (operand.Type.IsValueType)
					ILGenerator.Emit(OpCodes.Box, operand.Type);
			}
			else if (expression is Unbox)
			{
				Emit(operand);
				Unbox unbox = expression as Unbox;
				if (unbox.Type.IsValueType)
				{
					// unbox yields the address of the boxed value and ldobj copies the value out.
					// For reference types, no instruction is emitted.
					ILGenerator.Emit(OpCodes.Unbox, unbox.Type);
					ILGenerator.Emit(OpCodes.Ldobj, unbox.Type);
				}
			}
			else if (expression is Cast)
			{
				EmitAs(operand, null);
				ILGenerator.Emit(OpCodes.Castclass, (expression as Cast).Type);
			}
			else if (expression is ByRef)
				EmitReference(operand);
		}

		void Emit(Binary expression)
		{
			Expression left = expression.LeftOperand;
			Expression right = expression.RightOperand;

			// Only And and Or are emitted here, and both short-circuit.
			if (!(expression is And) && !(expression is Or))
				return;

			EmitAs(left, typeof(bool));

			Label checkEnd = CreateLabel();
			Label end = CreateLabel();
			// And: a false left pushes 0 without evaluating the right. Or: a true left pushes 1
			// without it. So False And x never runs x.
			if (expression is And)
			{
				JumpIfFalse(checkEnd);
				EmitAs(right, typeof(bool));
				// The short branch jumps over a single one-byte constant load, so its one-byte
				// offset always reaches end.
				ShortJump(end);
				MarkLabel(checkEnd);
				Emit(false);
			}
			else
			{
				JumpIfTrue(checkEnd);
				EmitAs(right, typeof(bool));
				ShortJump(end);
				MarkLabel(checkEnd);
				Emit(true);
			}
			MarkLabel(end);
		}


		/// <summary>
		/// Pushes an address: ldloca for locals, this plus ldflda for fields. Any other expression
		/// is first stored in a new temporary, so changes through the address affect only that
		/// copy.
		/// </summary>
		void EmitReference(Expression expression)
		{
			Object variable;
			if (expression is Variable)
				variable = Variables[(expression as Variable).Name];
			else if (expression is TemporaryVariable)
				variable = (expression as TemporaryVariable).Handle;
			else
			{
				TemporaryDeclaration declaration = new TemporaryDeclaration(expression.Type);
				Emit(declaration);
				TemporaryVariable localVariable = new TemporaryVariable(declaration);
				Emit(new Assignment(localVariable, expression));
				variable = localVariable.Handle;
			}

			if (variable is LocalBuilder)
				ILGenerator.Emit(OpCodes.Ldloca, (LocalBuilder)variable);
			else
			{
				This();
				ILGenerator.Emit(OpCodes.Ldflda, (FieldInfo)variable);
			}
		}

		/// <summary>
		/// Enum fields and literal constants are emitted as constants read through reflection:
		/// double as is, float and long widened to double, string, and anything else as int, so a
		/// long constant 5 becomes ldc.r8 5.0. When isMethodInstance is true, a value-type field is
		/// pushed as an address so the call acts on the field in place.
		/// </summary>
		void Emit(Field field, bool isMethodInstance)
		{
			FieldInfo fieldInfo = field.FieldInfo;
			if (field.Instance != null)
				EmitInstance(field.Instance, fieldInfo);
			if (field.IsEnum)
				Emit(Convert.ToInt32(fieldInfo.GetValue(null)));
			else if (fieldInfo.IsLiteral)
			{
				Object value = fieldInfo.GetValue(null);
				Type type = field.Type;
				if (type == typeof(System.Double))
					Emit((double)value);
				else if (type == typeof(System.Single))
					Emit((double)((float)value));
				else if (type == typeof(System.String))
					Emit((string)value);
				else if (type == typeof(System.Int64))
					Emit((double)((long)value));
				else
					Emit(Convert.ToInt32(value));
			}
			else if (isMethodInstance && fieldInfo.FieldType.IsValueType)
				ILGenerator.Emit(fieldInfo.IsStatic ? OpCodes.Ldsflda : OpCodes.Ldflda, fieldInfo);
			else
				ILGenerator.Emit(fieldInfo.IsStatic ? OpCodes.Ldsfld : OpCodes.Ldfld, fieldInfo);
		}

		/// <summary>
		/// Chooses the call target: a field is passed on to the Field overload. A value-type result
		/// that is not a variable, temporary or property, whose type declares the member, is copied
		/// into a temporary and its address pushed. A value type whose member is declared elsewhere
		/// is pushed by value; other value types by address; references as they are.
		/// </summary>
		void EmitInstance(Expression instance, MemberInfo mi)
		{
			if (instance is Field)
				Emit(instance as Field, mi.DeclaringType == instance.Type);
			else if (instance.Type.IsValueType)
				if (!(instance is Variable) && !(instance is TemporaryVariable) && !(instance is Property) && mi.DeclaringType == instance.Type)
				{
					TemporaryDeclaration declaration = new TemporaryDeclaration(instance.Type);
					Emit(declaration);
					TemporaryVariable temporary = new TemporaryVariable(declaration);
					Emit(new Assignment(temporary, instance));
					EmitReference(temporary);
				}
				else if (instance.Type.IsValueType && mi.DeclaringType != instance.Type)
					Emit(instance);
				else
					EmitReference(instance);
			else
				Emit(instance);
		}

		void EmitArguments(IList args, ParameterInfo[] parameters)
		{
			// Arguments.Convert pairs the arguments with the parameters, and each result is
			// emitted in order.
			foreach (Object o in Arguments.Convert(args, parameters))
				Emit(o as Expression);
		}

		#endregion

		#region Compiler services

		private void SequencePoint(ICodeSpan codeSpan)
		{
			CodeSpan span = codeSpan.CodeSpan;
			// The end column is passed as one past the span's end column.
			ILGenerator.MarkSequencePoint(this.SymbolDocumentWriter, span.Start.Line, span.Start.Column, span.End.Line, span.End.Column + 1);
		}

		/// <summary>
		/// In an instance method argument 0 is this.
		/// </summary>
		void This()
		{
			LoadArgument(0);
		}

		/// <summary>
		/// Anything that is not a LocalBuilder is treated as a field of this and loaded through
		/// this plus ldfld.
		/// </summary>
		void LoadFrom(Object variable)
		{
			if (variable is LocalBuilder)
				ILGenerator.Emit(OpCodes.Ldloc, (LocalBuilder)variable);
			else
			{
				This();
				ILGenerator.Emit(OpCodes.Ldfld, (FieldInfo)variable);
			}
		}

		/// <summary>
		/// For a field, the caller must already have pushed this before the value, as the
		/// Assignment branch does.
		/// </summary>
		public void StoreTo(Object variable)
		{
			if (variable is LocalBuilder)
				ILGenerator.Emit(OpCodes.Stloc, (LocalBuilder)variable);
			else
				ILGenerator.Emit(OpCodes.Stfld, (FieldInfo)variable);
		}

		Label CreateLabel()
		{
			return ILGenerator.DefineLabel();
		}

		void MarkLabel(Label label)
		{
			ILGenerator.MarkLabel(label);
		}

		void JumpIfFalse(Label label)
		{
			ILGenerator.Emit(OpCodes.Brfalse, label);
		}

		void JumpIfTrue(Label label)
		{
			ILGenerator.Emit(OpCodes.Brtrue, label);
		}

		void Jump(Label label)
		{
			ILGenerator.Emit(OpCodes.Br, label);
		}

		/// <summary>
		/// Closes a protected region. After the outermost one, the ret that returns inside it left
		/// to is placed, jumped over by the code that runs on.
		/// </summary>
		void EndExceptionBlock()
		{
			ILGenerator.EndExceptionBlock();
			// Only closing the outermost region with a pending return places the shared ret. The
			// branch to after skips it, so code falling out of the region continues. With nested
			// regions, the inner close leaves TryDepth at 1 and places nothing.
			if (--TryDepth == 0 && ReturnLabel != null)
			{
				Label after = CreateLabel();
				Jump(after);
				MarkLabel(ReturnLabel.Value);
				ILGenerator.Emit(OpCodes.Ret);
				MarkLabel(after);
				ReturnLabel = null;
			}
		}

		void ShortJump(Label label)
		{
			ILGenerator.Emit(OpCodes.Br_S, label);
		}

		LocalBuilder DeclareLocal(Type type)
		{
			return ILGenerator.DeclareLocal(type);
		}

		void Emit(bool b)
		{
			Emit(b ? 1 : 0);
		}

		/// <summary>
		/// Uses the shortest load: 0 to 8 have their own opcodes, other small values use ldc.i4.s,
		/// and the rest ldc.i4. For example, 100 loads with ldc.i4.s and 1000 with ldc.i4.
		/// </summary>
		void Emit(int i)
		{
			switch (i)
			{
				case 0: ILGenerator.Emit(OpCodes.Ldc_I4_0); break;
				case 1: ILGenerator.Emit(OpCodes.Ldc_I4_1); break;
				case 2: ILGenerator.Emit(OpCodes.Ldc_I4_2); break;
				case 3: ILGenerator.Emit(OpCodes.Ldc_I4_3); break;
				case 4: ILGenerator.Emit(OpCodes.Ldc_I4_4); break;
				case 5: ILGenerator.Emit(OpCodes.Ldc_I4_5); break;
				case 6: ILGenerator.Emit(OpCodes.Ldc_I4_6); break;
				case 7: ILGenerator.Emit(OpCodes.Ldc_I4_7); break;
				case 8: ILGenerator.Emit(OpCodes.Ldc_I4_8); break;
				default:
					if (i > -127 && i < 128)
						ILGenerator.Emit(OpCodes.Ldc_I4_S, (sbyte)i);
					else
						ILGenerator.Emit(OpCodes.Ldc_I4, i);
					break;
			}
		}

		void Emit(double d)
		{
			ILGenerator.Emit(OpCodes.Ldc_R8, (double)d);
		}

		void Emit(string s)
		{
			ILGenerator.Emit(OpCodes.Ldstr, s);
		}

		/// <summary>
		/// Index 0 is this and index 1 is the first declared parameter.
		/// </summary>
		void LoadArgument(int index)
		{
			switch (index)
			{
				case 0: ILGenerator.Emit(OpCodes.Ldarg_0); break;
				case 1: ILGenerator.Emit(OpCodes.Ldarg_1); break;
			}
		}
		
		/// <summary>
		/// Reflection handles are looked up once per type and reused by every builder.
		/// </summary>
		static readonly MethodInfo Unbind = typeof(ExternalReference).GetMethod("Unbind", BindingFlags.Public | BindingFlags.Static);
		static readonly MethodInfo SetValue1 = typeof(Array).GetMethod("SetValue", new Type[] { typeof(object), typeof(int) });
		static readonly MethodInfo SetValue2 = typeof(Array).GetMethod("SetValue", new Type[] { typeof(object), typeof(int), typeof(int) });
		static readonly MethodInfo SetValue3 = typeof(Array).GetMethod("SetValue", new Type[] { typeof(object), typeof(int), typeof(int), typeof(int) });
		/// <summary>
		/// The constructor used for External expressions takes the index and the script exchange.
		/// </summary>
		static readonly ConstructorInfo ExternalReference_Constructor = typeof(ExternalReference).GetConstructor(new Type[] { typeof(int), typeof(IScriptExchange) });
		static readonly MethodInfo GetValue1 = typeof(Array).GetMethod("GetValue", new Type[] { typeof(int) });
		static readonly MethodInfo GetValue2 = typeof(Array).GetMethod("GetValue", new Type[] { typeof(int), typeof(int) });
		static readonly MethodInfo GetValue3 = typeof(Array).GetMethod("GetValue", new Type[] { typeof(int), typeof(int), typeof(int) });
		/// <summary>
		/// Array.CreateInstance(Type, int) creates the arrays for ParamsArray arguments.
		/// </summary>
		static readonly MethodInfo CreateArray = typeof(Array).GetMethod("CreateInstance", new Type[] { typeof(Type), typeof(int) });

		#endregion
	}
}
