using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace ElleLix.Visualization.GraphicLibrary
{
    public abstract partial class aaGraphicContainer : aaGraphicElement, IGraphicContainerClient, IPopupStatusCallback, System.IDisposable
    {
        #region Public Functions and Properites

        /// <summary>
        /// Used to duplicate a selection of graphic elements in the specified collection such as when the CTRL-D keys are hit.
        /// The first selected element is duplicated with no additional offset to this container and others (following the z-order) are offset
        /// from the first duplicated element by the specified distance (defaultOffset).  Embedded client controls will not by duplicated blank and 
        /// not loaded like when the element is actually added to the container.
        /// </summary>
        /// <param name="graphicElementCollection">Collection of ElleLix.GraphicElement objects.</param>
        /// <param name="defaultOffset">When no previous duplication has happened use specified offset for the new element positions.</param>
        /// <returns></returns>
        public aaGraphicElement[] Duplicate(System.Collections.ICollection graphicElementCollection, int defaultOffset, bool noOffset)
        {
            aaGraphicElement[] duplicatedElements = null;

            //Mark the root container as duplicating graphics
            aaSymbolDisplayContainerBase rootSymbolContainer = this.RootContainer as aaSymbolDisplayContainerBase;
            if (rootSymbolContainer != null)
            {
                // Duplicate load mode is set on the root before any element loads, and the finally
                // block always returns it to Normal.
                rootSymbolContainer.GraphicLoadMode = aaGraphicLoadMode.Duplicate;
            }

            try
            {
                if (graphicElementCollection == null || graphicElementCollection.Count < 1)
                {
                    if (m_GraphicElementCollectionCopyErrorMsg == null)
                    {
                        m_GraphicElementCollectionCopyErrorMsg = aaGraphicLibraryResource.GetString
                            ("GraphicElementCollectionAtLeastOneElementToCopy");
                    }
                    throw new System.ArgumentException(m_GraphicElementCollectionCopyErrorMsg);
                }

                if (DesignMode == aaDesignMode.Off)
                    this.SuspendListChangeEvents();

                aaGraphicElement[] graphicElementsInOrder = GetGraphicElementsInZOrder(graphicElementCollection);

                // The result array is sized by the input count. A slot stays null when
                // CreateGraphicElement returns null for that element's type.
                duplicatedElements = new aaGraphicElement[graphicElementCollection.Count];
                int i = 0;

                bool cloneOperation = true;
                // check if this is a repeat copy-clone op
                // this sub is called repeatedly during copy-clone
                // we will store the original and copy and rescue the offset
                if (m_duplicateListCopy != null && graphicElementsInOrder != null
                    && m_duplicateListCopy.Length == graphicElementsInOrder.Length)
                {
                    // this may be a repeat copy-clone op
                    // validate...
                    foreach (aaGraphicElement ge in graphicElementsInOrder)
                    {
                        if (m_duplicateListCopy[i] != ge)
                        {
                            cloneOperation = false;
                            break;
                        }
                        i++;
                    }
                }
                else
                    cloneOperation = false;

                System.Drawing.PointF newLocation =
                    new System.Drawing.PointF((float)defaultOffset, (float)defaultOffset);
                // On a repeated duplicate, the offset is the distance the user moved the last copy
                // away from its original, so each new copy keeps that step. For example, an
                // original at (100,100) whose copy was dragged to (130,120) gives an offset of
                // (30,20), so the next copy lands at (160,140). Otherwise both axes use
                // defaultOffset.
                if (cloneOperation && m_duplicateListOriginal != null)
                {
                    newLocation.X = graphicElementsInOrder[0].Location.X - m_duplicateListOriginal[0].Location.X;
                    newLocation.Y = graphicElementsInOrder[0].Location.Y - m_duplicateListOriginal[0].Location.Y;
                }

                // store the pair
                i = 0;
                // The pair arrays are rebuilt on every call, so only the most recent duplication
                // can be recognised as a repeat.
                m_duplicateListCopy = null;
                m_duplicateListCopy = new aaGraphicElement[graphicElementsInOrder.Length];
                m_duplicateListOriginal = new aaGraphicElement[graphicElementsInOrder.Length];


                aaLocaleManager localeManager = this.LocaleManager;
                List<aaGraphicElement> clonedElements = new List<aaGraphicElement>();
                List<aaGraphicElement> clonedChildElements = new List<aaGraphicElement>();
                this.SuspendLayout();

                foreach (aaGraphicElement aage in graphicElementsInOrder)
                {

                    // A null entry here also covers elements that are not in this container,
                    // because the z-order array has trailing null slots for them. The exception
                    // then aborts the rest of the duplication.
                    if (aage == null)
                    {
                        if (m_GraphicElementCollectionNullErrorMsg == null)
                        {
                            m_GraphicElementCollectionNullErrorMsg = aaGraphicLibraryResource.GetString
                                ("GraphicElementCollectionsNullsNotAllowed");
                        }
                        throw new System.ArgumentException(m_GraphicElementCollectionNullErrorMsg);
                    }

                    //create a memory stream
                    using (MemoryStream ms = new MemoryStream())
                    {
                        //get children, add to list
                        aage.GetElements(clonedElements);
                        
                        //save the graphic element to memory
                        BinaryWriter writer = new BinaryWriter(ms);

                        // The element is serialised and read back into a new instance of the same
                        // type, which gives a copy independent of the source.
                        aage.Save(writer, true);
                       
                        //create new element of the same type
                        aaGraphicElement newElement = this.CreateGraphicElement(aage.Type);

                        if (newElement != null)
                        {
                            if (newElement is aaEmbeddedClientControl)
                            {
                                // A duplicated client control takes its name from the source
                                // control's display name, while other types are named after their
                                // class.
                                newElement.Name = this.CreateName(((aaEmbeddedClientControl)aage).ControlDisplayName);
                            }
                            else
                            {
                                newElement.Name = this.CreateName(newElement.GetType());
                            }
                            // store actual name allotment for elements that can be renamed
                            string savedName = newElement.Name;

                            //We are cloning here so we need to mark the element as one that is just being cloned.  This is being done 
                            //so since in ACE and animation may get duplicated and if the same animation is also part of other graphics 
                            //as well it gets locked in ACE.
                            newElement.IsCloning = true;
                            // position stream to load the element's state properties
                            ms.Position = 0;
                            // initialize the new element with old state properties from memory
                            using (BinaryReader br = new BinaryReader(ms))
                            {
                                // Load replaces the element state, including the name assigned
                                // above. NameWithoutRename then restores the freshly allotted
                                // name.
                                newElement.Load(br);
                            }

                            // put back saved name
                            newElement.NameWithoutRename = savedName;

                            //A new element now has an new name during duplications.  This name could be the old elements name 
                            //IF this element was part of an aaGraphicContainer that has multiple aaGraphicContainer parents will 
                            // give us a non-unique name so we have to call this method to make sure 
                            //the name is unique for an element of this type within the parent list.
                            this.AddGraphicElement(newElement, this.m_graphicElementList.Count, false);

                            newElement.IsCloning = false;
                            //make sure duplicate goes to the array
                            duplicatedElements[i] = newElement;

                            // store the pair for later 
                            m_duplicateListOriginal[i] = aage;
                            m_duplicateListCopy[i] = newElement;
                            newElement.GetElements(clonedChildElements);

                            i++;

                            //unlock and adjust position
                            newElement.Locked = false;
                            //dock setting of pasting element should be the default one. 
                            //if we don't set dock setting to default, when we translate 
                            //docked element. the function will set the dock setting. 
                            newElement.ResetDockSettings();

                            // With noOffset the copy stays exactly on top of its source.
                            if (!noOffset)
                            {
                                //offset based on what we calculated above
                                newElement.OffsetLocation(newLocation);
                            }

                            if (newElement is aaEmbeddedSymbol)
                            {
                                aaEmbeddedSymbol eSymbol = newElement as aaEmbeddedSymbol;

                                if (eSymbol != null)
                                {
                                    eSymbol.SwitchEmbeddedSymbolLocale(this.LocaleID);
                                }
                            }
                            if (newElement is aaStatus)
                            {
                                // Failures while refreshing a status element's list or its name
                                // subscription are ignored, so they do not abort the duplication.
                                try
                                {
                                    aaStatus status = newElement as aaStatus;
                                    if (status != null)
                                    {
                                        status.UpdateElementsList();
                                        status.SubscribeToNameChange();
                                    }
                                }
                                catch
                                {

                                }
                            }
                        }
                        // Manage Memory Stream
                        if (writer != null)
                        {
                            // Closing the writer also closes the memory stream, which the
                            // BinaryReader has already closed after Load.
                            writer.Close();
                            writer = null;
                        }
                    }
                    // Retain the locales
                    if (localeManager != null)
                    {
                        // Locales are copied element by element, from the source elements and
                        // their children to the clone and its children. The lists are cleared
                        // after each element so the pairs stay aligned.
                        localeManager.Copy(clonedElements, clonedChildElements);
                    }
                    clonedElements.Clear();
                    clonedChildElements.Clear();
                }
                clonedElements = null;
                clonedChildElements = null;
            }
            finally
            {
                // Layout is always resumed and the load mode is always reset, even when an
                // argument exception is thrown part-way through.
                this.ResumeLayout(true); 
                if (DesignMode == aaDesignMode.Off)
                {
                    //Enable suspended list change events.
                    this.ResumeListChangeEvents(true);
                }
                
                //Retore graphic load mode as we are done duplicating the graphics
                if (rootSymbolContainer != null)
                {
                    rootSymbolContainer.GraphicLoadMode = aaGraphicLoadMode.Normal;
                }
            }

            return duplicatedElements;
        }

        /// <summary>
        /// Get all graphic elements on the right of the primary element given 
        /// e.g. A, x, B, C, Right will Return (x,B,C)
        /// </summary>
        /// <param name="graphicElementCollection"></param>
        /// <param name="primaryElement"></param>
        /// <returns></returns>
        protected aaGraphicElement[] GetGraphicElementsRightofPrimary(System.Collections.ICollection graphicElementCollection, aaGraphicElement primaryElement)
        {
            //Remove the preceding graphics 
            System.Collections.ICollection graphicsCollection = null;
            System.Collections.ArrayList elementList = new System.Collections.ArrayList();
            foreach (object element in graphicElementCollection)
            {
                // Elements at the same X as the primary element count as being to its right. Every
                // element in the collection is cast, so it must be an aaGraphicElement.
                if (!(element as aaGraphicElement).Equals(primaryElement) 
                    && (element as aaGraphicElement).m_boundingRect.X >= primaryElement.m_boundingRect.X)
                {
                    elementList.Insert(0, element);
                }
            }
            //Add the primary element
            elementList.Insert(0, primaryElement);

            //Sort it into the horizontal order
            graphicsCollection = elementList.ToArray(); 
            return GetGraphicElementsInHorizontalOrder(graphicsCollection);
        }

        /// <summary>
        /// Get all graphic elements on the left of the primary element given 
        /// e.g. A, x, B, C, Left will Return (x,B,C)
        /// </summary>
        /// <param name="graphicElementCollection"></param>
        /// <param name="primaryElement"></param>
        /// <returns></returns>
        protected aaGraphicElement[] GetGraphicElementsLeftofPrimary(System.Collections.ICollection graphicElementCollection, aaGraphicElement primaryElement)
        {
            //Remove the succeeding graphics 
            System.Collections.ICollection graphicsCollection = null;
            System.Collections.ArrayList elementList = new System.Collections.ArrayList();
            foreach (object element in graphicElementCollection)
            {
                if (!(element as aaGraphicElement).Equals(primaryElement) 
                    && (element as aaGraphicElement).m_boundingRect.X < primaryElement.m_boundingRect.X)
                {
                    elementList.Insert(0, element);
                }
            }
            //Add the primary element
            elementList.Add(primaryElement);

            //Sort it into the horizontal order
            graphicsCollection = elementList.ToArray(); 
            return GetGraphicElementsInHorizontalOrder(graphicsCollection);
        }

        /// <summary>
        /// Given the collection and primary element
        /// It will return all the items below it
        /// </summary>
        /// <param name="graphicElementCollection"></param>
        /// <param name="primaryElement"></param>
        /// <returns></returns>
        protected aaGraphicElement[] GetGraphicElementsBottomofPrimary(System.Collections.ICollection graphicElementCollection, aaGraphicElement primaryElement)
        {
            //Remove the preceding graphics 
            System.Collections.ICollection graphicsCollection = null;
            System.Collections.ArrayList elementList = new System.Collections.ArrayList();
            foreach (object element in graphicElementCollection)
            {
                if (!(element as aaGraphicElement).Equals(primaryElement) 
                    && (element as aaGraphicElement).m_boundingRect.Y >= primaryElement.m_boundingRect.Y)
                {
                    elementList.Insert(0, element);
                }
            }

            //Add the primary element
            elementList.Insert(0, primaryElement);

            //Sort it into the vertical order
            graphicsCollection = elementList.ToArray(); 
            return GetGraphicElementsInVerticalOrder(graphicsCollection);
        }

        /// <summary>
        /// Given the collection and primary element
        /// It will return all the items above it 
        /// </summary>
        /// <param name="graphicElementCollection"></param>
        /// <param name="primaryElement"></param>
        /// <returns></returns>
        protected aaGraphicElement[] GetGraphicElementsTopofPrimary(System.Collections.ICollection graphicElementCollection, aaGraphicElement primaryElement)
        {
            //Remove the succeeding graphics 
            System.Collections.ICollection graphicsCollection = null;
            System.Collections.ArrayList elementList = new System.Collections.ArrayList();
            foreach (object element in graphicElementCollection)
            {
                if (!(element as aaGraphicElement).Equals(primaryElement) 
                    && (element as aaGraphicElement).m_boundingRect.Y < primaryElement.m_boundingRect.Y)
                {
                    elementList.Insert(0, element);
                }
            }
            //Add the primary element
            elementList.Add(primaryElement);

            //Sort it into the vertical order
            graphicsCollection = elementList.ToArray(); 
            return GetGraphicElementsInVerticalOrder(graphicsCollection);
        }

        private aaGraphicElement GetBiggestBottomGraphicElement(aaGraphicElement[] graphicElementsInOrder)
        {
            Single biggestVal;
            int biggestIndex;
            biggestVal = graphicElementsInOrder[0].BoundingRect.Bottom;
            biggestIndex = 0;
            for (int i = 1; i < graphicElementsInOrder.Length; i++)
            {
                // The <= means that on equal bottoms the later element in the array wins. The
                // array must hold at least one element.
                if (biggestVal <= graphicElementsInOrder[i].BoundingRect.Bottom)
                {
                    biggestVal = graphicElementsInOrder[i].BoundingRect.Bottom;
                    biggestIndex = i;
                }
            }
            return graphicElementsInOrder[biggestIndex];
        }

        private aaGraphicElement GetBiggestRightGraphicElement(aaGraphicElement[] graphicElementsInOrder)
        {
            Single biggestVal;
            int biggestIndex;
            biggestVal = graphicElementsInOrder[0].BoundingRect.Right;
            biggestIndex = 0;
            for (int i = 1; i < graphicElementsInOrder.Length; i++)
            {
                // The <= means that on equal right edges the later element in the array wins. The
                // array must hold at least one element.
                if (biggestVal <= graphicElementsInOrder[i].BoundingRect.Right)
                {
                    biggestVal = graphicElementsInOrder[i].BoundingRect.Right;
                    biggestIndex = i;
                }
            }
            return graphicElementsInOrder[biggestIndex];
        }
       
        /// <summary>
        /// Given a collection of aaGraphicElement objects, return them ordered based on placement from top to bottom.
        /// </summary>
        /// <param name="graphicElementCollection">Collection of aaGraphicElement objects.</param>
        /// <returns>Ordered array of aaGraphicElement objects.</returns>
        protected aaGraphicElement[] GetGraphicElementsInVerticalOrder(System.Collections.ICollection graphicElementCollection)
        {
            // create memory to store new sorted list
            aaGraphicElement[] orderedElements = new aaGraphicElement[graphicElementCollection.Count];

            // loop through all elements in the collection
            float elementY;
            foreach (aaGraphicElement ge in graphicElementCollection)
            {
                elementY = ge.BoundingRect.Y;

                // This is an insertion sort. An element goes before the first entry with a
                // strictly greater Y, so elements with equal Y keep their input order. For
                // example, inputs with Y values 30, 10, 30 produce 10, 30, 30 with the two 30s in
                // their original order.
                for (int j = 0; j < orderedElements.Length; j++)
                {
                    if (orderedElements[j] == null)
                    {
                        // place here
                        orderedElements[j] = ge;
                        break;
                    }
                    else if (elementY < orderedElements[j].BoundingRect.Y)
                    {
                        // shift all elements one position down
                        for (int k = orderedElements.Length - 1; k > j; k--)
                        {
                            orderedElements[k] = orderedElements[k - 1];
                        }
                        //place element here
                        orderedElements[j] = ge;
                        break;
                    }
                }
            } // end foreach
            return orderedElements;
        }

        /// <summary>
        /// Given a collection of aaGraphicElement objects, return them ordered based on placement from left to right.
        /// </summary>
        /// <param name="graphicElementCollection">Collection of aaGraphicElement objects.</param>
        /// <returns>Ordered array of aaGraphicElement objects.</returns>
        protected aaGraphicElement[] GetGraphicElementsInHorizontalOrder(System.Collections.ICollection graphicElementCollection)
        {
            // create memory to store new sorted list
            aaGraphicElement[] orderedElements = new aaGraphicElement[graphicElementCollection.Count];

            // loop through all elements in the collection
            float elementX;
            foreach (aaGraphicElement ge in graphicElementCollection)
            {
                elementX = ge.BoundingRect.X;

                // This is an insertion sort on X. Elements with equal X keep their input order,
                // which the left-of and right-of helpers rely on to place the primary element.
                for (int j = 0; j < orderedElements.Length; j++)
                {
                    if (orderedElements[j] == null)
                    {
                        // place here
                        orderedElements[j] = ge;
                        break;
                    }
                    else if (elementX < orderedElements[j].BoundingRect.X)
                    {
                        // shift all elements one position down
                        for (int k = orderedElements.Length - 1; k > j; k--)
                        {
                            orderedElements[k] = orderedElements[k - 1];
                        }
                        //place element here
                        orderedElements[j] = ge;
                        break;
                    }
                }
            } // end foreach
            return orderedElements;
        }

        /// <summary>
        /// Given a collection of aaGraphicElements, order them by their horizontal centers from left to right,
        /// keeping the primary element first or last among elements with an equal center.
        /// </summary>
        /// <param name="graphicElementCollection">The collection of aaGraphicElement objects.</param>
        /// <param name="primaryElement">The primary element of the selection.</param>
        /// <returns>Ordered array of aaGraphicElement objects.</returns>
        protected aaGraphicElement[] GetGraphicElementCentersInHorizontalOrder(ICollection graphicElementCollection,
            aaGraphicElement primaryElement)
        {
            int i, j;
            int numElements = graphicElementCollection.Count;
            float[] elementCenter = new float[numElements];
            float min;
            int min_index;
            aaGraphicElement[] elementArray = new aaGraphicElement[numElements];
            float tempElementCenter;
            aaGraphicElement tempElement;

            //Order the Geographic Elements based on teh Z Order into an Array
            elementArray = GetAllGraphicElementsInZOrder(this, graphicElementCollection);

            for (i = 0; i < elementArray.Length; i++)
            {
                //Store the center of element in the element center array based on the Graphic order
                elementCenter[i] = elementArray[i].m_boundingRect.X + elementArray[i].BoundingRect.Width/2;
            }

            // Sort it using Selection Sort...
            for (j = 0; j < (numElements - 1); j++)
            {
                min = elementCenter[j];
                min_index = j;

                // find the minimum in the list
                for (i = j + 1; i < numElements; i++)
                {
                    if (elementCenter[i] < min)
                    {
                        min = elementCenter[i];
                        min_index = i;
                    }
                }

                if (min_index != j)
                {
                    tempElementCenter = elementCenter[min_index];
                    tempElement = elementArray[min_index];
                    //Slide the elements by one to the right before you place the minmum element. 
                    //Since we need to locate the position of element to the left, this is needed. 
                    //The Swap and insert changes the element among each other and we don't want that here.  
                    for (i = min_index; i > j; i--)
                    {
                        elementCenter[i] = elementCenter[i - 1];
                        elementArray[i] = elementArray[i - 1];
                    }
                    //Set it in the correct position
                    elementCenter[j] = tempElementCenter;
                    elementArray[j] = tempElement;
                }
            }

            float primaryElementCenterForBottomCase = 0;
            int primaryElementIndex = -1;
            //Get the index of the primary element if it is in the list
            for (int k = 0; k < numElements; k++)
            {
                if (elementArray[k] == primaryElement)
                {
                    primaryElementIndex = k;
                    primaryElementCenterForBottomCase = elementCenter[k];
                    break;
                }
            }

            //Check if the primary element is in the list
            //If the primary edge is lesser then the minimum, move the primary element to the front of the list 
            //as it should be the first 
            //Also take care if there is multiple graphics with smaller position togather 
            if (primaryElementIndex != 0)
            {
                // If the primary element ties with the smallest centre, it is moved to the front
                // of that tied group.
                if (primaryElementCenterForBottomCase == elementCenter[0])
                {
                    //Arrange all the element in the array as the primary item should be the first
                    for (int shift = primaryElementIndex; shift > 0; shift--)
                    {
                        elementArray[shift] = elementArray[shift - 1];
                    }

                    //Move the primary element to the first
                    elementArray[0] = primaryElement;
                    primaryElementIndex = 0;
                }
                else
                {
                    int index = -1;
                    //Get the index of the the primary element's index to be placed exactly below it 
                    //e.g. graphics will bottom values of 10, 20, 40 and primary element at 20, it must be placed after the '20' valued one 
                    //(there may be more than one with  20), not before it 
                    for (int k = 0; k < numElements-1; k++)
                    {
                        if (elementCenter[0] == elementCenter[k+1])
                        {
                            index = k + 1;
                        }
                    }
                    if (index > -1)
                    {
                        aaGraphicElement tempPrimaryElement = elementArray[index];
                        //Arrange all the element in the array as the primary item should be the first
                        for (int shift = index; shift > 0; shift--)
                        {
                            elementArray[shift] = elementArray[shift - 1];
                        }
                        //Move the primary element to the first
                        elementArray[0] = tempPrimaryElement;
                    }

                }
            }

            //Check if the primary element is in the list
            //If the primary edge is bigger then the maximum, move the primary element to the end of the list 
            //as it should be the last
            //The other case is handled by the above 
            if ((primaryElementIndex != (numElements - 1)))
            {
                // If the primary element ties with the largest centre, it is moved to the end of
                // the array.
                if (primaryElementCenterForBottomCase == elementCenter[numElements - 1])
                {
                    //Arrange all the element in the array as the primary item should be the last
                    for (int shift = primaryElementIndex; shift < (numElements - 1); shift++)
                    {
                        elementArray[shift] = elementArray[shift + 1];
                    }
                    //Move the primary element to the last
                    elementArray[numElements - 1] = primaryElement;
                }
            }

            return elementArray;
        }

        /// <summary>
        /// Given a collection of aaGraphicElements, order them by their vertical centers from top to bottom,
        /// keeping the primary element first or last among elements with an equal center.
        /// </summary>
        /// <param name="graphicElementCollection">The collection of aaGraphicElement objects.</param>
        /// <param name="primaryElement">The primary element of the selection.</param>
        /// <returns>Ordered array of aaGraphicElement objects.</returns>
        protected aaGraphicElement[] GetGraphicElementCentersInVerticalOrder(ICollection graphicElementCollection,
            aaGraphicElement primaryElement)
        {
            int i, j;
            int numElements = graphicElementCollection.Count;
            float[] elementCenter = new float[numElements];
            float min;
            int min_index;
            aaGraphicElement[] elementArray = new aaGraphicElement[numElements];
            float tempElementCenter;
            aaGraphicElement tempElement;

            //Order the Geographic Elements based on teh Z Order into an Array
            elementArray = GetAllGraphicElementsInZOrder(this, graphicElementCollection);

            for (i = 0; i < elementArray.Length; i++)
            {
                //Store the center of element in the element center array based on the Graphic order
                elementCenter[i] = elementArray[i].m_boundingRect.Y + elementArray[i].BoundingRect.Height/2;

            }

            // Sort it using Selection Sort...
            for (j = 0; j < (numElements - 1); j++)
            {
                min = elementCenter[j];
                min_index = j;

                // find the minimum in the list
                for (i = j + 1; i < numElements; i++)
                {
                    if (elementCenter[i] < min)
                    {
                        min = elementCenter[i];
                        min_index = i;
                    }
                }

                if (min_index != j)
                {
                    tempElementCenter = elementCenter[min_index];
                    tempElement = elementArray[min_index];
                    //Slide the elements by one to the right before you place the minmum element. 
                    //Since we need to locate the position of element to the left, this is needed. 
                    //The Swap and insert changes the element among each other and we don't want that here.  
                    for (i = min_index; i > j; i--)
                    {
                        elementCenter[i] = elementCenter[i - 1];
                        elementArray[i] = elementArray[i - 1];
                    }
                    //Set it in the correct position
                    elementCenter[j] = tempElementCenter;
                    elementArray[j] = tempElement;
                }
            }


            float primaryElementCenterForBottomCase = 0;
            int primaryElementIndex = -1;
            //Get the index of the primary element if it is in the list
            for (int k = 0; k < numElements; k++)
            {
                if (elementArray[k] == primaryElement)
                {
                    primaryElementIndex = k;
                    primaryElementCenterForBottomCase = elementCenter[k];
                    break;
                }
            }

            //Check if the primary element is in the list
            //If the primary edge is lesser then the minimum, move the primary element to the front of the list 
            //as it should be the first 
            //Also take care if there is multiple graphics with smaller position togather 
            if (primaryElementIndex != 0)
            {
                // If the primary element ties with the smallest centre, it is moved to the front.
                if (primaryElementCenterForBottomCase == elementCenter[0])
                {
                    //Arrange all the element in the array as the primary item should be the first
                    for (int shift = primaryElementIndex; shift > 0; shift--)
                    {
                        elementArray[shift] = elementArray[shift-1];
                    }

                    //Move the primary element to the first
                    elementArray[0] = primaryElement;
                    primaryElementIndex = 0;
                }
                else
                {
                    int index = -1;
                    //Get the index of the the primary element's index to be placed exactly below it 
                    //e.g. graphics will bottom values of 10, 20, 40 and primary element at 20, it must be placed after the '20' valued one 
                    //(there may be more than one with  20), not before it 
                    for (int k = 0; k < numElements-1; k++)
                    {
                        if (elementCenter[0] == elementCenter[k+1])
                        {
                            index = k + 1;
                        }
                    }
                    if (index > -1)
                    {
                        aaGraphicElement tempPrimaryElement = elementArray[index];
                        //Arrange all the element in the array as the primary item should be the first
                        for (int shift = index; shift > 0; shift--)
                        {
                            elementArray[shift] = elementArray[shift - 1];
                        }
                        //Move the primary element to the first
                        elementArray[0] = tempPrimaryElement;
                    }

                }
            }

            //Check if the primary element is in the list
            //If the primary edge is bigger then the maximum, move the primary element to the end of the list 
            //as it should be the last
            //The other case is handled by the above 
            if ((primaryElementIndex != (numElements - 1)))
            {
                // If the primary element ties with the largest centre, it is moved to the end.
                if (primaryElementCenterForBottomCase == elementCenter[numElements - 1])
                {
                    //Arrange all the element in the array as the primary item should be the last
                    for (int shift = primaryElementIndex; shift < (numElements - 1); shift++)
                    {
                        elementArray[shift] = elementArray[shift + 1];
                    }
                    //Move the primary element to the last
                    elementArray[numElements - 1] = primaryElement;
                }
            }

            return elementArray;
        }

        /// <summary>
        /// Given a collection of aaGraphicElement objects, return them ordered based on z-order index.
        /// </summary>
        /// <param name="graphicElementCollection">Collection of aaGraphicElement objects.</param>
        /// <returns>Ordered array of aaGraphicElement objects.</returns>
        public aaGraphicElement[] GetGraphicElementsInZOrder(ICollection graphicElementCollection)
        {
            aaGraphicElement[] returnVal = null;

            if (graphicElementCollection != null && graphicElementCollection.Count > 0)
            {
                SortedList tempSortedList = new SortedList();

                int elementPlace;
                foreach (aaGraphicElement ge in graphicElementCollection)
                {
                    // The key is the element's index in this container's own list. Elements from
                    // other containers or nested groups are skipped, and the index is unique, so
                    // SortedList.Add cannot see duplicate keys.
                    elementPlace = this.m_graphicElementList.IndexOf(ge);
                    if (elementPlace >= 0)
                    {
                        tempSortedList.Add(elementPlace, ge);
                    }
                }

                if (tempSortedList.Count > 0)
                {
                    // The array has the input collection's length, not the number of elements
                    // found. Slots past the found elements stay null, and the method returns null
                    // when none are found.
                    returnVal = new aaGraphicElement[graphicElementCollection.Count];
                    tempSortedList.Values.CopyTo(returnVal, 0);
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Given a collection of aaGraphicElement objects, return them ordered based on z-order index made up of all elements
        /// from rootcontainer.
        /// </summary>
        /// <param name="rootContainer">Root Container of Graphics.</param>
        /// <param name="graphicElementCollection">Collection of aaGraphicElement objects.</param>
        /// <returns>Ordered array of aaGraphicElement objects from root container.</returns>
        public aaGraphicElement[] GetAllGraphicElementsInZOrder(aaGraphicContainer rootContainer, ICollection graphicElementCollection)
        {
            aaGraphicElement[] returnVal = null;
            try
            {
                System.Collections.ArrayList allElements = new ArrayList();

                rootContainer.GetAllGraphicElements(rootContainer, allElements);

                if (graphicElementCollection != null && graphicElementCollection.Count > 0)
                {
                    SortedList tempSortedList = new SortedList();

                    int elementPlace;
                    foreach (aaGraphicElement ge in graphicElementCollection)
                    {
                        // Indices come from a depth-first flattening of the root, so a container
                        // comes before its children and nested elements can be ordered too.
                        elementPlace = allElements.IndexOf(ge);
                        if (elementPlace >= 0)
                        {
                            tempSortedList.Add(elementPlace, ge);
                        }
                    }

                    if (tempSortedList != null && tempSortedList.Count > 0)
                    {
                        // Unlike GetGraphicElementsInZOrder, this array holds only the elements
                        // found, with no null slots.
                        returnVal = new aaGraphicElement[tempSortedList.Count];
                        tempSortedList.Values.CopyTo(returnVal, 0);
                    }
                }
            }
            catch
            {
            }

            return returnVal;
        }
        #endregion

        #region Protected Functions and Properites

        /// <summary>
        /// Get all the Graphics elements for a given container recursively
        /// </summary>
        /// <param name="container"></param>
        /// <param name="graphicElements"></param>
        protected void GetAllGraphicElements(aaGraphicContainer container, System.Collections.ArrayList graphicElements)
        {
            ArrayList allElementList = new ArrayList();

            // The count comes from container but the items are read from this list. Both callers
            // pass the instance itself as container.
            for (int i = 0, cnt = container.m_graphicElementList.Count; i < cnt; i++)
            {
                allElementList.Add(this.m_graphicElementList[i]);
                if (this.m_graphicElementList[i] is aaGraphicContainer)
                {
                    aaGraphicContainer gc = this.m_graphicElementList[i] as aaGraphicContainer;
                    gc.GetAllGraphicElements(gc, allElementList);
                }
            }
            graphicElements.AddRange(allElementList);
            allElementList.Clear();
            allElementList = null;
        }

        #endregion

        #region Class Specific Functions and Properites

        /// <summary>
        /// Copies the entire set of graphic elements in this container to a byte array hat can be put on the clipboard.  
        /// This byte array can be put back into a container by calling AddFromClipboard.
        /// </summary>
        /// <returns><see cref="System.Array"/> of byte</returns>
        public byte[] CopyToClipboard()
        {
            return (this.CopyToClipboard(this.m_graphicElementList));
        }

        /// <summary>
        /// Copies a selection of graphic elements in the specified collection to a byte array hat can be put on the clipboard.  
        /// This byte array can be put back into a container by calling AddFromClipboard.
        /// </summary>
        /// <param name="graphicElementCollection">Collection of ElleLix.GraphicElement objects.</param>
        /// <returns><see cref="System.Array"/>of byte></returns>
        public byte[] CopyToClipboard(System.Collections.ICollection graphicElementCollection)
        {
            if (graphicElementCollection == null || graphicElementCollection.Count < 1)
            {
                if (m_GraphicElementCollectionCopyErrorMsg == null)
                {
                    m_GraphicElementCollectionCopyErrorMsg = aaGraphicLibraryResource.GetString
                        ("GraphicElementCollectionAtLeastOneElementToCopy");
                }
                throw new System.ArgumentException(m_GraphicElementCollectionCopyErrorMsg);
            }

            byte[] retVal = null;
            BinaryWriter bw = null;

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    bw = new BinaryWriter(ms);

                    if (bw == null)
                    {
                        return null;
                    }
                    // Prepare collection of locales used.
                    aaLocaleManager localeManager = LocaleManager;
                    if (localeManager != null)
                    {
                        // Current translations are pushed into the locale data first, so the saved
                        // localized records match what is being copied.
                        localeManager.ElementsToTranslations(localeManager.CurrentLCID, graphicElementCollection);
                    }
                    bool useLocaleManager = localeManager != null && localeManager.Locales.Count > 0;

                    // The primary LCID is always written first so the reader can treat the first
                    // LCID as primary. The remaining LCIDs only advance the stream on paste.
                    if (useLocaleManager)
                    {
                        // Locale count, then the primary LCID followed by the other LCIDs.
                        bw.Write(localeManager.Locales.Count);
                        bw.Write(localeManager.PrimaryLCID);
                        foreach (int loc in localeManager.Locales)
                        {
                            if (loc != localeManager.PrimaryLCID)
                            {
                                bw.Write(loc);
                            }
                        }
                    }
                    else
                    {
                        // Single locale, use primary LCID or the default.
                        bw.Write(1);
                        if (localeManager != null)
                        {
                            bw.Write(localeManager.PrimaryLCID);
                        }
                        else
                        {
                            // Without a locale manager, 1033 is written as the only and primary
                            // locale so the paste side can still read the header.
                            bw.Write(1033);
                        }
                    }

                    // The count is written before the elements are put in z-order and filtered.
                    bw.Write(graphicElementCollection.Count);

                    aaGraphicElement[] graphicElementsInOrder = GetGraphicElementsInZOrder(graphicElementCollection);

                    if (graphicElementsInOrder != null)
                    {
                        foreach (aaGraphicElement aage in graphicElementsInOrder)
                        {
                            if (aage == null)
                            {
                                if (m_GraphicElementCollectionNullErrorMsg == null)
                                {
                                    m_GraphicElementCollectionNullErrorMsg = aaGraphicLibraryResource.GetString
                                        ("GraphicElementCollectionsNullsNotAllowed");
                                }
                                throw new System.ArgumentException(m_GraphicElementCollectionNullErrorMsg);
                            }

                            //Write out GraphicElement type
                            bw.Write((byte)aage.Type);

                            Stream stream = bw.BaseStream;
                            // The size field is written as zero first and patched after the record
                            // is complete. The size includes the 4-byte field itself, which is
                            // what the paste side expects when it adds the size to the field's
                            // start position.
                            long OuterObjectStartPos = bw.BaseStream.Position;
                            bw.Write((uint)0);

                            if (aage.Type == aaGraphicElementType.EmbeddedSymbol)
                            {
                                // Embedded symbols write their reference and location ahead of the
                                // element data, so the paste side can reject them before creating
                                // anything.
                                bw.Write(((aaEmbeddedSymbol)aage).SymbolReference);
                                bw.Write((Byte)((aaEmbeddedSymbol)aage).SymbolLocation);
                            }
                            aage.Save(bw, true);

                            // Preserve localized strings
                            if (useLocaleManager)
                            {
                                bw.Write(true);

                                List<aaGraphicElement> localizableElements = new List<aaGraphicElement>();
                                aage.GetElements(localizableElements);
                                bw.Write(localizableElements.Count);
                                foreach (aaGraphicElement element in localizableElements)
                                {
                                    aaLocaleManager aaElemLocaleMgr = element.LocaleManager;
                                    aaLocalizedElement aaLocElem = aaElemLocaleMgr[element.ElementID];
                                    if (aaLocElem == null)
                                    {
                                        bw.Write(false);
                                    }
                                    else
                                    {
                                        bw.Write(true);
                                        aaLocElem.SynchronizeLocale();
                                        aaLocElem.Save(bw, 0);
                                    }
                                }
                            }
                            else
                            {
                                bw.Write(false);
                            }

                            long OuterObjectEndPos = stream.Position;

                            long OuterObjectSize = stream.Position - OuterObjectStartPos;

                            // Patching needs a seekable stream. A MemoryStream is always seekable,
                            // so the size is always filled in here. The position is then restored
                            // so the next record is appended after this one.
                            if (stream.CanSeek == true)
                            {
                                stream.Position = OuterObjectStartPos;
                                bw.Write(Convert.ToUInt32(OuterObjectSize));
                                stream.Position = OuterObjectEndPos;
                            }
                        }
                    }
                    // Clipboard layout: locale count, primary LCID, the other LCIDs, element
                    // count, then one record per element in z-order. A record holds the type byte,
                    // the size, the symbol reference and location for embedded symbols, the
                    // element data, a localized flag, and, when that flag is true, a count
                    // followed by a flag and data for each localizable element.
                    retVal = ms.ToArray();
                }
            }
            finally
            {
                if (bw != null)
                {
                    bw.Close();
                    bw = null;
                }

            }

            return retVal;
        }

        [System.ComponentModel.BrowsableAttribute(false)]
        public aaGraphicContainer.aaPasteFromClipboardResponse PasteFromClipboardResponse
        {
            get
            {
                return this.m_PasteFromClipboardResponse;
            }
            set
            {
                this.m_PasteFromClipboardResponse = value;
            }
        }

        /// <summary>
        /// Given a location and a <see cref="System.Array"/> of byte copied from the container using CopyToClipboard,
        /// paste a selection of graphic elements at the specified location.  Pasted graphic elements will be appended to the end of the graphic element collection.
        /// </summary>
        /// <param name="pastePosition">Position where pasted selection will go.</param>
        /// <param name="clipboardGraphicElements">Collection of ElleLix.GraphicElement objects that have been prepared for use by this call.</param>
        /// <param name="pasteState">Indicates the overall status of the paste operation.</param>
        /// <param name="pasteErrorMsg">Represents individual errors that may have occurred during the paste operation for individual elements in the collection.</param>
        /// <returns>The newly created graphic elements.</returns>
        public System.Collections.ICollection PasteFromClipboard(System.Drawing.PointF pastePosition,
            byte[] clipboardGraphicElements,
            out aaPasteState pasteState, out string pasteErrorMsg)
        {
            pasteState = aaPasteState.AllElementsWerePasted;
            pasteErrorMsg = String.Empty;

            if (clipboardGraphicElements == null)
            {
                if (m_GraphicElementClipBoardNotNullErrorMsg == null)
                {
                    m_GraphicElementClipBoardNotNullErrorMsg = aaGraphicLibraryResource.GetString
                        ("GraphicElementClipboardNotNull");
                }
                throw new System.ArgumentException(m_GraphicElementClipBoardNotNullErrorMsg);
            }

            // List change events are suspended only outside design mode, and are resumed under the
            // same condition in the finally block.
            if (this.DesignMode == aaDesignMode.Off)
            {
                //Now ready to suspend list change events and wait until all the elements 
                //have been added before resuming them.
                this.SuspendListChangeEvents();
            }

            // determines how the graphic is preserved in root symbol.
            // on clipboard, the object id is preserve the same. but when it paste to a symbol
            // it shouldn't be the same. The root symbol paused the number of embedded object it has
            // when the symbol saved.
            aaSymbolDisplayContainerBase rootSymbolContainer = this.RootContainer as aaSymbolDisplayContainerBase;
            if (rootSymbolContainer != null)
            {
                // The root symbol is told this is a paste so that embedded object ids are not
                // preserved as they were on the clipboard. The finally block always restores
                // Normal.
                rootSymbolContainer.GraphicLoadMode = aaGraphicLoadMode.Paste;
            }

            ArrayList newElements = new ArrayList();
            BinaryReader br = null;

            try
            {
                aaLocaleManager localeManager = LocaleManager;
                using (MemoryStream ms = new MemoryStream(clipboardGraphicElements))
                {
                    br = new BinaryReader(ms);

                    // If this container is deployed, then pasted elements should not be embeded symbols, so
                    // clear the owning object link.  All pasted elements are stand-alone
                    bool previewAtRuntime = OwningObjectTagname == null || OwningObjectTagname == string.Empty;

                    // Get Locales
                    int localeCount = br.ReadInt32();
                    List<int> locales = new List<int>();
                    int primaryLcid = 1033;
                    if(localeManager != null)
                    {
                        for (int loc = 0; loc < localeManager.LocaleCount; loc++)
                        {
                            locales.Add(localeManager.Locales[loc]);
                        }
                        primaryLcid = localeManager.PrimaryLCID;
                    }
                    // Only the first LCID is used, as the source primary locale. The rest are read
                    // just to reach the element count. The locales actually kept come from this
                    // container's own locale manager.
                    for (int i = 0; i < localeCount; i++)
                    {
                        int loc = br.ReadInt32();
                        if (i == 0)
                        {
                            primaryLcid = loc;
                        }
                    }

                    int elementCount = br.ReadInt32();

                    //To help find the upper left before the offset is applied.
                    float topMost = -1;
                    float leftMost = -1;

                    this.SuspendLayout();
                    //Foreach item on the clipboard reconstitute the sink element.
                    for (int i = 0; i < elementCount; i++)
                    {
                        //Create the proper object type using aaGraphicElementType enum
                        aaGraphicElementType elementType = (aaGraphicElementType)br.ReadByte();

                        Stream stream = br.BaseStream;
                        long OuterObjectStartPos = stream.Position;
                        // Each clipboard record starts with its type byte, then a uint size. The
                        // size is counted from the start of the size field to the end of the
                        // record. OuterObjectEndPos lets a rejected embedded symbol be skipped
                        // without parsing it. For example, a size field at position 20 with a size
                        // of 100 means the next record starts at 120.
                        uint OuterObjectSize = br.ReadUInt32();
                        long OuterObjectEndPos = OuterObjectStartPos + OuterObjectSize;

                        string symbolRef = string.Empty;
                        if (elementType == aaGraphicElementType.EmbeddedSymbol)
                        {
                            // Get embedded symbol data.
                            symbolRef = br.ReadString();
                            aaGraphicLocation symbolLocation = (aaGraphicLocation)br.ReadByte();

                            // Check 1 for deployed or preview runtime galaxy: Are we trying to paste an automation object into a deployed or preview at runtime
                            // symbol.  This is not allowed since an automation object must be part of the local hierachy.
                            if (previewAtRuntime && symbolLocation == aaGraphicLocation.AutomationObject)
                            {
                                if (m_cannotEmbedAutomationObjectGraphicErrorMsg == null)
                                {
                                    m_cannotEmbedAutomationObjectGraphicErrorMsg = aaGraphicLibraryResource.GetString
                                        ("CannotEmbedAutomationObjectGraphic");
                                }
                                // A refused element does not stop the paste. Its message is
                                // appended on its own line, the stream jumps past its record, and
                                // the state becomes NotAllElementsWerePasted.
                                pasteErrorMsg += string.Format(m_cannotEmbedAutomationObjectGraphicErrorMsg, symbolRef) + '\n';
                                stream.Position = OuterObjectEndPos;
                                pasteState = aaPasteState.NotAllElementsWerePasted;

                                continue;
                            }
                            else
                            {
                                bool pasteWouldCauseCircularReference;
                                string circReferenceGalaxyErrMsg;

                                // Check 2: Is the symbol reference in the clipboard going to cause a circular reference if we paste it here. 
                                if (m_graphicContainerHost != null)
                                {
                                    // The host decides whether embedding symbolRef here would
                                    // close a reference loop. Without a host this check is skipped
                                    // entirely.
                                    pasteWouldCauseCircularReference = m_graphicContainerHost.WillEmbedCauseCircularReference(
                                        OwningObjectTagname, m_visualElementRefernece, OwningObjectTagname, symbolRef, out circReferenceGalaxyErrMsg);
                                    if (pasteWouldCauseCircularReference)
                                    {
                                        // When the host gives no reason text, the generic
                                        // circular-reference message from resources is used
                                        // instead.
                                        if (circReferenceGalaxyErrMsg == null || circReferenceGalaxyErrMsg.Length == 0)
                                        {
                                            if (m_EmbedSymbolCircularGraphicReferenceErrorMsg == null)
                                            {
                                                m_EmbedSymbolCircularGraphicReferenceErrorMsg = aaGraphicLibraryResource.GetString
                                                    ("EmbedSymbolCircularGraphicReference");
                                            }
                                            circReferenceGalaxyErrMsg = m_EmbedSymbolCircularGraphicReferenceErrorMsg;
                                        }
                                        pasteErrorMsg += circReferenceGalaxyErrMsg + '\n';
                                        stream.Position = OuterObjectEndPos;
                                        pasteState = aaPasteState.NotAllElementsWerePasted;

                                        continue;
                                    }
                                }
                            }
                        }

                        //Create new element, based on the type.
                        aaGraphicElement newElement = this.CreateGraphicElement(elementType);

                        if (newElement != null)
                        {
                            //Load the element name
                            if (newElement is aaEmbeddedClientControl)
                            {
                                // A client control is loaded before it is named, because its name
                                // is built from ControlDisplayName, which only exists once the
                                // data has been read. All other types are named from their type
                                // first and then loaded.
                                newElement.Load(br);
                                newElement.Name = this.CreateName(((aaEmbeddedClientControl)newElement).ControlDisplayName);
                            }
                            else
                            {
                                newElement.Name = this.CreateName(newElement.GetType());
                            }
                            // store actual name allotment for elements that can be renamed
                            string savedName = newElement.Name;

                            //We are cloning here so we need to mark the element as one that is just being cloned.  This is being done 
                            //so since in ACE and animation may get duplicated and if the same animation is also part of other graphics 
                            //as well it gets locked in ACE.
                            newElement.IsCloning = true;

                            //Load the rest of the element
                            if (!(newElement is aaEmbeddedClientControl))
                            {
                                newElement.Load(br);
                            }

                            // Elements of a type this container cannot hold are disposed, are not
                            // added to the returned list, and do not count toward the upper-left
                            // corner.
                            if (this.CanContainElement(elementType))
                            {
                                //Add to new elements list.
                                newElements.Add(newElement);

                                //Add the graphic element. But before we do that check if the 
                                //name has already been assigned by cloning to another reply 
                                // by which point the elementname is already set because
                                // cloning operation requires different next name on the container
                                aaGraphicElement element = this[newElement.Name];
                                if (element != null)
                                    // store actual name allotment for cloned peer
                                    newElement.NameWithoutRename = savedName;

                                // The pasted element's runtime property manager is dropped.
                                if (newElement.HasRuntimePropertyMgr)
                                {
                                    newElement.RuntimePropertyMgr = null;
                                }

                                // leftMost and topMost use -1 to mean "not set yet", so the first
                                // pasted element always sets them. They record the upper-left
                                // corner of the pasted set before any offset is applied.
                                if ((newElement.m_boundingRect.X < leftMost) || (leftMost == -1))
                                {
                                    leftMost = newElement.m_boundingRect.X;
                                }

                                if ((newElement.m_boundingRect.Y < topMost) || (topMost == -1))
                                {
                                    topMost = newElement.m_boundingRect.Y;
                                }
                                //Finally add the graphic element.
                                this.AddGraphicElement(newElement, this.m_graphicElementList.Count, false);
                                //Enable indepedent states.
                                newElement.IsCloning = false;

                                aaLocalizedElement localizedElement;

                                // load localized elements; 
                                // We need to load into a temporary object because adding to the 
                                // locale manager makes this copy the entire locale manager which
                                // is extremely slow for large containers.
                                bool hasLocalizedString = br.ReadBoolean();
                                if (hasLocalizedString)
                                {
                                    List<aaGraphicElement> localizableElements = new List<aaGraphicElement>();
                                    newElement.GetElements(localizableElements);
                                    int elemCount = br.ReadInt32();
                                    for (int i2 = 0; i2 < elemCount; i2++)
                                    {
                                        bool hasLozElem = br.ReadBoolean();
                                        if (hasLozElem)
                                        {
                                            localizedElement = new aaLocalizedElement();
                                            localizedElement.Load(br, aaGraphicVersion.LatestVersion);
                                            // When the source and target primary locales differ,
                                            // the localized text is remapped from the source
                                            // primary to this container's primary.
                                            if (PrimaryLocaleID != primaryLcid)
                                            {
                                                localizedElement.GetLocalizedElementLocale(PrimaryLocaleID, primaryLcid);
                                            }
                                            // Remove unused locales
                                            localizedElement.RemoveUnusedLocales(locales);

                                            // Localized records are matched to the pasted
                                            // element's localizable elements by position, which
                                            // relies on GetElements returning the same order on
                                            // the copy and on the paste side.
                                            if (localeManager != null)
                                                localeManager.Add(localizableElements[i2], localizedElement, true);
                                            localizedElement = null;
                                        }
                                    }
                                    localizableElements.Clear();
                                    localizableElements = null;
                                }


                                if (newElement is aaEmbeddedSymbol)
                                {
                                    aaEmbeddedSymbol eSymbol = newElement as aaEmbeddedSymbol;

                                    if (eSymbol != null)
                                    {
                                        eSymbol.SwitchEmbeddedSymbolLocale(this.LocaleID);
                                    }
                                }
                            }
                            else if (newElement != null)
                            {
                                stream.Position = OuterObjectEndPos;
                                newElement.Dispose();
                            }
                        }// For each graphic element in clipboard
                    }

                    if (localeManager != null)
                    {
                        // Translations and substitutions are applied only after every element has
                        // been added, and groups are walked recursively so nested elements get
                        // them too.
                        for (int i = 0; i < newElements.Count; i++)
                        {
                            aaGraphicElement ge = newElements[i] as aaGraphicElement;
                            if (ge != null)
                        {
                                localeManager.TranslationsToElement(this.LocaleID, ge.ElementID);
                                localeManager.SetSubstitutionsIntoElements(ge, LocaleID, true);
                                if (ge is aaGroup)
                                {
                                    MapTranslationsOfGroupElments(localeManager, ge as aaGroup);
                                }
                            }
                        }
                    }

                    // A paste position of (0,0) or below on both axes leaves elements at their
                    // stored coordinates. Unlocking and resetting docking also happen only when
                    // the elements are moved.
                    if (pastePosition.X > 0 || pastePosition.Y > 0)
                    {
                        for (int i = 0; i < newElements.Count; i++)
                        {
                            aaGraphicElement aage = newElements[i] as aaGraphicElement;
                            if (aage != null)
                            {
                                aage.Locked = false;
                                //dock setting of pasting element should be the default one. 
                                //if we don't set dock setting to default, when we translate 
                                //docked element. the function will set the dock setting. 
                                aage.ResetDockSettings();

                                // in now correctly sets the element dirty and no longer sets
                                // the parent container as well. no change
                                aage.SetLocation((pastePosition.X + aage.m_boundingRect.X - leftMost), (pastePosition.Y + aage.m_boundingRect.Y - topMost));
                            }
                        }
                    }
                } //Memory Closed
            }
            finally
            {
                if (br != null)
                {
                    br.Close();
                }

                this.ResumeLayout(true);

                //Restore graphic load mode as we are done pasting the graphics
                if (rootSymbolContainer != null)
                {
                    rootSymbolContainer.GraphicLoadMode = aaGraphicLoadMode.Normal;
                }

                if (this.DesignMode == aaDesignMode.Off)
                {
                    //Enable this containers suspended list change events.
                    this.ResumeListChangeEvents(true);
                }
            }

            return (newElements);
        }

        private void MapTranslationsOfGroupElments(aaLocaleManager localeManager, aaGroup group)
        {
            if (localeManager != null && group != null)
            {
                for (int i = 0; i < group.Count; i++)
                {
                    aaGraphicElement ge = group[i];
                    if (ge != null)
                    {
                        localeManager.TranslationsToElement(this.LocaleID, ge.ElementID);
                        localeManager.SetSubstitutionsIntoElements(ge, LocaleID, true);
                        if (ge is aaGroup)
                        {
                            MapTranslationsOfGroupElments(localeManager, ge as aaGroup);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the entire set of Animations of the graphic element to a byte array hat can be put on the clipboard.  
        /// This byte array can be put back into a element by calling AddFromClipboard.
        /// </summary>
        /// <returns><see cref="System.Array"/> of byte</returns>
        public byte[] CopyAnimationsToClipboard(aaGraphicElement graphicElement)
        {
            // An element with no animations is rejected with an argument exception.
            if (graphicElement == null || graphicElement.Animations.Count == 0)
            {
                if (m_GraphicElementCollectionCopyErrorMsg == null)
                {
                    m_GraphicElementCollectionCopyErrorMsg = aaGraphicLibraryResource.GetString
                        ("GraphicElement.NoAnimationsOnElement");
                }
                throw new System.ArgumentException(m_GraphicElementCollectionCopyErrorMsg);
            }

            byte[] retVal = null;
            BinaryWriter bw = null;

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    bw = new BinaryWriter(ms);
                    // Prepare collection of locales used.
                    aaLocaleManager localeManager = LocaleManager;
                    // Here any locale manager counts, even one with no locales, unlike in
                    // CopyToClipboard.
                    bool useLocaleManager = !(localeManager == null);
                    if (useLocaleManager)
                    {
                        ArrayList tempList = new ArrayList();
                        tempList.Add(graphicElement);
                        System.Collections.ICollection tempCollection = tempList.ToArray();
                        localeManager.ElementsToTranslations(localeManager.CurrentLCID, tempCollection);
                        tempList.Clear();
                        tempList = null;

                        // Locale count, then the primary LCID followed by the other LCIDs.
                        bw.Write(localeManager.Locales.Count);
                        bw.Write(localeManager.PrimaryLCID);
                        foreach (int loc in localeManager.Locales)
                        {
                            if (loc != localeManager.PrimaryLCID)
                            {
                                bw.Write(loc);
                            }
                        }
                    }
                    else
                    {
                        // Single locale, use the default.
                        bw.Write(1);
                        bw.Write(1033);
                    }
                    int animations = 0;
                    //Calculate the number of animations that can be saved
                    foreach (aaAnimation animation in graphicElement.Animations.Values)
                    {
                        //Check if the animations are a required one 
                        if ((graphicElement.RequiredAnimation & animation.Type) == 0)
                        {
                            animations++;
                        }
                    }
                    bw.Write(animations);

                    foreach (aaAnimation animation in graphicElement.Animations.Values)
                    {
                        //save only user added animations
                        if ((graphicElement.RequiredAnimation & animation.Type) == 0)
                        {
                            graphicElement.Animations.SaveAnnimation(bw, animation);
                        }
                    }

                    // Preserve localized strings
                    if (useLocaleManager)
                    {
                        aaLocalizedElement aaLocElem = localeManager[graphicElement.ElementID];
                        if (aaLocElem != null)
                        {
                            bw.Write(true);
                            aaLocElem.SynchronizeLocale();
                            aaLocElem.Save(bw, 0);
                        }
                        else
                        {
                            bw.Write(false);
                        }
                    }
                    else
                    {
                        bw.Write(false);
                    }

                    retVal = ms.ToArray();
                }
            }
            finally
            {
                if (bw != null)
                {
                    bw.Close();
                    bw = null;
                }

            }

            return retVal;
        }

        #endregion
    }
}
