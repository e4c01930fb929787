namespace ElleLix.Visualization.GraphicLibrary
{
    using System.Drawing;

    /// <summary>
    /// A container that sits inside a graphic as one element (group, path, embedded symbol). Its
    /// children keep their layout relative to it through the location-size transform m_lst, and it
    /// can be shown as one icon-like unit (TreatAsIcon).
    /// </summary>
    public abstract class aaEmbeddedContainerElement : aaGraphicContainer
    {
        /// <summary>Location-size transform from the children's original bounds to the current ones.</summary>
        internal aaMatrix m_lst;
        /// <summary>The children's bounds when the container was made or loaded.</summary>
        internal aaRectangleStruct m_childBaseBounds;
        /// <summary>The location-size transform the children had before the last resize.</summary>
        internal aaMatrix m_previousLST;
        protected bool m_treatAsIcon;
        internal bool m_suspendTreatAsIconUpdates;

        protected aaEmbeddedContainerElement()
        {
        }

        /// <summary>
        /// Adds a child at the given index of this container. The embedded index is the place the
        /// child takes in the enclosing graphic's order; this container keeps its own order only.
        /// </summary>
        public virtual void AddGraphicElement(aaGraphicElement graphicElement, int mainZorderIndex, int embeddedZorderIndex, bool bLoading)
        {
            if (graphicElement == null)
                return;
            int index = mainZorderIndex < 0 || mainZorderIndex > m_graphicElementList.Count ? m_graphicElementList.Count : mainZorderIndex;
            AddGraphicElement(graphicElement, index, bLoading);
        }

        /// <summary>When true the children act as one unit: the container's styles and mouse handling apply to all of them.</summary>
        public virtual bool TreatAsIcon
        {
            get { return m_treatAsIcon; }
            set { m_treatAsIcon = value; }
        }

        /// <summary>The rotate-flip transform that this container passes on to its children.</summary>
        internal virtual aaMatrix GetRFT()
        {
            return m_rft;
        }

        /// <summary>An embedded symbol among the children changed size; the bounds are recalculated.</summary>
        internal virtual void OnChildEmbeddedSymbolSizeChanged()
        {
            OnChildElementDimensionChanged();
        }

        /// <summary>The children's bounds when the container was made or loaded.</summary>
        public aaRectangleStruct ChildBaseBounds
        {
            get { return m_childBaseBounds; }
        }

        /// <summary>Writes this container's own element data (not its children), as LoadEmbeddedContainerElement reads it.</summary>
        internal void SaveEmbeddedContainerElement(System.IO.BinaryWriter w)
        {
            SaveCommonProperties(w);
            SaveExtendedProperties(w);
        }

        internal void LoadEmbeddedContainerElement(System.IO.BinaryReader r, uint graphicVersion)
        {
            LoadCommonProperties(r, graphicVersion);
            LoadExtendedProperties(r, graphicVersion);
        }

        internal void LayoutDockedControls()
        {
            aaLayoutEngine.LayoutDockedControls(this);
        }

        internal void LayoutAnchoredControls()
        {
            aaLayoutEngine.LayoutAnchoredControls(this);
        }

        /// <summary>An embedded container has no background of its own; its children draw everything.</summary>
        public override void DrawBackground(Graphics g)
        {
        }

        public override void Dispose()
        {
            if (m_lst != null)
            {
                m_lst.Dispose();
                m_lst = null;
            }
            if (m_previousLST != null)
            {
                m_previousLST.Dispose();
                m_previousLST = null;
            }
            base.Dispose();
        }
    }
}
