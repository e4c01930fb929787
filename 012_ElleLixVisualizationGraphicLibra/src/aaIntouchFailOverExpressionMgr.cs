/*
 * Keeps one compiled expression per data-change monitor. AddExpression compiles InTouch-style
 * expression strings with a lazily created compiler and a placeholder rectangle as the owning
 * element, then starts the expression and records it under its monitor. SubscribeExpression then
 * hooks it into the shared subscription manager. RemoveExpression and Dispose unregister and
 * unsubscribe it, then dispose it. The compiler, the dictionary and the placeholder element are
 * shared by all expressions, and Dispose releases them.
 */
using System.Collections;
using System.Collections.Generic;
using ElleLix.Diagnostics;
using ElleLix.Visualization.GraphicLibraryPublic;
using ElleLix.MessageExchange;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Internal class to avoid exposing the complier object in the C# world. 
    /// Use to support InTouchExpressionMgr
    /// </summary>
    internal class aaIntouchFailOverExpressionMgr : aaDisposable, IIntouchFailoverExpressionMgr
    {
        /// <summary>
        /// Supplied by the caller and never disposed here; when null, RemoveExpression and
        /// SubscribeExpression do nothing and Dispose skips unsubscribing.
        /// </summary>
        aaDataSubscriptionManager m_DataSubscriptionMgr;
        aaExpressionClientScriptCompiler m_compiler = null;
        /// <summary>
        /// Keyed by monitor, so a monitor maps to at most one expression; it is created on the
        /// first AddExpression call.
        /// </summary>
        Dictionary<IDataChangeCallback, aaExpression> m_expressionlist;
        /// <summary>
        /// Serves as the graphic element that both compilation and subscription require; it is
        /// created in the constructor and disposed in Dispose.
        /// </summary>
        aaGraphicElement dummyelement;


        internal aaIntouchFailOverExpressionMgr(aaDataSubscriptionManager DataSubscriptionMgr)
        {
            m_DataSubscriptionMgr = DataSubscriptionMgr;
            dummyelement = new aaRectangle();
        }

        public override void Dispose()
        {
            if (m_compiler != null)
            {
                m_compiler.Dispose();
                m_compiler = null;
            }
            if (m_expressionlist != null)
            {
                foreach (aaExpression expr in m_expressionlist.Values)
                {
                    // remove subscription here back out of subscription through the 
                    // datasubscription manager object
                    if (m_DataSubscriptionMgr != null)
                    {
                        aaExpression expToUnsub = expr as aaExpression;
                        m_DataSubscriptionMgr.UnregisterExpression(expToUnsub);
                        m_DataSubscriptionMgr.UnsubscribeExpression(expToUnsub, null, expToUnsub);
                    }
                    // Each expression is disposed even when there is no subscription manager to
                    // detach it from.
                    expr.Dispose();
                }
            }
            if (dummyelement != null)
            {
                dummyelement.Dispose();
                dummyelement = null;
            }
            base.Dispose();
        }

        public bool AddExpression(string ExpressionString, IDataChangeCallback monitor, out bool isExpressionConstant)
        {
            ArrayList variableNames = new ArrayList();
            bool isAnimationAllowed = true;
            isExpressionConstant = false;
            aaCompileContext context = aaCompileContext.Unknown;
            bool compileResult = false;

            // Create the expression compiler
            if (m_compiler == null)
            {
                // Created once and reused for every later expression; the flag makes it compile
                // InTouch expression syntax.
                m_compiler = new aaExpressionClientScriptCompiler();
                m_compiler.CompileIntouchExpression = true;
            }

            if (m_expressionlist == null)
            {
                m_expressionlist = new Dictionary<IDataChangeCallback, aaExpression>();
            }

            string errorMessage;
            // The variable name list starts empty and is handed to the expression; nothing in this
            // method reads it afterwards.
            aaIntouchFailOverExpression newFailOverExpression = new aaIntouchFailOverExpression(monitor, variableNames);
            newFailOverExpression.ExpressionString = ExpressionString;

            // this will compile the expression string in the expression into QS
            compileResult = newFailOverExpression.Compile(m_compiler, dummyelement, context, isAnimationAllowed, new aaCompiledData(false), out errorMessage);
            // now we have an expression with expressionstring and the QS string
            if (compileResult)
            {
                // If the monitor already has an entry, Dictionary.Add throws ArgumentException
                // before the expression is started.
                m_expressionlist.Add(monitor, newFailOverExpression);
                newFailOverExpression.SetScriptExpression();
                // IsConstant is read only after startup, and the caller receives it through the
                // out parameter.
                newFailOverExpression.Startup(m_DataSubscriptionMgr, null, null, null, "");
                isExpressionConstant = newFailOverExpression.IsConstant;
            }
            else
            {
                // A failed expression is disposed at once and never enters the dictionary, so
                // RemoveExpression has nothing to undo for it.
                newFailOverExpression.Dispose();
                Logger.LogWarning("failed to compile failover expression: " + errorMessage);
            }
            // Returns false when compilation fails; the failure is logged and the monitor
            // is left untracked.
            return compileResult;
        }


        public void RemoveExpression(IDataChangeCallback monitor)
        {
            if (m_DataSubscriptionMgr != null && m_expressionlist != null)
            {
                aaExpression internalObject = null;
                m_expressionlist.TryGetValue(monitor, out internalObject);
                if (internalObject != null)
                {
                    // remove subscription here back out of subscription through the 
                    // datasubscription manager object
                    m_DataSubscriptionMgr.UnregisterExpression(internalObject);
                    // Unregistering and then unsubscribing undoes SubscribeExpression's subscribe
                    // and register in reverse order. The entry is removed only after disposal, and
                    // an unknown monitor is ignored.
                    m_DataSubscriptionMgr.UnsubscribeExpression(internalObject, null, internalObject);
                    internalObject.Dispose();
                    m_expressionlist.Remove(monitor);
                }
            }
        }

        public void SubscribeExpression(IDataChangeCallback monitor)
        {
            if (m_DataSubscriptionMgr != null && m_expressionlist != null)
            {
                aaExpression internalObject = null;
                m_expressionlist.TryGetValue(monitor, out internalObject);
                if (internalObject != null)
                {
                    // The expression fills the three expression arguments, and the placeholder
                    // rectangle stands in as the owning element.
                    m_DataSubscriptionMgr.SubscribeExpression((aaExpression)internalObject, dummyelement, (aaExpression)internalObject, (aaExpression)internalObject, "");
                    m_DataSubscriptionMgr.RegisterExpression(internalObject);
                    // A constant has no data source that would bring its value: it reaches the monitor once here.
                    if (internalObject.IsConstant)
                    {
                        aaDataStatus status = new aaDataStatus();
                        // The status is a fresh value passed by reference and not read afterwards;
                        // the stored expression value is sent with Good quality.
                        monitor.OnDataChange(internalObject.ID, new aaVTQ(internalObject.m_expressionValue, new aaQuality(OpcQualityMask.QualityGood)), ref status, string.Empty);
                    }
                }
            }
        }
    }
}
