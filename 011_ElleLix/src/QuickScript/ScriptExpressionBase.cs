/*
 * Defines the expression nodes of a compiled script and the runtime context they are evaluated
 * against. Each node returns a ValueAndQuality, usually after evaluating its child expressions
 * first. Each node writes its fields in SaveFields in the same order its BinaryReader constructor
 * reads them back; children are rebuilt through ExpressionLoader.Load and strings through
 * MyStringReader. RuntimeContext wraps the caller's IReferenceManagerRuntime and holds the script
 * variables, a loop-exit flag and a timer. It forwards reference reads and writes to the wrapped
 * runtime, and a null lookup becomes a null value or NotUsable quality.
 */
using System;
using System.IO;
using System.Collections;
using System.Reflection;

using ElleLix.Scripting;
using ElleLix.QuickScript.Runtime;

namespace ElleLix.QuickScript
{
  /// <summary>
  /// Builds a typed array from a list of argument expressions, keeping the element type as an
  /// assembly name and a type name so it can be saved and resolved again later.
  /// </summary>
  [Serializable]
  internal sealed class EvaluateParamsArray: EvaluateBase
  {
    public readonly IScriptExpression[] Arguments;
    private readonly string ElementTypeAssemblyName;
    private readonly string ElementTypeName;
    /// <summary>
    /// Filled lazily in Evaluate from the two stored names, and NonSerialized so it is looked up
    /// again after deserialization instead of being serialized.
    /// </summary>
    [NonSerialized]
      public Type ElementType;

    protected override void SaveFields(BinaryWriter bw)
    {
      bw.Write(Arguments.Length);
      foreach (IScriptExpression arg in Arguments) {
        arg.Save(bw);
      }
      // The element type is written as the assembly full name and then the type full name, the
      // order the reading constructor reads them.
      MyStringWriter.Write(ElementTypeAssemblyName);
      MyStringWriter.Write(ElementTypeName);
    }
    /// <summary>
    /// Reads fields in exactly the order SaveFields writes them: argument count, each argument,
    /// then the two names.
    /// </summary>
    public EvaluateParamsArray(BinaryReader br)
    {
      int length = br.ReadInt32();
      Arguments = new IScriptExpression[length];
      for (int i = 0; i < length; i++) {
        Arguments[i] = ExpressionLoader.Load(br);
      }
      ElementTypeAssemblyName = MyStringReader.Read();
      ElementTypeName = MyStringReader.Read();
    }
    /// <summary>
    /// Only the names of elementType are kept here; the Type itself is resolved again on the first
    /// Evaluate.
    /// </summary>
    public EvaluateParamsArray(IScriptExpression[] arguments, Type elementType)
    {
      this.Arguments = arguments;
      this.ElementTypeAssemblyName = elementType.Assembly.FullName;
      this.ElementTypeName = elementType.FullName;
    }
    public override ValueAndQuality Evaluate(IReferenceManagerRuntime rmr)
    {
      // The first evaluation loads the assembly by its full name and looks up the type; later
      // calls reuse the cached Type.
      if (ElementType == null) {
        Assembly asm = AssemblyLoader.Load(ElementTypeAssemblyName);
        ElementType = asm.GetType(ElementTypeName);
      }
      ArrayList list = new ArrayList();
      foreach (IScriptExpression arg in Arguments) {
        // Only the argument values are gathered; their qualities are not carried into the result.
        list.Add(arg.Evaluate(rmr).Value);
      }
      // ArrayList.ToArray(Type) copies into an array of ElementType, so three ints with
      // ElementType Int32 give an int[3]; an element that cannot be stored in that type makes the
      // copy throw.
      return new ValueAndQuality(list.ToArray(ElementType));
    }
  }

  /// <summary>
  /// Reads element 0 of the reference at Index from the runtime; a null answer becomes a null value
  /// with NotUsable quality.
  /// </summary>
  [Serializable]
  internal sealed class EvaluateReference: EvaluateBase
  {
    public readonly int Index;

    protected override void SaveFields(BinaryWriter bw)
    {
      bw.Write(Index);
    }

