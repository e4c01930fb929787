/*
 * Executable statement tree for the script runtime. Each node runs against a RuntimeContext, which
 * holds the variable list and an ExitLoop flag, and each node can save itself to a binary stream
 * and be rebuilt from one. Save writes an integer id, taken from the Id enum by matching the class
 * name, and then the node's own fields. Load reads that id and calls the matching BinaryReader
 * constructor, so each constructor must read its fields in the order SaveFields wrote them. A
 * break sets ExitLoop, each block stops running children while the flag is set, and the enclosing
 * loop clears it as it exits.
 */
using System;
using System.IO;
using ElleLix.QuickScript.Runtime;
using ElleLix.Scripting;
using ExternalReference = ElleLix.QuickScript.Runtime.ExternalReference;

namespace ElleLix.QuickScript
{
    #region class ScriptStatementBase

    /// <summary>
    /// Base for every statement node. Each subclass needs a reading constructor and an Id member
    /// spelled exactly like its class name, otherwise Enum.Parse in Save throws.
    /// </summary>
    [Serializable]
    internal abstract class ScriptStatementBase : IScriptStatement
    {
        public abstract void Run(RuntimeContext context);

        protected abstract void SaveFields(BinaryWriter bw);

		public void Save(BinaryWriter bw)
		{
			// The id is the ordinal of the runtime class name within Id; for example, RunWhile
			// writes 2. Reordering Id therefore changes how streams already saved are read back.
			bw.Write((int)Enum.Parse(typeof(Id), GetType().Name));

			SaveFields(bw);
		}

		/// <summary>
		/// Reads the id written by Save and hands the reader to the matching constructor, which
		/// consumes the rest of that node's data. An unknown id returns null and reads nothing
		/// more.
		/// </summary>
		public static IScriptStatement Load(BinaryReader br)
		{
			Id id = (Id)br.ReadInt32();

			switch (id)
			{
				case Id.RunBreak:			return new RunBreak(br);
                case Id.RunIfThenElse:      return new RunIfThenElse(br);
				case Id.RunWhile:			return new RunWhile(br);
                case Id.RunForNext:			return new RunForNext(br);
                case Id.RunForEach:			return new RunForEach(br);
                case Id.RunStatements:		return new RunStatements(br);
				case Id.RunNop:				return new RunNop(br);
                case Id.RunDeclaration:		return new RunDeclaration(br);
                case Id.RunExpressionStatement:
											return new RunExpressionStatement(br);
                case Id.RunSetVariable:		return new RunSetVariable(br);
                case Id.RunSetField:		return new RunSetField(br);
                case Id.RunSetCustomProperty:
											return new RunSetCustomProperty(br);
                case Id.RunSetIndexedExpression:
											return new RunSetIndexedExpression(br);
                case Id.RunSetAttribute:	return new RunSetAttribute(br);
                case Id.RunIndexedSetAttribute:
											return new RunIndexedSetAttribute(br);
				default:					return null;
			}
		}

        /// <summary>
        /// Member names must equal the class names used by Save, and the values are positional, so
        /// a new member has to go at the end to keep earlier streams readable.
        /// </summary>
        enum Id
        {
            RunBreak,
            RunIfThenElse,
            RunWhile,
            RunForNext,
            RunForEach,
            RunStatements,
            RunNop,
            RunDeclaration,
            RunExpressionStatement,
            RunSetVariable,
            RunSetField,
            RunSetCustomProperty,
            RunSetIndexedExpression,
            RunSetAttribute,
            RunIndexedSetAttribute,
        }
    }

	#endregion
    #region RunBreak

    [Serializable]
    internal sealed class RunBreak : ScriptStatementBase
    {
        public RunBreak()
        {
        }

		public RunBreak(BinaryReader br)
		{
		}
        
		protected override void SaveFields(BinaryWriter bw)
		{
		}

        /// <summary>
        /// Only raises the flag. The enclosing blocks skip their remaining statements, and the
        /// innermost loop clears the flag and stops.
        /// </summary>
        public override void Run(RuntimeContext context)
        {
            context.ExitLoop = true;
        }
    }

    #endregion
    #region RunIfThenElse

    [Serializable]
    internal sealed class RunIfThenElse : ScriptStatementBase
    {
        readonly IScriptExpression Condition;
        readonly IScriptStatement	ThenStatements;
        readonly IScriptStatement	ElseStatements;

