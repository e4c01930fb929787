using System;
using System.Diagnostics;
using System.IO;
using ElleLix.Scripting;

namespace ElleLix.QuickScript
{
    /// <summary>
    /// Writes the text of its message expression to the trace log and gives that text as value.
    /// </summary>
    [Serializable]
    internal sealed class EvaluateLogMessage : EvaluateBase
    {
        private readonly IScriptExpression Message;

        public EvaluateLogMessage(IScriptExpression message)
        {
            Message = message;
        }

        public EvaluateLogMessage(BinaryReader br)
        {
            Message = ExpressionLoader.Load(br);
        }

        protected override void SaveFields(BinaryWriter bw)
        {
            Message.Save(bw);
        }

        public override ValueAndQuality Evaluate(IReferenceManagerRuntime rmr)
        {
            ValueAndQuality message = Message.Evaluate(rmr);
            Trace.WriteLine(Runtime.QuickConvert.ToString(message.Value));
            return message;
        }
    }
}