    public EvaluateReference(BinaryReader br)
    {
      Index = br.ReadInt32();
    }

    public EvaluateReference(int index)
    {
      Index = index;
    }

    public override ValueAndQuality Evaluate(IReferenceManagerRuntime rmr)
    {
      ValueAndQuality vq = rmr.GetValueAndQuality(Index, 0);
      if (vq != null) {
        return vq;
      }
      return new ValueAndQuality(null, DataQuality.NotUsable);
    }

    /// <summary>
    /// Reported as a simple reference, as EvaluateCustomProperty and EvaluateSimpleProperty also
    /// are.
    /// </summary>
    public override bool IsSimpleReference
    {
      get {
        return true;
      }
    }
  }

  /// <summary>
  /// Turns the quality of the inner expression into the result value and discards the inner value.
  /// </summary>
  [Serializable]
  internal sealed class EvaluateQuality: EvaluateBase
  {
    public readonly IScriptExpression Expression;

    protected override void SaveFields(BinaryWriter bw)
    {
      Expression.Save(bw);
    }

    public EvaluateQuality(BinaryReader br)
    {
      Expression = ExpressionLoader.Load(br);
    }

    public EvaluateQuality(IScriptExpression expression)
    {
      this.Expression = expression;
    }

    public override ValueAndQuality Evaluate(IReferenceManagerRuntime rmr)
    {
      return new ValueAndQuality(Expression.Evaluate(rmr).Quality);
    }
  }

  /// <summary>
  /// Yields a boolean that is true when the inner expression has Good or Uncertain quality and
  /// holds no floating-point NaN. The NaN check applies to the value itself or to each element of
  /// an enumerable value.
  /// </summary>
  [Serializable]
  internal sealed class EvaluateUsable : EvaluateBase
  {
    public readonly IScriptExpression Expression;

    protected override void SaveFields(BinaryWriter bw)
    {
      Expression.Save(bw);
    }

    public EvaluateUsable(BinaryReader br)
    {
      Expression = ExpressionLoader.Load(br);
    }

    public EvaluateUsable(IScriptExpression expression)
    {
      this.Expression = expression;
    }

    public override ValueAndQuality Evaluate(IReferenceManagerRuntime rmr)
    {
      ValueAndQuality vq = Expression.Evaluate(rmr);
      // Any other quality answers false, and that answer carries Good quality.
      if ((vq.Quality == DataQuality.Good) || (vq.Quality == DataQuality.Uncertain)) {
        object value = vq.Value;
        // Strings are IEnumerable too, so a string value goes through this loop; its chars are
        // never float or double, so it ends as true.
        if (value is IEnumerable) {
          foreach (object elem in (value as IEnumerable)) {
            if (elem is float || elem is double) {
              // One NaN element is enough: for {1.0, NaN} the loop returns false at the second
              // element without looking further.
              if (Double.IsNaN(Convert.ToDouble(elem))) {
                return new ValueAndQuality(false);
              }
            }
          }
        } else if (value is float || value is double) {
          // A scalar float or double gives true unless it is NaN; scalars of other types fall
          // through to true.
          return new ValueAndQuality(! Double.IsNaN(Convert.ToDouble(value)));
        }
        return new ValueAndQuality(true, DataQuality.Good);
      }
      return new ValueAndQuality(false, DataQuality.Good);
    }
  }

  /// <summary>
  /// Passes the reference itself rather than its value, as an ExternalReference built from Index
  /// and the runtime, with Good quality. The cast needs the runtime to implement IScriptExchange,
  /// which RuntimeContext does.
  /// </summary>
  [Serializable]
  internal sealed class EvaluateReferenceParam : EvaluateBase
  {
    public readonly int Index;

    protected override void SaveFields(BinaryWriter bw)
    {
      bw.Write(Index);
    }

    public EvaluateReferenceParam(BinaryReader br)
    {
      Index = br.ReadInt32();
    }

    public EvaluateReferenceParam(int index)
    {
      Index = index;
    }

    public override ValueAndQuality Evaluate(IReferenceManagerRuntime rmr)
    {
      return new ValueAndQuality(new Runtime.ExternalReference(Index, (IScriptExchange) rmr), DataQuality.Good);
    }
  }

