namespace ElleLix.Visualization.InTouchIntegration
{
    /// <summary>
    /// Struct used to define a visual element in a View used in a 
    /// ViewportControl.
    /// 
    /// This struct is used in the Add and SetVisualElementsVisibility 
    /// methods on ViewportControl.
    /// </summary>
    public struct VisualElementReference
    {
        /// <summary>
        /// A default instance has a null name. This is a mutable struct, so setting Name on a copy,
        /// such as one read from a collection, leaves the original unchanged.
        /// </summary>
        private string m_name;

        /// <summary>
        /// Constructor for the VisualElementReference.
        /// </summary>  
        public VisualElementReference(string name)
        {
            m_name = name;
        }

        /// <summary>
        /// Name of the Visual element.
        /// </summary>    
        public string Name
        {
            get 
            {
                return m_name; 
            }
            set 
            {
                m_name = value;
            }
        }
    }
}
