/*
 * Reads and writes the binary form of compiled scripts. ExpressionLoader turns a stream into one
 * expression node chosen by a leading integer id, and ClientScriptLoader turns one into a
 * ClientScript. Both raise the shared QuickScript.Serialization.InProgress flag and bracket the
 * work with MyStringReader.Initialize and Uninitialize, so reader state exists for the length of
 * the load. MyStringWriter is the writing side of a string table: per-thread state set by
 * Initialize, used by Write and cleared by Uninitialize, which replaces repeated strings with the
 * index of their first occurrence.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using ElleLix.Scripting;

namespace ElleLix.Scripting
{
  /// <summary>
  /// Callers must run Initialize on the same thread before any Write, since every field is per
  /// thread and starts null or zero on a new thread.
  /// </summary>
  internal class MyStringWriter
  {
    [ThreadStatic]
    static BinaryWriter BinaryWriter;
    [ThreadStatic]
    static int NextIndex;

    [ThreadStatic]
    static Dictionary<string, int> Dictionary;

    /// <summary>
    /// Resets the string table so indices restart at 0 for each new stream.
    /// </summary>
    public static void Initialize(BinaryWriter bw)
    {
        BinaryWriter = bw;
        NextIndex = 0;
        Dictionary = new Dictionary<string, int>();
    }

    public static void Uninitialize()
    {
        Dictionary = null;
        BinaryWriter = null;
    }

    /// <summary>
    /// Writes a bool flag, then either the int index of an earlier identical string or the string
    /// itself, which takes the next index. For "a", "b", "a" the output is false,"a"; false,"b";
    /// true,0. A null s throws from ContainsKey.
    /// </summary>
    public static void Write(string s)
    {
        bool exists = Dictionary.ContainsKey(s);
        BinaryWriter.Write(exists);

        if (exists)
        {
            BinaryWriter.Write(Dictionary[s]);
        }
        else
        {
            // Indices follow first-seen order, so a reader must number new strings in the same
            // order to resolve later references.
            Dictionary[s] = NextIndex++;
            BinaryWriter.Write(s);
        }
    }
  }
}

namespace ElleLix.Scripting
{
  public class ExpressionLoader
  {
    public static IScriptExpression Load(BinaryReader br)
    {
        // Only the outermost call, made while no load is in progress, reads the stream header and
        // sets up the string reader; a call made while the flag is already set reads neither and
        // uses the state the outer call created.
        bool top = !QuickScript.Serialization.InProgress;
        try
        {
            if (top)
            {
                QuickScript.Serialization.InProgress = true;
                int version = br.ReadInt32();
                MyStringReader.Initialize(br);
            }

            // The id is read as an Int32 and cast without a range check; a value with no matching
            // case falls to default and Load returns null instead of throwing.
            Id id = (Id)br.ReadInt32();

            IScriptExpression exp;
            switch (id)
            {
            case Id.EvaluateScriptExchange: exp = new QuickScript.EvaluateScriptExchange(br); break;
            case Id.EvaluateComplement: exp = new QuickScript.EvaluateComplement(br); break;
            case Id.EvaluateNot: exp = new QuickScript.EvaluateNot(br); break;
            case Id.EvaluateAddition: exp = new QuickScript.EvaluateAddition(br); break;
            case Id.EvaluateSubtraction: exp = new QuickScript.EvaluateSubtraction(br); break;
            case Id.EvaluateLessThan: exp = new QuickScript.EvaluateLessThan(br); break;
            case Id.EvaluateGreaterThan: exp = new QuickScript.EvaluateGreaterThan(br); break;
            case Id.EvaluateLessThanOrEqual: exp = new QuickScript.EvaluateLessThanOrEqual(br); break;
            case Id.EvaluateGreaterThanOrEqual: exp = new QuickScript.EvaluateGreaterThanOrEqual(br); break;
            case Id.EvaluateEqual: exp = new QuickScript.EvaluateEqual(br); break;
            case Id.EvaluateNotEqual: exp = new QuickScript.EvaluateNotEqual(br); break;
            case Id.EvaluateOr: exp = new QuickScript.EvaluateOr(br); break;
            case Id.EvaluateAnd: exp = new QuickScript.EvaluateAnd(br); break;
            case Id.EvaluateLogMessage: exp = new QuickScript.EvaluateLogMessage(br); break;
            case Id.EvaluateFunction: exp = new QuickScript.EvaluateFunction(br); break;
            case Id.EvaluateDelegate1: exp = new QuickScript.EvaluateDelegate1(br); break;
            case Id.EvaluateDelegate2: exp = new QuickScript.EvaluateDelegate2(br); break;
            case Id.EvaluateDelegate3: exp = new QuickScript.EvaluateDelegate3(br); break;
            case Id.EvaluateDelegate4: exp = new QuickScript.EvaluateDelegate4(br); break;
            case Id.EvaluateDelegate5: exp = new QuickScript.EvaluateDelegate5(br); break;
            case Id.EvaluateParamsArray: exp = new QuickScript.EvaluateParamsArray(br); break;
            case Id.EvaluateReference: exp = new QuickScript.EvaluateReference(br); break;
            case Id.EvaluateReferenceParam: exp = new QuickScript.EvaluateReferenceParam(br); break;
            case Id.EvaluateIndexedReference: exp = new QuickScript.EvaluateIndexedReference(br); break;
            case Id.EvaluateHosted: exp = new QuickScript.EvaluateHosted(br); break;
            case Id.EvaluateInner: exp = new QuickScript.EvaluateInner(br); break;
            case Id.EvaluateParameter: exp = new QuickScript.EvaluateParameter(br); break;
            case Id.EvaluateCustomProperty: exp = new QuickScript.EvaluateCustomProperty(br); break;
            case Id.EvaluateEmbedded: exp = new QuickScript.EvaluateEmbedded(br); break;
            case Id.EvaluateSimpleProperty: exp = new QuickScript.EvaluateSimpleProperty(br); break;
            case Id.EvaluateNull: exp = new QuickScript.EvaluateNull(br); break;
            case Id.EvaluateConstant: exp = new QuickScript.EvaluateConstant(br); break;
            case Id.EvaluateVariable: exp = new QuickScript.EvaluateVariable(br); break;
            case Id.EvaluateElement: exp = new QuickScript.EvaluateElement(br); break;
            case Id.EvaluateField: exp = new QuickScript.EvaluateField(br); break;
            case Id.EvaluateConstructor: exp = new QuickScript.EvaluateConstructor(br); break;
            case Id.EvaluateQuality: exp = new QuickScript.EvaluateQuality(br); break;
            case Id.EvaluateUsable: exp = new QuickScript.EvaluateUsable(br); break;
            case Id.EvaluateOperator: exp = new QuickScript.EvaluateOperator(br); break;
            default: exp = null; break;
            }

            return exp;
        }
        finally
        {
            // Shared state is torn down only by the call that set it up, also when the load throws.
            if (top)
            {
                MyStringReader.Uninitialize();
                QuickScript.Serialization.InProgress = false;
            }
        }
    }

    /// <summary>
    /// Members take implicit values from 0 in declaration order (EvaluateScriptExchange is 0,
    /// EvaluateOperator is 38), and these numbers are what Load reads from the stream, so inserting
    /// or reordering members changes how stored data decodes.
    /// </summary>
    internal enum Id
    {
      EvaluateScriptExchange,
      EvaluateComplement,
      EvaluateNot,
      EvaluateAddition,
      EvaluateSubtraction,
      EvaluateLessThan,
      EvaluateGreaterThan,
      EvaluateLessThanOrEqual,
      EvaluateGreaterThanOrEqual,
      EvaluateEqual,
      EvaluateNotEqual,
      EvaluateOr,
      EvaluateAnd,
      EvaluateLogMessage,
      EvaluateFunction,
      EvaluateDelegate1,
      EvaluateDelegate2,
      EvaluateDelegate3,
      EvaluateDelegate4,
      EvaluateDelegate5,
      EvaluateParamsArray,
      EvaluateReference,
      EvaluateReferenceParam,
      EvaluateIndexedReference,
      EvaluateHosted,
      EvaluateInner,
      EvaluateParameter,
      EvaluateCustomProperty,
      EvaluateEmbedded,
      EvaluateSimpleProperty,
      EvaluateNull,
      EvaluateConstant,
      EvaluateVariable,
      EvaluateElement,
      EvaluateField,
      EvaluateConstructor,
      EvaluateQuality,
      EvaluateUsable,
      EvaluateOperator
    }
  }

  public class ClientScriptLoader
  {
    /// <summary>
    /// Always sets the flag and always clears it on exit without checking an earlier value, and
    /// reads no version int before the ClientScript body.
    /// </summary>
    public static IClientScript Load(BinaryReader br)
    {
        // Set before the try so the finally clears it even if Initialize throws; while it is set,
        // any ExpressionLoader.Load treats itself as nested and reads no header.
        QuickScript.Serialization.InProgress = true;

        try
        {
            MyStringReader.Initialize(br);

            IClientScript s = new QuickScript.ClientScript(br);

            return s;
        }
        finally
        {
            MyStringReader.Uninitialize();

            QuickScript.Serialization.InProgress = false;
        }
    }
  }
}