  [Serializable]
  internal sealed class EvaluateIndexedReference: EvaluateBase
  {
    private readonly int Index;
    private readonly IScriptExpression ElementIndex;

    protected override void SaveFields(BinaryWriter bw)
    {
      bw.Write(Index);
      ElementIndex.Save(bw);
    }

    public EvaluateIndexedReference(BinaryReader br)
    {
      Index = br.ReadInt32();
      ElementIndex = ExpressionLoader.Load(br);
    }

    public EvaluateIndexedReference(int index, IScriptExpression elementIndex)
    {
      Index = index;
      ElementIndex = elementIndex;
    }

    public override ValueAndQuality Evaluate(IReferenceManagerRuntime rmr)
    {
      // The element index is unboxed straight to int, so it must evaluate to a boxed int; a boxed
      // double or long throws InvalidCastException.
      int other = (int) ElementIndex.Evaluate(rmr).Value;
      // Element indices here start at 1: 0 or a negative index gives null with NotUsable without
      // asking the runtime, while 3 is passed on as 3.
      if (other < 1) {
        return new ValueAndQuality(null, DataQuality.NotUsable);
      }
      ValueAndQuality vq = rmr.GetValueAndQuality(Index, other);
      if (vq != null) {
        return vq;
      }
      return new ValueAndQuality(null, DataQuality.NotUsable);
    }
  }

  /// <summary>
  /// Returns the runtime's context graphic; with no fields, SaveFields writes nothing and the
  /// reading constructor reads nothing.
  /// </summary>
  [Serializable]
  internal sealed class EvaluateHosted: EvaluateBase
  {
    protected override void SaveFields(BinaryWriter bw)
    {
    }

    public EvaluateHosted()
    {
    }

    public EvaluateHosted(BinaryReader br)
    {
    }

      public override ValueAndQuality Evaluate(IReferenceManagerRuntime rmr)
    {
      return new ValueAndQuality(rmr.GetContextGraphic());
    }
  }

  [Serializable]
  internal sealed class EvaluateInner: EvaluateBase
  {
    private readonly IScriptExpression Outer;

    protected override void SaveFields(BinaryWriter bw)
    {
      Outer.Save(bw);
    }

    public EvaluateInner(BinaryReader br)
    {
      Outer = ExpressionLoader.Load(br);
    }

    public EvaluateInner(IScriptExpression outer)
    {
      this.Outer = outer;
    }

      public override ValueAndQuality Evaluate(IReferenceManagerRuntime rmr)
    {
      // The outer value is expected to be an IScriptable, and the result is its InnerControl.
      IScriptable sc = Outer.Evaluate(rmr).Value as IScriptable;
      return new ValueAndQuality(sc.InnerControl);
    }
  }

  /// <summary>
  /// Looks up a named parameter in the runtime each time it is evaluated, so the result follows the
  /// current parameter value.
  /// </summary>
  [Serializable]
  internal sealed class EvaluateParameter: EvaluateBase
  {
    private readonly string Name;

    protected override void SaveFields(BinaryWriter bw)
    {
      MyStringWriter.Write(Name);
    }

    public EvaluateParameter(BinaryReader br)
    {
      Name = MyStringReader.Read();
    }

    public EvaluateParameter(string name)
    {
      this.Name = name;
    }

      public override ValueAndQuality Evaluate(IReferenceManagerRuntime rmr)
    {
      return new ValueAndQuality(rmr.GetParameterValue(Name));     
    }
  }

  [Serializable]
  internal sealed class EvaluateCustomProperty: EvaluateBase
  {
    private readonly string Name;
    private readonly IScriptExpression Instance;

    protected override void SaveFields(BinaryWriter bw)
    {
      MyStringWriter.Write(Name);
      Instance.Save(bw);
    }

    public EvaluateCustomProperty(BinaryReader br)
    {
      Name = MyStringReader.Read();
      Instance = ExpressionLoader.Load(br);
    }

    public EvaluateCustomProperty(string name, IScriptExpression instance)
    {
      this.Name = name;
      this.Instance = instance;
    }

