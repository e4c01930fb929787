/*
 * Keeps a list control's item strings in step with the attribute its value is bound to. Evaluate
 * is given the value expression; when that names one reference other than the last one, the old
 * companion expression is released and a new one over the reference plus ".EnumStrings" is built,
 * started and subscribed with this object as receiver. OnDataChangeValue forwards deliveries to
 * that expression, Evaluate() reports whether its value changed, and Apply turns the value into
 * strings and raises EnumStringsChanged. Startup must supply the subscription manager first, or
 * nothing is subscribed.
 */
using System;
using System.Collections;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Follows the enumeration strings of the attribute a list control is bound to: the strings
    /// are read from the attribute's "EnumStrings" companion, and a change is announced through
    /// EnumStringsChanged.
    /// </summary>
    internal class aaEnumStringsSubscription : IExpressionDataChange, ISubscriberClient, IDisposable
    {
        /// <summary>
        /// For a value bound to "Tank.Mode" the strings are read from "Tank.Mode.EnumStrings".
        /// </summary>
        internal const string EnumStringsSuffix = ".EnumStrings";

        private aaGraphicContainer m_container;
        private aaDataSubscriptionManager m_subscriptionManager;
        private aaExpression m_expression;
        /// <summary>
        /// Holds the bound reference last subscribed; Shutdown empties it so that a later Evaluate
        /// with the same reference subscribes again.
        /// </summary>
        private string m_reference = string.Empty;
        /// <summary>
        /// Starts empty, so EnumStringArray gives an empty array until strings arrive.
        /// </summary>
        private string[] m_enumStrings = new string[0];

        public event EventHandler EnumStringsChanged;

        /// <summary>The strings, as an array value for the list's items.</summary>
        internal aaData EnumStringArray
        {
            // A new aaData is built on each read around the current array.
            get { return new aaData(m_enumStrings); }
        }

        /// <summary>
        /// Only stores the two; without a subscription manager Evaluate still builds the companion
        /// expression but never subscribes it.
        /// </summary>
        internal void Startup(aaGraphicContainer container, aaDataSubscriptionManager subscriptionManager)
        {
            m_container = container;
            m_subscriptionManager = subscriptionManager;
        }

        /// <summary>
        /// Called when the bound value changed: when it is bound to another attribute, the strings
        /// of that attribute are subscribed.
        /// </summary>
        internal void Evaluate(aaExpression valueExpression)
        {
            // A null or computed value has no single attribute; the current subscription is then
            // kept unchanged.
            if (valueExpression == null || valueExpression.m_dataSourceList.Count != 1)
            {
                return;
            }
            string reference = ((aaDataSource)valueExpression.m_dataSourceList[0]).m_dataSourceTag;
            // Case is ignored, so a change from "Tank.Mode" to "TANK.MODE" does not resubscribe.
            if (string.Equals(reference, m_reference, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            // The old expression is released before m_reference changes, so the unsubscribe
            // matches what was subscribed.
            Unsubscribe();
            m_reference = reference;
            ArrayList sources = new ArrayList();
            // With exactly one source the aaExpression constructor makes it a compiled Reference,
            // so its value is the companion attribute's value.
            sources.Add(new aaDataSource(reference + EnumStringsSuffix, aaDataSourceType.ExternalReference, 0));
            m_expression = new aaExpression(sources);
            // Clears values, so Apply does nothing useful until the first delivery.
            m_expression.Startup();
            if (m_subscriptionManager != null)
            {
                // Subscribes for the element that owns the bound value, or for the container when
                // the expression has no owner.
                aaGraphicElement owner = valueExpression.OwningElement ?? m_container;
                m_subscriptionManager.SubscribeExpression(m_expression, owner, this, this, string.Empty);
                m_subscriptionManager.RegisterExpression(m_expression);
            }
        }

        /// <summary>
        /// Unregisters, unsubscribes and disposes; with no expression it does nothing, so it may be
        /// called repeatedly.
        /// </summary>
        private void Unsubscribe()
        {
            if (m_expression != null)
            {
                if (m_subscriptionManager != null)
                {
                    m_subscriptionManager.UnregisterExpression(m_expression);
                    m_subscriptionManager.UnsubscribeExpression(m_expression, null, this);
                }
                m_expression.Dispose();
                m_expression = null;
            }
        }

        public aaDataValueUpdateStatus OnDataChangeValue(ref int p_dataSourceID, ref aaData p_Value, ref aaQuality p_quality,
            ref aaDataStatus p_mxStatus, ref string p_description)
        {
            // With no companion expression yet, or after Shutdown, a delivery changes nothing.
            return m_expression != null
                ? m_expression.UpdateValue(ref p_dataSourceID, ref p_Value, ref p_quality, ref p_mxStatus, ref p_description)
                : aaDataValueUpdateStatus.NoChange;
        }

        public aaDataValueUpdateStatus Evaluate()
        {
            // The flag is set by the expression on a new value and cleared by Apply.
            return m_expression != null && m_expression.m_expressionValueChanged ? aaDataValueUpdateStatus.Updated : aaDataValueUpdateStatus.NoChange;
        }

        /// <summary>The strings of the attribute: an array of texts, or one text a line.</summary>
        public void Apply()
        {
            if (m_expression == null || m_expression.m_expressionValue == null)
            {
                return;
            }
            // Cleared first, so Evaluate() returns NoChange until the expression flags another
            // value.
            m_expression.m_expressionValueChanged = false;
            aaData value = m_expression.m_expressionValue;
            string[] strings;
            if (value.Array != null)
            {
                strings = new string[value.ArraySize];
                for (int i = 0; i < strings.Length; i++)
                {
                    strings[i] = Convert.ToString(value.GetArrayElement(i));
                }
            }
            else
            {
                // Text is split on CR and LF with blank lines dropped: "Off\r\nOn\r\n" gives "Off"
                // and "On".
                strings = value.String.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
            m_enumStrings = strings;
            // Raised on every Apply that reaches here, even if the strings are the same as before.
            if (EnumStringsChanged != null)
            {
                EnumStringsChanged(this, EventArgs.Empty);
            }
        }

        void ISubscriberClient.Register(ref aaExpression p_aaExpression)
        {
        }

        void ISubscriberClient.Unregister(ref aaExpression p_aaExpression)
        {
        }

        internal void Shutdown()
        {
            Unsubscribe();
            // Lets a later Evaluate with the same reference subscribe again.
            m_reference = string.Empty;
        }

        public void Dispose()
        {
            Shutdown();
            // Drops all handlers, so no listener is called after disposal.
            EnumStringsChanged = null;
        }
    }
}