        /// <summary>
        /// Both branch arrays are wrapped in RunStatements, so each branch saves and loads as a
        /// single node.
        /// </summary>
        public RunIfThenElse(IScriptExpression condition,
            IScriptStatement[] thenStatements, IScriptStatement[] elseStatements)
        {
            Condition = condition;
            ThenStatements = new RunStatements(thenStatements);
            ElseStatements = new RunStatements(elseStatements);
        }

        public override void Run(RuntimeContext context)
        {
            ValueAndQuality		condition = Condition.Evaluate(context);

            // The then branch runs only when the value is true and its quality is acceptable. A
            // true value with unacceptable quality takes the else branch.
            if ((bool)condition.Value && QuickQuality.IsAcceptableQuality(condition.Quality))
                ThenStatements.Run(context);
            else
                ElseStatements.Run(context);
        }

        #region Serialize and Deserialize

		/// <summary>
		/// The order written here (condition, then branch, else branch) is the order the reading
		/// constructor consumes.
		/// </summary>
		protected override void SaveFields(BinaryWriter bw)
		{
			Condition.Save(bw);
			ThenStatements.Save(bw);
			ElseStatements.Save(bw);
		}

		public RunIfThenElse(BinaryReader br)
		{
			Condition = ExpressionLoader.Load(br);
			ThenStatements = Load(br);
			ElseStatements = Load(br);
		}

        #endregion
    }

    #endregion
    #region class Loop

    [Serializable]
    internal sealed class RunWhile : ScriptStatementBase
    {
        readonly IScriptExpression  Condition;
        readonly IScriptStatement   Statements;

        public RunWhile(IScriptExpression condition, IScriptStatement[] statements)
        {
            Condition = condition;
            Statements = new RunStatements(statements);
        }

        /// <summary>
        /// Each pass evaluates the condition and stops on false or on unacceptable quality. It then
        /// checks the timeout and runs the body. A break ends only this loop.
        /// </summary>
        public override void Run(RuntimeContext context)
        {
            while (true)
            {
                ValueAndQuality condition = Condition.Evaluate(context);

                if (!(bool)condition.Value)
                    break;

                if (!QuickQuality.IsAcceptableQuality(condition.Quality))
                    break;
    
                context.CheckTimeout();
                Statements.Run(context);

                if (context.ExitLoop)
                {
                    // Clearing the flag confines the break to this loop; if it stayed set, the
                    // enclosing block would stop running as well.
                    context.ExitLoop = false;
                    break;
                }
            }
        }

        #region Serialize and Deserialize

		protected override void SaveFields(BinaryWriter bw)
		{
            Condition.Save(bw);
			Statements.Save(bw);
		}

		public RunWhile(BinaryReader br)
		{
            Condition = ExpressionLoader.Load(br);
			Statements = Load(br);
		}

        #endregion
    }

    #endregion
    #region class RunForNext

    /// <summary>
    /// This class models a 'for next loop'.
    /// </summary>
    [Serializable]
    internal sealed class RunForNext : ScriptStatementBase
    {
        readonly int            VariableIndex;
        readonly IScriptExpression    Start;
        readonly IScriptExpression	End;
        readonly IScriptExpression	Step;
        readonly IScriptStatement   Statements;

        public RunForNext(int variableIndex,
            IScriptExpression start, IScriptExpression end, IScriptExpression step, IScriptStatement[] statements)
        {
            VariableIndex = variableIndex;
            Start = start;
            End = end;
            Step = step;
            Statements = new RunStatements(statements);
        }