      public override ValueAndQuality Evaluate(IReferenceManagerRuntime rmr)
    {
          IScriptable2 sc = Instance.Evaluate(rmr).Value as IScriptable2;
          // Inside a script run the runtime is a RuntimeContext, and its wrapped caller runtime is
          // passed as the caller context; otherwise null is passed.
          object callerContext = null;
          if (rmr is RuntimeContext) {
              callerContext = (rmr as RuntimeContext).CallerContext;
          }
          // The property's own ValueAndQuality is returned as is, so its quality comes from the
          // instance and not from this node.
          return sc.GetCustomProperty(Name, callerContext);
    }

    public override bool IsSimpleReference
    {
      get {
        return true;
      }
    }
  }

  [Serializable]
  internal sealed class EvaluateEmbedded: EvaluateBase
  {
    private readonly string Name;
    private readonly IScriptExpression Instance;

    protected override void SaveFields(BinaryWriter bw)
    {
      MyStringWriter.Write(Name);
      Instance.Save(bw);
    }

    public EvaluateEmbedded(BinaryReader br)
    {
      Name = MyStringReader.Read();
      Instance = ExpressionLoader.Load(br);
    }

    public EvaluateEmbedded(string name, IScriptExpression instance)
    {
      this.Name = name;
      this.Instance = instance;
    }

      public override ValueAndQuality Evaluate(IReferenceManagerRuntime rmr)
    {
      IScriptable sc = Instance.Evaluate(rmr).Value as IScriptable;
      // The named embedded graphic is looked up on the instance using the runtime's
      // CompileContext, which RuntimeContext forwards from the caller runtime.
      return new ValueAndQuality(sc.GetEmbeddedGraphic(Name, rmr.CompileContext));
    }
  }

  [Serializable]
  internal sealed class EvaluateSimpleProperty: EvaluateBase
  {
    private readonly IScriptExpression Instance;

    protected override void SaveFields(BinaryWriter bw)
    {
      Instance.Save(bw);
    }

    public EvaluateSimpleProperty(BinaryReader br)
    {
      Instance = ExpressionLoader.Load(br);
    }

    public EvaluateSimpleProperty(IScriptExpression instance)
    {
      this.Instance = instance;
    }

      public override ValueAndQuality Evaluate(IReferenceManagerRuntime rmr)
    {
      // Passes the inner result through unchanged, value and quality together.
      return Instance.Evaluate(rmr);
    }

    public override bool IsSimpleReference
    {
      get {
        return true;
      }
    }
  }

  /// <summary>
  /// A constant null node; like EvaluateConstant it reports IsConstant.
  /// </summary>
  [Serializable]
  internal sealed class EvaluateNull: EvaluateBase
  {
    protected override void SaveFields(BinaryWriter bw)
    {
    }

    public EvaluateNull(BinaryReader br)
    {
    }

    public EvaluateNull()
    {
    }

      public override ValueAndQuality Evaluate(IReferenceManagerRuntime rmr)
    {
      return new ValueAndQuality(null);
    }

    public override bool IsConstant
    {
      get {
        return true;
      }
    }
  }

  [Serializable]
  internal sealed class EvaluateConstant: EvaluateBase
  {
    private readonly object Value;

    /// <summary>
    /// Writes a ConstantType tag and then the payload; only bool, int, double, string, Type and
    /// null match a branch, and other value types write no bytes here.
    /// </summary>
    protected override void SaveFields(BinaryWriter bw)
    {
      if (Value is bool) {
        bw.Write((int) ConstantType.Bool);
        bw.Write((bool) Value);
      } else if (Value is int) {
        bw.Write((int) ConstantType.Int);
        bw.Write((int) Value);
      } else if (Value is double) {
        bw.Write((int) ConstantType.Double);
        bw.Write((double) Value);
      } else if (Value is string) {
        bw.Write((int) ConstantType.String);
        MyStringWriter.Write((string) Value);
      } else if (Value is System.Type) {
        bw.Write((int) ConstantType.Type);
        MyStringWriter.Write(((System.Type) Value).Assembly.FullName);
        MyStringWriter.Write(((System.Type) Value).FullName);
      } else if (Value == null) {
        bw.Write((int) ConstantType.Null);
      }
    }

