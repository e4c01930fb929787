/*
 * Groups graphic elements taken from one container together with that container, keyed in a
 * SortedList by each element's index in it, so they can be walked in ascending index order.
 * Dispose disposes and drops the held elements but leaves the container itself untouched.
 */
using System;
using System.Collections.Generic;

namespace ElleLix.Visualization.GraphicLibrary
{
    internal class aaContainerObject
    {
        aaGraphicContainer m_container;
        /// <summary>
        /// The key is the element's index in Container; SortedList.Add throws on a repeated key, so
        /// each index can be held only once.
        /// </summary>
        SortedList<int, aaGraphicElement> m_zOderSortedGraphicList;        

        internal aaContainerObject()
        {
            m_zOderSortedGraphicList = new SortedList<int, aaGraphicElement>();
        }

        public void Dispose()
        {
            if (m_zOderSortedGraphicList != null)
            {
                for (int i = 0; i < m_zOderSortedGraphicList.Count; i++)
			    {
                    aaGraphicElement element = m_zOderSortedGraphicList.Values[i];
                    if (element != null)
                    {
                        element.Dispose();
                    }
			    }
                m_zOderSortedGraphicList.Clear();
            }
            GC.SuppressFinalize(this);
        }

        public aaGraphicContainer Container
        {
            get
            {
                return m_container;
            }
            set
            {
                m_container = value;
            }
        }
        public SortedList<int, aaGraphicElement> SortedGraphicList
        {
            get
            {
                return m_zOderSortedGraphicList;
            }
        }
    }
}