        public override void Run(RuntimeContext context)
        {
            // Start and end must evaluate to boxed doubles. They are read once, so changes made
            // inside the body don't move the bounds.
            double			start = (double)Start.Evaluate(context).Value;
            double			end = (double)End.Evaluate(context).Value;
            double			step;

            // The variable must already hold a non-null value, normally from its declaration,
            // because its runtime type sets the type that every counter value is converted to.
            Type			variableType = context.Variables[VariableIndex].GetType();

            double			value = start;

            // Converting to an integer variable rounds half to even; for example, 2.5 becomes 2
            // and 3.5 becomes 4.
            context.Variables[VariableIndex] = Convert.ChangeType(value, variableType);

            // Without an explicit step, the direction follows the bounds: start 5 and end 1 give a
            // step of -1, and equal bounds also give -1.
            if (Step == null)
                step = start < end ? 1 : -1;
            else
                step = (double)Step.Evaluate(context).Value;

            // The body runs only when the step points toward end or the bounds are equal. The test
            // is inclusive, so 1 to 5 step 2 runs with 1, 3 and 5, while 1 to 5 step -1 never
            // runs.
            if (start == end || (start < end ? step > 0 : step < 0))
            while (step > 0 ? value <= end : value >= end)
            {
                context.CheckTimeout();
                Statements.Run(context);

                if (context.ExitLoop)
                {
                    context.ExitLoop = false;
                    break;
                }

                // The local double drives the loop, not the variable. A value the body assigns to
                // the variable is overwritten after each pass and never changes how many passes
                // run.
                value += step;
                context.Variables[VariableIndex] = Convert.ChangeType(value, variableType);
            }
        }

        #region Serialize/Deserialize

        protected override void SaveFields(BinaryWriter bw)
        {
            bw.Write(VariableIndex);

            Start.Save(bw);
            End.Save(bw);

            // A flag comes before the optional step, so the reader knows whether a step expression
            // follows.
            bool	stepIsNull = (Step == null);
            bw.Write(stepIsNull);

            if (!stepIsNull)
                Step.Save(bw);
            
            Statements.Save(bw);
        }

        public RunForNext(BinaryReader br)
        {
            VariableIndex = br.ReadInt32();

            Start = ExpressionLoader.Load(br);
            End = ExpressionLoader.Load(br);

            bool	stepIsNull = br.ReadBoolean();

            Step = stepIsNull ? null : ExpressionLoader.Load(br);

            Statements = Load(br);
        }

        #endregion
    }

    #endregion
    #region class RunForEach

    [Serializable]
    internal sealed class RunForEach : ScriptStatementBase
    {
        readonly int				VariableIndex;
        readonly IScriptExpression	Collection;
        readonly IScriptStatement   Statements;

        public RunForEach(int variableIndex, IScriptExpression collection, IScriptStatement[] statements)
        {
            VariableIndex = variableIndex;
            Collection = collection;
            Statements = new RunStatements(statements);
        }

        public override void Run(RuntimeContext context)
        {
            ValueAndQuality	valueAndQuality = Collection.Evaluate(context);

            // If the collection's quality is unacceptable, the whole loop is skipped.
            if (!QuickQuality.IsAcceptableQuality(valueAndQuality.Quality))
                return;

            object	collection = valueAndQuality.Value;

            // The value must implement IEnumerable. Each element is stored into the loop variable
            // as is, without conversion, before the body runs.
            foreach (object variable in (System.Collections.IEnumerable)collection)
            {
                context.CheckTimeout();
                context.Variables[VariableIndex] = variable;
                Statements.Run(context);

                if (context.ExitLoop)
                {
                    context.ExitLoop = false;
                    break;
                }
            }
        }

        #region Serialize and Deserialize

        protected override void SaveFields(BinaryWriter bw)
        {
            bw.Write(VariableIndex);
            Collection.Save(bw);	
            Statements.Save(bw);
        }
		
        public RunForEach(BinaryReader br)
        {
            VariableIndex = br.ReadInt32();
            Collection = ExpressionLoader.Load(br);
            Statements = Load(br);
        }

        #endregion
    }

    #endregion
	#region class RunStatements

	[Serializable]
	internal sealed class RunStatements : ScriptStatementBase
	{
        readonly IScriptStatement[]	Statements;

		public RunStatements(IScriptStatement[] statements)
		{
			Statements = statements;
		}

        /// <summary>
        /// ExitLoop is checked before each child. After a break, every enclosing block therefore
        /// skips its remaining statements until a loop clears the flag.
        /// </summary>
        public override void Run(RuntimeContext context)
        {
            foreach (IScriptStatement statement in Statements)
            {
                if (context.ExitLoop)
                    break;
                
                statement.Run(context);
            }
        }

        #region Load and Save

        protected override void SaveFields(BinaryWriter bw)
        {
            // The count prefix lets the reading constructor size the array before it loads each
            // child through Load.
            bw.Write(Statements.Length);

            foreach (IScriptStatement statement in Statements)
                statement.Save(bw);
        }