    /// <summary>
    /// Tags are the enum positions, Bool 0 through Null 5, written as ints, so reordering or
    /// inserting members changes the saved format.
    /// </summary>
    private enum ConstantType {Bool, Int, Double, String, Type, Null};

    public EvaluateConstant(BinaryReader br)
    {
      // A tag outside the enum matches no case and leaves Value null.
      switch ((ConstantType) br.ReadInt32()) {
      case ConstantType.Bool:
        Value = br.ReadBoolean();
        break;
      case ConstantType.Int:
        Value = br.ReadInt32();
        break;
      case ConstantType.Double:
        Value = br.ReadDouble();
        break;
      case ConstantType.String:
        Value = MyStringReader.Read();
        break;
      case ConstantType.Type:
        // Argument order matters: the Assembly.Load argument is read before the GetType argument,
        // matching the assembly-then-type order that SaveFields writes.
        Value = Assembly.Load(MyStringReader.Read()).GetType(MyStringReader.Read());
        break;
      case ConstantType.Null:
        Value = null;
        break;
      }
    }

    public EvaluateConstant(object value)
    {
      this.Value = value;
    }

      public override ValueAndQuality Evaluate(IReferenceManagerRuntime rmr)
    {
      return new ValueAndQuality(Value);
    }

    public override bool IsConstant
    {
      get {
        return true;
      }
    }
  }

  [Serializable]
  internal sealed class EvaluateVariable: EvaluateBase
  {
    public readonly int VariableIndex;

    protected override void SaveFields(BinaryWriter bw)
    {
      bw.Write(VariableIndex);
    }

    public EvaluateVariable(BinaryReader br)
    {
      VariableIndex = br.ReadInt32();
    }

    public EvaluateVariable(int variableIndex)
    {
      VariableIndex = variableIndex;
    }

      public override ValueAndQuality Evaluate(IReferenceManagerRuntime rmr)
    {
      // Reads slot VariableIndex of RuntimeContext.Variables, so the runtime must be a
      // RuntimeContext and that slot must already exist in the ArrayList.
      return new ValueAndQuality(((RuntimeContext) rmr).Variables[VariableIndex]);
    }
  }

  [Serializable]
  internal sealed class EvaluateElement: EvaluateBase
  {
    private readonly IScriptExpression Instance;
    private readonly IScriptExpression[] Indices;

    protected override void SaveFields(BinaryWriter bw)
    {
      Instance.Save(bw);
      bw.Write(Indices.Length);
      foreach (IScriptExpression index in Indices) {
        index.Save(bw);
      }
    }

    /// <summary>
    /// Reads the instance first, then the index count and each index, the same order SaveFields
    /// writes.
    /// </summary>
    public EvaluateElement(BinaryReader br)
    {
      Instance = ExpressionLoader.Load(br);
      int length = br.ReadInt32();
      Indices = new IScriptExpression[length];
      for (int i = 0; i < length; i++) {
        Indices[i] = ExpressionLoader.Load(br);
      }
    }

    public EvaluateElement(IScriptExpression instance, IScriptExpression[] indices)
    {
      this.Instance = instance;
      this.Indices = indices;
    }

      public override ValueAndQuality Evaluate(IReferenceManagerRuntime rmr)
    {
      ValueAndQuality vq = Instance.Evaluate(rmr);
      int[] indices = new int[Indices.Length];
      int i = 0;
      foreach (IScriptExpression index in Indices) {
        // Script indices start at 1 and are shifted to 0-based, so indices 2 and 3 read element
        // [1,2]; each index must evaluate to a boxed int.
        indices[i++] = (int) index.Evaluate(rmr).Value - 1;
      }
      // Array.GetValue with an int[] takes one index per dimension, so the index count must equal
      // the array's rank; the element keeps the instance's quality.
      return new ValueAndQuality(((Array) vq.Value).GetValue(indices), vq.Quality);
    }
  }

