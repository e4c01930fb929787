using System;

namespace ElleLix.Visualization.GraphicLibrary
{
    public abstract partial class aaGraphicContainer
    {
        /// <summary>
        /// What pasting animations did to one target element: its animations before and the ones
        /// that were pasted onto it (kept so the paste can be undone).
        /// </summary>
        public struct PasteAnimationsResultStruct
        {
            public aaGraphicElement Element;
            public aaAnimationType AnimationsBeforePasting;
            public int NumAnimationsBeforePasting;
            public aaAnimationType AnimationsPasted;
            public int NumAnimationsPasted;
        }

        /// <summary>
        /// The container's font: its own, or the enclosing container's when it uses its parent's
        /// font. Setting it takes over the font and disposes the previous one.
        /// </summary>
        public override aaFont Font
        {
            get
            {
                if (!m_useParentFont || m_font != null && m_owningContainer == null && m_container == null)
                    return m_font;
                if (m_owningContainer != null && !ReferenceEquals(m_owningContainer, this))
                    return m_owningContainer.Font;
                if (m_container != null && !ReferenceEquals(m_container, this))
                    return m_container.Font;
                return m_font;
            }
            set
            {
                if ((object)value == (object)m_font)
                    return;
                if (m_font != null)
                    m_font.Dispose();
                m_font = value;
                if (value != null)
                    m_useParentFont = false;
            }
        }

        /// <summary>A child changed size or place: the cached child bounds are rebuilt on next use, up the chain.</summary>
        internal override void OnChildElementDimensionChanged()
        {
            m_childBoundsDirty = true;
            m_childVisualBoundsDirty = true;
            if (m_owningContainer != null && !ReferenceEquals(m_owningContainer, this))
                m_owningContainer.OnChildElementDimensionChanged();
        }
    }
}