        public RunStatements(BinaryReader br)
        {
            int		count = br.ReadInt32();

            Statements = new IScriptStatement[count];

            for (int i = 0; i < count; i++)
                Statements[i] = Load(br);
        }

        #endregion
	}

	#endregion
	#region RunNop

	[Serializable]
	internal sealed class RunNop : ScriptStatementBase
	{
		public RunNop()
		{
		}

		public RunNop(BinaryReader br)
		{
		}
        
		/// <summary>
		/// Does nothing when run and saves no fields beyond its id.
		/// </summary>
		public override void Run(RuntimeContext context)
		{
		}

		protected override void SaveFields(BinaryWriter bw)
		{
		}
	}

	#endregion
    #region class RunDeclaration
    
    /// <summary>
    /// Declares a variable. The constructor resolves its slot and reserves indirect reference
    /// indexes; Run builds the default value or array and stores it in that slot. The type is kept
    /// as a full name plus an assembly name, so it can be saved and resolved again after loading.
    /// </summary>
    [Serializable]
    sealed class RunDeclaration : ScriptStatementBase
    {
        readonly int        VariableIndex;
        readonly string     VariableTypeName;
        readonly string		VariableTypeAssemblyName;
        readonly System.Collections.IList Dimensions;
        readonly System.Collections.Generic.List<int>	ReferenceIndexes;

        /// <summary>
        /// Process-wide cache from full type name to resolved Type. It is shared by every
        /// declaration, keyed by the name alone, and guarded by locking on itself.
        /// </summary>
        static readonly System.Collections.Generic.Dictionary<string, Type> Dictionary =
            new System.Collections.Generic.Dictionary<string, Type>();

        public RunDeclaration(string variableName, Type variableType, System.Collections.IList dimensions)
        {
            // The slot comes from the current per-thread scope stack, so VariableIndexes must have
            // an open scope when this statement is built.
            VariableIndex = VariableIndexes.GetIndex(variableName);

            VariableTypeName = variableType.FullName;
            VariableTypeAssemblyName = variableType.Assembly.FullName;
            Dimensions = dimensions;
            ReferenceIndexes = new System.Collections.Generic.List<int>();

            // A scalar ExternalReference gets one indirect index, registered in Indirects under
            // the variable's name. An array of them gets one fresh index per element; for example,
            // dimensions {2,3} reserve 6.
            if (variableType == typeof(ExternalReference))
            {
                ReferenceIndexes.Add(Indirects.Add(variableName));
            }
            else if (variableType.HasElementType)
            {
                if (variableType.GetElementType() == typeof(ExternalReference))
                {
                    int		elementCount = 1;

    				foreach (int dimension in Dimensions)
	    				elementCount *= dimension;

                    for (int i = 0; i < elementCount; i++)
                        ReferenceIndexes.Add(ExternalReferences.AddIndirect());
                }
            }
        }