  /// <summary>
  /// Reads a field through reflection, keeping the field as a MemberInfoSeed that can be saved and
  /// turned back into a FieldInfo.
  /// </summary>
  [Serializable]
  internal sealed class EvaluateField: EvaluateBase
  {
    private readonly MemberInfoSeed MemberInfoSeed;
    private readonly IScriptExpression Instance;

    public EvaluateField(BinaryReader br)
    {
      MemberInfoSeed = MemberInfoSeed.Create(br);
      bool isStatic = br.ReadBoolean();
      // A false flag means an instance expression follows in the stream; a true flag leaves
      // Instance null.
      Instance = isStatic ? (IScriptExpression) null : ExpressionLoader.Load(br);
    }

    protected override void SaveFields(BinaryWriter bw)
    {
        this.MemberInfoSeed.Save(bw);
      // A null Instance marks a static field, so only the flag is written and no instance follows
      // it.
      bool isStatic = (Instance == null);
      bw.Write(isStatic);
      if (!isStatic) {
        Instance.Save(bw);
      }
    }

    public EvaluateField(IScriptExpression instance, FieldInfo fi)
    {
        this.MemberInfoSeed = ElleLix.QuickScript.MemberInfoSeed.Create(fi);
      this.Instance = instance;
    }

      public override ValueAndQuality Evaluate(IReferenceManagerRuntime rmr)
    {
      // For a static field the target passed to FieldInfo.GetValue is null.
      object vic = (Instance == null) ? null : Instance.Evaluate(rmr).Value;
        FieldInfo fi = this.MemberInfoSeed.FieldInfo;
        return new ValueAndQuality(fi.GetValue(vic));
      } /* Evaluate */
  }

  [Serializable]
  internal sealed class EvaluateConstructor: EvaluateBase
  {
    private readonly MemberInfoSeed MemberInfoSeed;
    private readonly IScriptExpression[] Args;

    public EvaluateConstructor(BinaryReader br)
    {
        this.MemberInfoSeed = ElleLix.QuickScript.MemberInfoSeed.Create(br);
      int length = br.ReadInt32();
      Args = new IScriptExpression[length];
      for (int i = 0; i < length; i++) {
        Args[i] = ExpressionLoader.Load(br);
      }
    }

    protected override void SaveFields(BinaryWriter bw)
    {
        this.MemberInfoSeed.Save(bw);
      bw.Write(Args.Length);
      // Arguments that are EvaluateBase nodes save themselves; other arguments are wrapped in
      // EvaluateConstant first, so the stream holds one saved node per argument for the reading
      // constructor.
      foreach (object arg in Args) {
        if (arg is EvaluateBase) {
          (arg as EvaluateBase).Save(bw);
        } else {
          new EvaluateConstant(arg).Save(bw);
        }
      }
    }

    public EvaluateConstructor(ConstructorInfo ci, IScriptExpression[] args)
    {
        this.MemberInfoSeed = ElleLix.QuickScript.MemberInfoSeed.Create(ci);
      this.Args = args;
    }

      public override ValueAndQuality Evaluate(IReferenceManagerRuntime rmr)
    {
        object[] args = new object[Args.Length];
        ConstructorInfo ci = this.MemberInfoSeed.ConstructorInfo;
        int index = 0;
        foreach (IScriptExpression arg in Args) {
          // Argument values are evaluated in order and their qualities are dropped before
          // ConstructorInfo.Invoke builds the object.
          args[index++] = arg.Evaluate(rmr).Value;
        }
        return new ValueAndQuality(ci.Invoke(args));
    }
  }

