using System;
using System.IO;
using ElleLix.Scripting;

namespace ElleLix.QuickScript
{
    [Serializable]
    internal abstract class EvaluateBase : IScriptExpression
    {
        public virtual bool IsConstant
        {
            get { return false; }
        }

        public virtual bool IsSimpleReference
        {
            get { return false; }
        }

        public abstract ValueAndQuality Evaluate(IReferenceManagerRuntime rmr);

        protected abstract void SaveFields(BinaryWriter bw);

        public void Save(BinaryWriter bw)
        {
            // Only the outermost Save on this thread sees false; nested child saves skip the
            // header and shared string setup.
            bool saveContext = !Serialization.InProgress;

            //because this is recursive, we want to save this stuff at the root only
            if (saveContext)
            {
                Serialization.InProgress = true;
                MyStringWriter.Initialize(bw);
                // The header int is written once per stream, before the root's type identifier.
                bw.Write((int)100);

            }

            //Write out an identifier to the base type, so we know which class was serialized            
            try
            {
                string idString = this.GetType().Name;
                // The class name must match an ExpressionLoader.Id member exactly, or Enum.Parse
                // throws before anything is written for this node.
                ExpressionLoader.Id idEnum = (ExpressionLoader.Id)Enum.Parse(typeof(ExpressionLoader.Id), idString);
                bw.Write((int)idEnum);

                //Now write out the actual object
                this.SaveFields(bw);
            }
            finally
            {
                // This reset runs even if SaveFields throws, so later saves on this thread
                // start with the header and string setup again.
                if (saveContext)
                {
                    MyStringWriter.Uninitialize();
                    Serialization.InProgress = false;
                }
            }
        }
    }

    //--------------------S_C_R_I_P_T_S--------------------------------S_C_R_I_P_T_S--------------------------------S_C_R_I_P_T_S
    //Starting here, classes for Scripts

    /// <summary>
    /// Represents an expression of just script exchange
    /// </summary>
    [Serializable]
    internal sealed class EvaluateScriptExchange : EvaluateBase
    {
        public EvaluateScriptExchange()
        {
            // do nothing special
        }

        public EvaluateScriptExchange(BinaryReader br)
        {
            //no additional information to read in
        }

        protected override void SaveFields(BinaryWriter bw)
        {
            //this one has no additional members to save... it is the 'script exchange' - stateless
        }

        public override ValueAndQuality Evaluate(IReferenceManagerRuntime rmr)
        {
            // A RuntimeContext is returned as is; any other runtime is wrapped in a new one.
            return new ValueAndQuality((object)(rmr is RuntimeContext ? rmr as RuntimeContext : new RuntimeContext(rmr)));
        }

    }
}