        /// <summary>
        /// Picks a per-type default: false, NaN, an empty string, a zero span, the minimum date,
        /// the first enum value, a default struct, or otherwise null. It then grows the variable
        /// list up to the slot and stores either that default or an array filled with it.
        /// </summary>
        public override void Run(RuntimeContext context)
        {
            object			value;
            Type			variableType = GetVariableType();
            Type			elementType = variableType.HasElementType
                ? variableType.GetElementType() : variableType;

			if (elementType == typeof(bool))
				value = false;
			else if (elementType == typeof(float))
				value = float.NaN;
			else if (elementType == typeof(double))
				value = double.NaN;
			else if (elementType == typeof(string))
                value = string.Empty;
			else if (elementType == typeof(TimeSpan))
                value = TimeSpan.Zero;
			else if (elementType == typeof(DateTime))
                value = DateTime.MinValue;
			else if (elementType == typeof(ExternalReference))
                value = new ExternalReference(GetReferenceIndex(0), context);
            else if (elementType.IsEnum)
                value = Enum.ToObject(elementType, Enum.GetValues(elementType).GetValue(0));
            else if (elementType.IsValueType)
                value = System.Activator.CreateInstance(elementType);
            else
                value = null;
            
            // Pads the list with zeros so the assignment at the end stays in range; with 2
            // variables and slot 4, three zeros are added.
            while (context.Variables.Count <= VariableIndex)
				context.Variables.Add(0);

			// A null or empty dimension list means a scalar. Lists read from a stream are never
			// null.
			if (Dimensions != null && Dimensions.Count > 0)
			{
				int			i = 0;
				int[]		dimensions = new int[Dimensions.Count];

				foreach (int dimension in Dimensions)
					dimensions[i++] = dimension;

				// The variable type must be an array type here. Only ranks 1 to 3 are filled; any
				// other rank keeps the element type's default in every element.
				Array		array = Array.CreateInstance(variableType.GetElementType(), dimensions);
                int			j, k, count = 0;

				switch (dimensions.Length)
				{
				case 1:
					for (i = 0; i < dimensions[0]; ++i)
					{
                        // Reference elements take the reserved indexes in row-major order, so
                        // element [1,0] of a 2x3 array gets the fourth index.
                        if (elementType == typeof(ExternalReference))
                            value = new ExternalReference(GetReferenceIndex(count++), context);

						array.SetValue(value, i);
					}
					break;

				case 2:
					for (i = 0; i < dimensions[0]; ++i)
					for (j = 0; j < dimensions[1]; ++j)
					{
                        if (elementType == typeof(ExternalReference))
                            value = new ExternalReference(GetReferenceIndex(count++), context);

						array.SetValue(value, i, j);
					}
					break;

				case 3:
					for (i = 0; i < dimensions[0]; ++i)
					for (j = 0; j < dimensions[1]; ++j)
					for (k = 0; k < dimensions[2]; ++k)
                    {
                        if (elementType == typeof(ExternalReference))
                            value = new ExternalReference(GetReferenceIndex(count++), context);

						array.SetValue(value, i, j, k);
					}
					break;
				}

                value = array;
			}

            context.Variables[VariableIndex] = value;
        }

        /// <summary>
        /// Returns the i-th reserved index, or 0 when none were reserved, as with streams read
        /// without reference indexes.
        /// </summary>
        int GetReferenceIndex(int i)
        {
            return ReferenceIndexes.Count == 0 ? 0 : ReferenceIndexes[i];
        }

        /// <summary>
        /// Looks the type up in the shared cache. On a miss it loads the assembly by name, finds
        /// the type by full name and caches it. Two threads may resolve the same name at once; the
        /// later write replaces the earlier one.
        /// </summary>
        Type GetVariableType()
        {
            Type			variableType = null;

            lock (Dictionary)
            {
                Dictionary.TryGetValue(VariableTypeName, out variableType);
            }

            if (variableType != null)
                return variableType;

            System.Reflection.Assembly	assembly = AssemblyLoader.Load(VariableTypeAssemblyName);

			variableType = assembly.GetType(VariableTypeName);

            lock (Dictionary)
            {
                Dictionary[VariableTypeName] = variableType;
            }

            return variableType;
        }

		#region Serialize and Deserialize

		protected override void SaveFields(BinaryWriter bw)
		{
            bw.Write(VariableIndex);
            MyStringWriter.Write(VariableTypeName);
            MyStringWriter.Write(VariableTypeAssemblyName);

            // Dimensions and reference indexes are each written as a count followed by that many
            // ints.
            bw.Write(Dimensions.Count);

            foreach (int dimension in Dimensions)
                bw.Write(dimension);

            bw.Write(ReferenceIndexes.Count);

            foreach (int index in ReferenceIndexes)
                bw.Write(index);
		}

        public RunDeclaration(BinaryReader br)
        {
            VariableIndex = br.ReadInt32();
            VariableTypeName = MyStringReader.Read();
            VariableTypeAssemblyName = MyStringReader.Read();

            Dimensions = new System.Collections.ArrayList();
            ReferenceIndexes = new System.Collections.Generic.List<int>();

            int			count = br.ReadInt32();

            for (int i = 0; i < count; i++)
                Dimensions.Add(br.ReadInt32());

            // Reference indexes are read only when ClientScript.Version exceeds 100. Otherwise the
            // list stays empty and every element falls back to index 0.
            if (ClientScript.Version > 100)
            {
                count = br.ReadInt32();

                for (int i = 0; i < count; i++)
                    ReferenceIndexes.Add(br.ReadInt32());
            }
        }

		#endregion
    }

    #endregion
    #region RunExpressionStatement

    [Serializable]
    internal sealed class RunExpressionStatement : ScriptStatementBase
    {
        readonly IScriptExpression	Expression;

        public RunExpressionStatement(IScriptExpression expression)
        {
            Expression = expression;
        }