  /// <summary>
  /// The context that script nodes evaluate against during one run. It keeps its own variables,
  /// exit flag and timer, and delegates reference access to the wrapped caller runtime.
  /// </summary>
  internal sealed class RuntimeContext: 
    IReferenceManagerRuntime,
    IScriptExchange
  {
    /// <summary>
    /// Script variables addressed by EvaluateVariable; each new context starts with an empty list.
    /// </summary>
    public readonly ArrayList Variables = new ArrayList();
    public ScriptTimer ScriptTimer;
    public bool ExitLoop;
    private readonly IReferenceManagerRuntime ReferenceManagerRuntime;

    /// <summary>
    /// Each context gets its own ScriptTimer built from the timeout, which CheckTimeout later
    /// queries.
    /// </summary>
    public RuntimeContext(IReferenceManagerRuntime rmr, int timeOutMilliseconds)
    {
      ReferenceManagerRuntime = rmr;
      ScriptTimer = new ScriptTimer(timeOutMilliseconds);
      ExitLoop = false;
    }

    /// <summary>
    /// A context with no time limit, for expressions evaluated outside a script run.
    /// </summary>
    public RuntimeContext(IReferenceManagerRuntime rmr) : this(rmr, 0)
    {
    }

    public object CompileContext {
      get {
        return ReferenceManagerRuntime.CompileContext;
      }
    }

    /// <summary>
    /// Exposes the wrapped runtime so that nodes such as EvaluateCustomProperty can hand the
    /// original caller to properties.
    /// </summary>
    public IReferenceManagerRuntime CallerContext {
      get {
        return ReferenceManagerRuntime;
      }
    }

    public ValueAndQuality GetValueAndQuality(int index, int elementIndex)
    {
      return ReferenceManagerRuntime.GetValueAndQuality(index, elementIndex);
    }

    /// <summary>
    /// Reads element 0 of a reference; a missing entry gives null rather than throwing, and
    /// GetQuality maps the same case to NotUsable.
    /// </summary>
    public object GetValue(int index)
    {
      ValueAndQuality vq = ReferenceManagerRuntime.GetValueAndQuality(index, 0);
      return (vq == null) ? null : vq.Value;
    }

    public DataQuality GetQuality(int index)
    {
      ValueAndQuality vq = ReferenceManagerRuntime.GetValueAndQuality(index, 0);
      return (vq == null) ? DataQuality.NotUsable : vq.Quality;
    }

    public void WriteValueAndTimeAndQuality(int index, int elementIndex, object value,
      DateTime timestamp, DataQuality quality)
    {
        // Timestamped writes need the wrapped runtime to also implement IReferenceManagerRuntime2.
        IReferenceManagerRuntime2 val = ReferenceManagerRuntime as IReferenceManagerRuntime2;
        val.WriteValueAndTimeAndQuality(index, elementIndex, value, timestamp, quality);
    }

    public void WriteValueAndQuality(int index, int elementIndex, object value,
      DataQuality quality)
    {
      ReferenceManagerRuntime.WriteValueAndQuality(index, elementIndex, value, quality);
    }

    public MxStatus GetWriteStatus(int index)
    {
        return ReferenceManagerRuntime.GetWriteStatus(index);
    }

    /// <summary>
    /// Through IScriptExchange, binding is forwarded to the wrapped runtime and the same index is
    /// returned; through IReferenceManagerRuntime, the explicit BindTo below does nothing.
    /// </summary>
    int IScriptExchange.BindTo(int index, string referenceString)
    {
      ReferenceManagerRuntime.BindTo(index, referenceString);
      return index;
    }

    void IReferenceManagerRuntime.BindTo(int index, string referenceString)
    {
    }

    public IScriptable GetContextGraphic()
    {
      return ReferenceManagerRuntime.GetContextGraphic();
    }

    public object GetParameterValue(string name)
    {
      return ReferenceManagerRuntime.GetParameterValue(name);
    }

    /// <summary>
    /// True only when a value exists, converts to true and has acceptable quality; a true value
    /// with unacceptable quality gives false.
    /// </summary>
    public bool GetBoolean(int index)
    {
        ValueAndQuality obj = this.ReferenceManagerRuntime.GetValueAndQuality(index, 0);
        if (((obj != null) && QuickConvert.ToBoolean(obj.Value)) && QuickQuality.IsAcceptableQuality(obj.Quality))
        {
            return true;
        }
        return false;
    }

    public double GetDouble(int index)
    {
      return QuickConvert.ToDouble(GetValue(index));
    }

    public string GetString(int index)
    {
      return QuickConvert.ToString(GetValue(index));
    }

    public DateTime GetTime(int index)
    {
      return QuickConvert.ToDateTime(GetValue(index));
    }

    public TimeSpan GetElapsedTime(int index)
    {
      return QuickConvert.ToTimeSpan(GetValue(index));
    }

    /// <summary>
    /// Each array getter casts the raw value directly, so the stored value must be exactly that
    /// array type or null; a missing reference gives null.
    /// </summary>
    public int[] GetIntArray(int index)
    {
      return (int[]) GetValue(index);
    }

    public double[] GetDoubleArray(int index)
    {
      return (double[]) GetValue(index);
    }

    public float[] GetFloatArray(int index)
    {
      return (float[]) GetValue(index);
    }

    public bool[] GetBooleanArray(int index)
    {
      return (bool[]) GetValue(index);
    }

    public string[] GetStringArray(int index)
    {
      return (string[]) GetValue(index);
    }

    public DateTime[] GetTimeArray(int index)
    {
      return (DateTime[]) GetValue(index);
    }

    public TimeSpan[] GetElapsedTimeArray(int index)
    {
      return (TimeSpan[]) GetValue(index);
    }

    /// <summary>
    /// A value that is not enumerable, including null, is replaced by an empty array, so callers
    /// can always iterate.
    /// </summary>
    public IEnumerator GetEnumerator(int index)
    {
      IEnumerable en = GetValue(index) as IEnumerable;
      if (en == null) {
        en = new object[] {};
      }
      return en.GetEnumerator();
    }

    /// <summary>
    /// Writes the current element-0 value back with the new quality, so the value is read first and
    /// only the quality changes.
    /// </summary>
    public void SetQuality(int index, DataQuality quality)
    {
      ReferenceManagerRuntime.WriteValueAndQuality(index, 0, GetValue(index), quality);
    }

    public void Set(int index, object value, DateTime timestamp, DataQuality quality)
    {
      this.WriteValueAndTimeAndQuality(index, 0, value, timestamp, quality);
    }

    public void Set(int index, object value, DataQuality quality)
    {
      this.WriteValueAndQuality(index, 0, value, quality);
    }

    public void Set(int index, int sourceIndex)
    {
    }

    public void Set(int index, int sourceIndex, DateTime timestamp)
    {
    }

    public object GetValueElement(int index, int elementIndex)
    {
      return GetElement(index, elementIndex);
    }

    /// <summary>
    /// Same null handling as GetValue, but for the given element index instead of element 0.
    /// </summary>
    private object GetElement(int index, int elementIndex)
    {
      ValueAndQuality vq = ReferenceManagerRuntime.GetValueAndQuality(index, elementIndex);
      return (vq == null) ? null : vq.Value;
    }

    /// <summary>
    /// Same rule as GetBoolean, applied to one element: it needs a value that converts to true and
    /// has acceptable quality.
    /// </summary>
    public bool GetBooleanElement(int index, int elementIndex)
    {
        ValueAndQuality obj = this.ReferenceManagerRuntime.GetValueAndQuality(index, elementIndex);
        if (((obj != null) && QuickConvert.ToBoolean(obj.Value)) && QuickQuality.IsAcceptableQuality(obj.Quality))
        {
            return true;
        }
        return false;
    }

    public double GetDoubleElement(int index, int elementIndex)
    {
      return QuickConvert.ToDouble(GetElement(index, elementIndex));
    }

    public string GetStringElement(int index, int elementIndex)
    {
      return QuickConvert.ToString(GetElement(index, elementIndex));
    }

    public DateTime GetTimeElement(int index, int elementIndex)
    {
      return QuickConvert.ToDateTime(GetElement(index, elementIndex));
    }

    public TimeSpan GetElapsedTimeElement(int index, int elementIndex)
    {
      return QuickConvert.ToTimeSpan(GetElement(index, elementIndex));
    }

    public void SetElement(int index, int elementIndex, object value)
    {
    }

    public void SetElement(int index, int elementIndex, int sourceIndex)
    {
    }

    /// <summary>
    /// Throws ScriptTimeoutException once the timer reports it has timed out; ClientScript.Run
    /// calls this after the statements run.
    /// </summary>
    public void CheckTimeout()
    {
      if (ScriptTimer.TimedOut) {
        throw new ScriptTimeoutException();
      }
    }
  }
}
