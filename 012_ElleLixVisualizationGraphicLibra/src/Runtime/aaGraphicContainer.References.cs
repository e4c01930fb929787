namespace ElleLix.Visualization.GraphicLibrary
{
    public abstract partial class aaGraphicContainer
    {
        /// <summary>
        /// The references of a container are its own (animations, custom properties, and the
        /// scripts a symbol adds) and those of every element in it, nested groups and embedded
        /// symbols included. Tag substitution in an embedded symbol and the "me." binding of a
        /// replaced symbol find their expressions through this.
        /// </summary>
        internal override void GetConfiguredReferences(ref aaReferenceList ReferenceList)
        {
            base.GetConfiguredReferences(ref ReferenceList);
            if (m_graphicElementList == null)
            {
                return;
            }
            foreach (aaGraphicElement element in m_graphicElementList)
            {
                if (element != null)
                {
                    element.GetConfiguredReferences(ref ReferenceList);
                }
            }
        }
    }
}