        public override void Run(RuntimeContext context)
        {
            // Evaluated only for its side effects; the value and quality are discarded.
            Expression.Evaluate(context);
        }

		protected override void SaveFields(BinaryWriter bw)
		{
			Expression.Save(bw);
		}
		
        public RunExpressionStatement(BinaryReader br)
		{
			Expression = ExpressionLoader.Load(br);
		}
	}

    #endregion
    #region RunSetVariable

    [Serializable]
    sealed class RunSetVariable : ScriptStatementBase
    {
        readonly int    		  VariableIndex;
        readonly IScriptExpression  Value;

        public RunSetVariable(int variableIndex, IScriptExpression value)
        {
            VariableIndex = variableIndex;
            Value = value;
        }

        public override void Run(RuntimeContext context)
        {
            // Stores only the value, with no conversion to the slot's current type, and drops the
            // quality.
            context.Variables[VariableIndex] = Value.Evaluate(context).Value;
        }

		protected override void SaveFields(BinaryWriter bw)
		{
			bw.Write(VariableIndex);
			Value.Save(bw);	
		}
		
        public RunSetVariable(BinaryReader br)
		{
			VariableIndex = br.ReadInt32();
			Value = ExpressionLoader.Load(br);
		}
	}

    #endregion
    #region RunSetField

    [Serializable]
    sealed class RunSetField : ScriptStatementBase
    {
        readonly MemberInfoSeed		        MemberInfoSeed;

        /// <summary>
        /// Instance will be null, if the field is static
        /// </summary>
        readonly IScriptExpression			Instance;
        readonly IScriptExpression			Value;

        public RunSetField(IScriptExpression instance, System.Reflection.FieldInfo fi, IScriptExpression value)
        {
			MemberInfoSeed = QuickScript.MemberInfoSeed.Create(fi);
            Instance = instance;
            Value = value;
        }

        public override void Run(RuntimeContext context)
        {
            object 		 instance = Instance.Evaluate(context).Value;
            // The seed, not a FieldInfo, is what SaveFields writes; the field is obtained from it
            // at run time.
            System.Reflection.FieldInfo	fi = MemberInfoSeed.FieldInfo;

            // The instance is evaluated before the value, so side effects in the instance
            // expression happen first.
            fi.SetValue(instance, Value.Evaluate(context).Value);
        }

        #region Serialize and Deserialize

        protected override void SaveFields(BinaryWriter bw)
        {
			MemberInfoSeed.Save(bw);

			// A flag records whether an instance expression follows, so the reader knows whether
			// to load one.
			bool	staticField = (Instance == null);
			bw.Write(staticField);

			if (!staticField)
				Instance.Save(bw);

			Value.Save(bw);
        }

        public RunSetField(BinaryReader br)
        {
			MemberInfoSeed = QuickScript.MemberInfoSeed.Create(br);
			bool	staticField = br.ReadBoolean();
			Instance = staticField ? null : ExpressionLoader.Load(br);
			Value = ExpressionLoader.Load(br);
        }

        #endregion
    }

    #endregion
    #region class RunSetCustomProperty

    [Serializable]
    internal sealed class RunSetCustomProperty : ScriptStatementBase
    {
        readonly IScriptExpression    Instance;
        readonly string         Name;
        readonly IScriptExpression    Value;

        public RunSetCustomProperty(IScriptExpression instance, string name, IScriptExpression value)
        {
            Instance = instance;
            Name = name;
            Value = value;
        }

        public override void Run(RuntimeContext context)
        {
            // The cast uses as, so a value that does not implement IScriptable2 becomes null here.
            // Unlike RunSetVariable, the whole ValueAndQuality is passed on together with the
            // caller context.
            IScriptable2	scriptable = Instance.Evaluate(context).Value as IScriptable2;

            scriptable.SetCustomProperty(Name, Value.Evaluate(context), context.CallerContext);
        }

		#region Load and Save

		protected override void SaveFields(BinaryWriter bw)
		{
            Instance.Save(bw);
            MyStringWriter.Write(Name);
            Value.Save(bw);
		}
		
        public RunSetCustomProperty(BinaryReader br)
		{
            Instance = ExpressionLoader.Load(br);
            Name = MyStringReader.Read();
            Value = ExpressionLoader.Load(br);
		}
        #endregion
    }

