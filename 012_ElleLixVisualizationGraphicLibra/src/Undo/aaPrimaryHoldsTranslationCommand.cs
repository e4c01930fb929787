/*
 * Records an element's locale entry when the unit is built and, when run, merges that recorded
 * locale's font translations back into the live entry. It then queues a reverse unit. The reverse
 * is built with the same arguments but carries the state from just before the merge, so running
 * units in turn swaps the two states back and forth. The undo manager's Run calls Do, takes the
 * reverse through Add and then disposes this unit.
 */
using System;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Undo unit for a change of which locale column holds an element's translations. It keeps a
    /// copy of the element's translations as they were; running it puts that copy's font back into
    /// the locale, held by the primary column (a text changed since then is left to its own undo
    /// unit), shows it again when the locale is the current one, and queues the reverse.
    /// </summary>
    internal class aaPrimaryHoldsTranslationCommand : aaBaseUndoUnit
    {
        private aaGraphicElement m_graphicElement;
        private aaLocaleManager m_localeManager;
        /// <summary>
        /// Holds one cloned entry, or null when the element had no locale entry; this unit disposes
        /// it when it is replaced or in Dispose.
        /// </summary>
        private aaLocalizedElementList m_snapshot;
        private int m_lcid;
        private bool m_primaryHoldsTranslation;
        private bool m_refreshElement;

        internal aaPrimaryHoldsTranslationCommand(aaGraphicElement graphicElement, int lcid,
            bool primaryHoldsTranslation, bool refreshElement, string description)
            : base(description)
        {
            if (graphicElement == null)
            {
                throw new ArgumentException("graphicElement cannot be null");
            }
            m_graphicElement = graphicElement;
            m_lcid = lcid;
            m_primaryHoldsTranslation = primaryHoldsTranslation;
            m_refreshElement = refreshElement;
            m_localeManager = graphicElement.LocaleManager;
            // The snapshot reflects the state at construction, so a unit built after the change
            // would record the changed state.
            m_snapshot = TakeSnapshot();
        }

        ~aaPrimaryHoldsTranslationCommand()
        {
            aaVisLogger.LogDisposeError(this.GetType());
        }

        public override void Dispose()
        {
            if (m_snapshot != null)
            {
                m_snapshot.Dispose();
                m_snapshot = null;
            }
            m_graphicElement = null;
            m_localeManager = null;
            base.Dispose();
        }

        private aaLocalizedElementList TakeSnapshot()
        {
            // A missing locale manager or entry gives a null snapshot, and Do then skips the
            // merge.
            if (m_localeManager == null || !m_localeManager.Contains(m_graphicElement.ElementID))
            {
                return null;
            }
            aaLocalizedElementList list = new aaLocalizedElementList();
            list.Add(m_localeManager[m_graphicElement.ElementID].Clone() as aaLocalizedElement);
            return list;
        }

        public override bool Do(aaUndoManager pUndoManager)
        {
            if (m_graphicElement == null || m_localeManager == null)
            {
                return true;
            }

            // The state before the merge is captured first; it becomes the reverse unit's
            // snapshot, so running the reverse restores it.
            aaLocalizedElementList current = TakeSnapshot();
            if (m_snapshot != null && current != null)
            {
                aaLocalizedElementLocale locale = m_localeManager[m_graphicElement.ElementID][m_lcid];
                if (locale != null)
                {
                    // A live entry lacking this locale skips the merge, but the snapshot is still
                    // released and the refresh below still runs.
                    locale.MergeFontTranslations(m_snapshot[0][m_lcid]);
                }
                m_snapshot.Clear();
                m_snapshot.Dispose();
                m_snapshot = null;
                // The element is redisplayed only for the locale currently shown and only when
                // refreshElement was set.
                if (m_refreshElement && m_lcid == m_localeManager.CurrentLCID)
                {
                    m_localeManager.TranslationsToElement(m_lcid, m_graphicElement.ElementID);
                }
            }

            // The reverse's constructor snapshots the merged state, which is discarded for the
            // pre-merge state held in current.
            aaPrimaryHoldsTranslationCommand reverse = new aaPrimaryHoldsTranslationCommand(m_graphicElement, m_lcid,
                m_primaryHoldsTranslation, m_refreshElement, m_description);
            if (reverse.m_snapshot != null)
            {
                reverse.m_snapshot.Dispose();
            }
            reverse.m_snapshot = current;
            // A reverse that no manager accepts is disposed here, which also disposes current.
            if (pUndoManager == null || !pUndoManager.Add(reverse))
            {
                reverse.Dispose();
            }
            return true;
        }
    }
}
