/*
 * Maps integer handles to expressions subscribed on behalf of one graphic element, and routes
 * their data changes back to the caller's callback. Subscribe starts the expression against its
 * owning element's containers, takes a handle from a counter shared by every instance, notes
 * whether the root container was already Ready, and gives the data subscription manager an
 * ExpressionInfo as the change sink. Activate registers the expression with the run time and, for
 * subscriptions made after loading, forces one update per data source. Suspend unregisters it,
 * Unsubscribe also drops the handle, and GetStatusSimple combines the status of all mapped
 * expressions.
 */
using System;
using System.Collections.Generic;
using ElleLix.Diagnostics;
using ElleLix.Visualization.GraphicLibraryPublic;
using ElleLix.Visualization.GraphicLibrary;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Class to handle subscripting expression
    /// </summary>
    class aaExpressionSubscription : IExpressionSubscription
    {
        /// <summary>
        /// current graphic element
        /// </summary>
        private aaGraphicElement m_GraphicElement;

        /// <summary>
        /// Next handle
        /// </summary>
        static private int NextHandle;

        /// <summary>
        /// get the expression based on the handle
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        private aaExpression GetExpression(int handle)
        {
            // An unknown or already removed handle yields null, which Unsubscribe, Activate and
            // Suspend treat as nothing to do with the manager.
            ExpressionInfo info;
            if (!m_Map.TryGetValue(handle, out info))
            {
                return null;
            }

            return info.Expression;
        }
        /// <summary>
        /// The global manager is read once, when this object is built; if it was null then,
        /// Subscribe does nothing and the other calls skip the manager even if the global is set
        /// later.
        /// </summary>
        private aaDataSubscriptionManager m_DataSubscriptionManager = aaGlobalGraphicData.m_subscriptionManager;

        /// <summary>
        /// expression info
        /// </summary>
        private class ExpressionInfo : IExpressionDataChange
        {
            /// <summary>
            /// info of expression
            /// </summary>
            public readonly aaExpression Expression;

            /// <summary>
            /// callback
            /// </summary>
            public readonly IExpressionDataChangeCallback Callback;

            /// <summary>
            /// user data
            /// </summary>
            public readonly int UserData;

            /// <summary>
            /// bool state to specify whether it is subscription after loading
            /// </summary>
            internal bool SubscriptionAfterLoading = false;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="expression"></param>
            /// <param name="callback"></param>
            /// <param name="userData"></param>
            public ExpressionInfo(aaExpression expression, IExpressionDataChangeCallback callback, int userData)
            {
                // These three values are readonly, so the callback and user data attached to a
                // handle never change after Subscribe.
                Expression = expression;
                Callback = callback;
                UserData = userData;
            }

            #region IExpressionDataChange members
            /// <summary>
            /// implement this method
            /// </summary>
            /// <param name="p_dataSourceID"></param>
            /// <param name="p_Value"></param>
            /// <param name="p_quality"></param>
            /// <param name="p_mxStatus"></param>
            /// <param name="p_description"></param>
            /// <returns></returns>
            public aaDataValueUpdateStatus OnDataChangeValue(ref int p_dataSourceID, ref aaData p_Value, ref aaQuality p_quality, ref aaDataStatus p_mxStatus, ref string p_description)
            {
                aaDataValueUpdateStatus result = aaDataValueUpdateStatus.NoChange;
                // The expression evaluates the incoming value first; its result decides whether
                // the subscriber hears about it.
                result = Expression.UpdateValue(ref p_dataSourceID, ref p_Value, ref p_quality, ref p_mxStatus, ref p_description);
                // The callback is skipped when the update made no change or no callback was
                // supplied.
                if (Callback != null && result!=aaDataValueUpdateStatus.NoChange)
                {
                    // The user data from Subscribe is handed back, so one callback object can tell
                    // its subscriptions apart.
                    Callback.OnExpressionDataChange(UserData);
                }

                // The expression's update status is passed back to the manager unchanged.
                return result;
            }

            /// <summary>
            /// Implement this method
            /// </summary>
            /// <returns></returns>
            public aaDataValueUpdateStatus Evaluate()
            {
                //nothing to do here
                return aaDataValueUpdateStatus.NoChange;
            }

            /// <summary>
            /// Implement this method
            /// </summary>
            public void Apply()
            {
                //nothing to do here
            }
            #endregion
        }

        /// <summary>
        /// Map of all expressions
        /// </summary>
        private Dictionary<int, ExpressionInfo> m_Map = new Dictionary<int, ExpressionInfo>();

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="graphicElement"></param>
        public aaExpressionSubscription(aaGraphicElement graphicElement)
        {
            m_GraphicElement = graphicElement;
        }

        #region IExpressionSubscription Members

        /// <summary>
        /// subscribe to expression
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="callback"></param>
        /// <param name="userData"></param>
        /// <param name="handle"></param>
        public void Subscribe(IExpression expression, IExpressionDataChangeCallback callback, int userData, out int handle)
        {
            // Handle 0 is left when the manager or the cast is null; real handles start at 1
            // because of the pre-increment below.
            handle = 0;
            aaExpression localExpression = expression as aaExpression;
            if (m_DataSubscriptionManager != null && localExpression != null)
            {
                // Startup runs only when the owning element has both a parent and an owning
                // container; otherwise the expression is still mapped and subscribed without it.
                if (localExpression.OwningElement != null)
                {
                    aaGraphicContainer tagnameSource = localExpression.OwningElement.ParentContainer;
                    aaGraphicContainer root = localExpression.OwningElement.OwningContainer;
                    if (tagnameSource != null && root != null && aaGlobalGraphicData.m_subscriptionManager != null)
                    {
                        // we won't support other subscriber yet.
                        localExpression.Startup(aaGlobalGraphicData.m_subscriptionManager, tagnameSource, root, localExpression.OwningElement, root.OwningObject);
                    }
                }

                // Static counter shared by all instances: the first successful Subscribe anywhere
                // gets 1, the next gets 2, even on another element.
                handle = ++NextHandle;
                bool root_LoadingCompleted = false;
                if (m_GraphicElement != null)
                {
                    // Only a root container already in the Ready state marks this as a
                    // subscription made after loading.
                    aaGraphicContainer root = m_GraphicElement.RootContainer;
                    if (root != null && root.m_containerState == aaContainerState.Ready)
                    {
                        root_LoadingCompleted = true;
                    }
                }

                ExpressionInfo info = new ExpressionInfo(localExpression, callback, userData);
                info.SubscriptionAfterLoading = root_LoadingCompleted;
                // Indexer assignment, so a reused handle value would replace the earlier entry.
                m_Map[handle] = info;

                // The info object is the change sink, so the manager's updates reach
                // OnDataChangeValue above.
                m_DataSubscriptionManager.SubscribeExpression(localExpression, m_GraphicElement, null, info, m_GraphicElement.OwningObjectTagname);

            }
        }

        /// <summary>
        /// unsubscribe
        /// </summary>
        /// <param name="handle"></param>
        public void Unsubscribe(int handle)
        {
            aaExpression expression = GetExpression(handle);
            if (m_DataSubscriptionManager != null && expression != null)
            {
                // Unsubscribing from the manager happens before the map entry is removed, while
                // the expression can still be found by handle.
                m_DataSubscriptionManager.UnsubscribeExpression(expression, m_GraphicElement, null);
            }
            // Removal runs even when the handle was unknown; Dictionary.Remove then just returns
            // false.
            m_Map.Remove(handle);
        }

        /// <summary>
        /// Get status with simple mode
        /// </summary>
        /// <param name="p_aaErrorState"></param>
        /// <param name="p_quality"></param>
        /// <returns></returns>
        public bool GetStatusSimple(ref aaErrorState p_aaErrorState, ref aaQuality p_quality)
        {
            // Error flags from all expressions are OR-ed, so one reported error makes the result
            // true; an empty map returns false and leaves both ref values untouched.
            bool tempError = false;
            foreach (ExpressionInfo info in m_Map.Values)
            {
                if (info != null)
                {
                    try
                    {
                        // The same ref variables are passed to each expression in turn, so later
                        // expressions see what earlier ones wrote.
                        tempError |= info.Expression.GetStatusSimple(ref p_aaErrorState, ref p_quality);
                        if (p_quality.IsGood == false)
                        {
                            // The scan stops at the first expression whose quality is not good,
                            // leaving that quality in p_quality for the caller.
                            break;
                        }
                    }
                    catch (System.Exception any)
                    {
                        // A failing expression is logged and the scan goes on with the next one.
                        Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, any.ToString()));
                    }
                }
            }
            return tempError;
        }

        /// <summary>
        /// active expression
        /// </summary>
        /// <param name="handle"></param>
        public void Activate(int handle)
        {
            // register expression to run-time
            aaExpression expression = GetExpression(handle);
            if (m_DataSubscriptionManager != null && expression != null)
            {
                // Registering first, then refreshing, lets the forced updates reach an expression
                // the run time already knows.
                m_DataSubscriptionManager.RegisterExpression(expression);
                ExpressionInfo info;
                if (m_Map.TryGetValue(handle, out info))
                {
                    if (info != null && info.SubscriptionAfterLoading == true)
                    {
                        // The refresh happens once: the flag is cleared, so an Activate after a
                        // Suspend only registers again.
                        RefreshData(expression);
                        info.SubscriptionAfterLoading = false;
                    }
                }
            }
        }

        /// <summary>
        /// RefreshData
        /// </summary>
        /// <param name="expression"></param>
        private void RefreshData(aaExpression expression)
        {
            if (m_DataSubscriptionManager != null && expression != null)
            {
                if (expression.m_dataSourceList != null)
                {
                    long count = expression.m_dataSourceList.Count;
                    for (int index = 0; index < count; index++)
                    {
                        // Entries that are not aaDataSource are skipped; each remaining one asks
                        // the manager for a forced update by its ID.
                        aaDataSource dataSource = expression.m_dataSourceList[index] as aaDataSource;
                        if (dataSource != null)
                        {
                            m_DataSubscriptionManager.ForceDataUpdate(dataSource.DataSourceID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// suspend expression
        /// </summary>
        /// <param name="handle"></param>
        public void Suspend(int handle)
        {
            // unregister expression from run-time
            aaExpression expression = GetExpression(handle);
            if (m_DataSubscriptionManager != null && expression != null)
            {
                // The map entry stays, so the same handle can be passed to Activate again later.
                m_DataSubscriptionManager.UnregisterExpression(expression);
            }
        }

        #endregion
    }
}