    #endregion
    #region RunSetIndexedExpression

    [Serializable]
    internal sealed class RunSetIndexedExpression : ScriptStatementBase
    {
        readonly IScriptExpression	  Expression;
        readonly IScriptExpression[]	Indices;
        readonly IScriptExpression	  Value;

        public RunSetIndexedExpression(IScriptExpression expression, IScriptExpression[] indices, IScriptExpression value)
        {
            Expression = expression;
            Indices = indices;
            Value = value;
        }

        public override void Run(RuntimeContext context)
        {
            // Script indices are 1-based: each one is cast to int and reduced by one, so a(1,2)
            // writes element [0,1]. The indices are evaluated before the array; if the target is
            // not an Array, nothing is written and the value is never evaluated.
            int[]	indices = new int[Indices.Length];
            int     i = 0;

            foreach (IScriptExpression index in Indices)
                indices[i++] = (int)index.Evaluate(context).Value - 1;

            Array	array = Expression.Evaluate(context).Value as Array;
            
            if (array != null)
                array.SetValue(Value.Evaluate(context).Value, indices);
        }

		protected override void SaveFields(BinaryWriter bw)
		{
			Expression.Save(bw);
            
			// The count prefix tells the reader how many index expressions to load.
			bw.Write(Indices.Length);

            foreach (IScriptExpression index in Indices)
                index.Save(bw);

			Value.Save(bw);
		}
		
        public RunSetIndexedExpression(BinaryReader br)
		{
            Expression = ExpressionLoader.Load(br);
 
            int     count = br.ReadInt32();

            Indices = new IScriptExpression[count];

            for (int i = 0; i < count; i++)
                Indices[i] = ExpressionLoader.Load(br);

			Value = ExpressionLoader.Load(br);
		}
	}

    #endregion
    #region RunSetAttribute

    [Serializable]
    sealed class RunSetAttribute : ScriptStatementBase
    {
        readonly int    		    ReferenceIndex;
        readonly IScriptExpression	Value;

        public RunSetAttribute(int referenceIndex, IScriptExpression value)
        {
            ReferenceIndex = referenceIndex;
            Value = value;
        }

        public override void Run(RuntimeContext context)
        {
            // The value and its quality are both written, to element 0 of the reference slot.
            ValueAndQuality	valueAndQuality = Value.Evaluate(context);

            context.WriteValueAndQuality(ReferenceIndex, 0, valueAndQuality.Value, valueAndQuality.Quality);
        }

        #region Serialize and Deserialize
        protected override void SaveFields(BinaryWriter bw)
        {
            bw.Write(ReferenceIndex);
            Value.Save(bw);
        }

        public RunSetAttribute(BinaryReader br)
        {
            ReferenceIndex = br.ReadInt32();
            Value = ExpressionLoader.Load(br);
        }
        #endregion
    }

    #endregion
    #region RunIndexedSetAttribute

    [Serializable]
    sealed class RunIndexedSetAttribute : ScriptStatementBase
    {
        readonly int                  ReferenceIndex;
        readonly IScriptExpression    ElementIndex;
        readonly IScriptExpression    Value;

        public RunIndexedSetAttribute(int referenceIndex, IScriptExpression elementIndex, IScriptExpression value)
        {
            ReferenceIndex = referenceIndex;
            ElementIndex = elementIndex;
            Value = value;
        }

        public override void Run(RuntimeContext context)
        {
            // Must evaluate to a boxed int, and it is passed on as evaluated, without the
            // minus-one applied in RunSetIndexedExpression.
            int				elementIndex = (int)ElementIndex.Evaluate(context).Value;
            Scripting.ValueAndQuality	valueAndQuality = Value.Evaluate(context);

            context.WriteValueAndQuality(ReferenceIndex, elementIndex, valueAndQuality.Value, valueAndQuality.Quality);
        }

        #region Serialize and Desearlize
        protected override void SaveFields(BinaryWriter bw)
        {
            bw.Write(ReferenceIndex);
            ElementIndex.Save(bw);
            Value.Save(bw);
        }

        public RunIndexedSetAttribute(BinaryReader br)
        {
            ReferenceIndex = br.ReadInt32();
            ElementIndex = ExpressionLoader.Load(br);
            Value = ExpressionLoader.Load(br);
        }
        #endregion
    }

    #endregion
}
