using System;
using System.IO;
using System.Drawing;
using System.Xml;
using ElleLix.Visualization.GraphicLibrary.Common;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Class that encapsulates the vertical location animation of aaCommon.  
    /// Derives from the aaLocationAnimationBase class
    /// </summary>
    internal class aaLocationVerticalAnimation : aaLocationAnimationBase
    {
        // Nodename used in Xml serialization
        internal const string NodeName = "VerticalLocation";

        /// <summary>
        /// The point of the element that is pinned to m_initialY plus the scaled offset. Top,
        /// Middle and Bottom are edges of the base rectangle; Origin follows the element's absolute
        /// origin and its rotation angle.
        /// </summary>
        private enum RelativeAnchor
        {
            Top,
            Middle,
            Bottom,
            Origin
        }

        /// <summary>
        /// Constructor for the LocationVertical object.  Takes a parent aaGraphicElement
        /// that will be animated 
        /// </summary>
        /// <param name="graphicElement">aaGraphicElement
        /// that will be animated by this object </param>
        internal aaLocationVerticalAnimation(aaGraphicElement graphicElement) :
                    base(graphicElement)
        {
        }

        /// <summary>
        /// The base defaults run first, so the location type set after them is the one that stays.
        /// </summary>
        protected override void SetDefaultValues()
        {
            base.SetDefaultValues();
            m_locationType = aaLocationType.Vertical;
        }

        /// <summary>
        /// Factory method to create a new animation.  this will return a new copy of this object
        /// </summary>
        protected override aaAnimation CreateAnimation()
        {
            // The new object is bound to the same element; this instance's captured start position
            // and anchor are not carried over here.
            return new aaLocationVerticalAnimation(m_graphicElement);
        }


        /// <summary>
        /// The type of animation being used.  For aaCommon this is always vertical location
        /// </summary>
        public override aaAnimationType Type
        {
            get
            {
                return aaAnimationType.VerticalLocation;
            }
        }

        /// <summary>
        /// The location type
        /// </summary>
        internal override aaLocationType LocationType
        {
            get
            {
                return base.LocationType;
            }
            set
            {
                base.LocationType = value;
            }
        }

        /// <summary>
        /// Display name of this animation
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return aaGraphicLibraryResource.GetString("LocationVerticalAnimation");
            }
        }

        /// <summary>
        /// Loads the latest version of the binary file for this object.  The reader object
        /// that is passed in is formatted according to the latest class version number
        /// </summary>
        /// <param name="r">BinaryReader object used to read in the binary file for this object</param>
        /// <param name="graphicVersion">Version of the graphic that is trying to Load this animation</param>
        /// <param name="compiledBinaries">A list of compiledBinaries for the graphic that is trying to Load this animation</param>
        public override void Load(System.IO.BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            LoadLatestVersion(r, graphicVersion, compiledBinaries);
        }

        /// <summary>
        /// Latest method to load the binary for this object.  Calls the base implementation in its base class
        /// to load the common code
        /// </summary>
        private void LoadLatestVersion(System.IO.BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            base.Load(r, graphicVersion, compiledBinaries);
        }

        /// <summary>
        /// Saves this aaLocationVerticalAnimation out as XML
        /// </summary>
        /// <param name="doc">the XmlDocument object we are saving to</param>
        /// <param name="nodeIn">the node we are adding this animation to</param>
        /// <param name="eFormat">what XML format we are saving to.  This will control what we 
        /// write out.  For instance, if it is localizatio we will write out teh proerpty
        /// node, if it is specalized we will not</param>
        public override void Save(System.Xml.XmlDocument doc, System.Xml.XmlNode nodeIn, aaXMLFormat eFormat)
        {
            // Without a document or a target node nothing is written.
            if (doc == null || nodeIn == null)
                return;

            // The localizable-properties format reuses an existing node of this name; any other
            // format always adds a new node for this animation.
            if ((eFormat & aaXMLFormat.LocalizableProperties) != 0)
            {
                XmlNode localizedNode = nodeIn;

                // ActiveX converts some of the animations into two different types,
                //  each with the same name. In the graphic file there is no difference
                //  between the nodes, so calling CreateElement does not break in ActiveX,
                //  however in graphMig it does break, so only add the node when the animation
                //  doesn't already exist.
                if (nodeIn.Name != NodeName)
                    localizedNode = nodeIn.AppendChild(doc.CreateElement(NodeName));

                base.Save(doc, localizedNode, eFormat);
            }
            else
            {
                XmlNode node = nodeIn.AppendChild(doc.CreateElement(NodeName));
                base.Save(doc, node, eFormat);
            }
        }

        /// <summary>
        /// Loads an XmlNode into this aaLocationVerticalAnimation object
        /// </summary>
        /// <param name="node">aaXml node containing the infromation we are trying to
        /// load</param>
        /// <param name="graphicVersion">Version of the graphic that is trying to Load this animation</param>
        public override void Load(System.Xml.XmlNode node, uint graphicVersion)
        {
            // A graphic version of 0 loads nothing, so every field keeps its default.
            if (graphicVersion >= 1)
                LoadLatestVersion(node, graphicVersion);
        }

        /// <summary>
        /// Loads the latest version 
        /// </summary>
        /// <param name="node">aaXml node containing the infromation we are trying to
        /// load</param>
        /// <param name="graphicVersion">Version of the graphic that is trying to Load this animation</param>
        private void LoadLatestVersion(System.Xml.XmlNode node, uint graphicVersion)
        {
            if (node == null)
                return;
            base.Load(node, graphicVersion);
        }

        /// <summary>
        /// Starts up the animation class
        /// </summary>
        /// <param name="p_aaSubscriptionManager">Calling subscription manager, used for subscribing to datasource items
        /// , overriden by subscription managers that do not use name resolution.</param>
        /// <param name="p_aaParentContainer">Parent container, the one to deactivate this animation, overriding when calling Startup()in HandleChangeInBorderSize() in WindowWindowPrimitive</param>
        /// <param name="p_aaOwningContainer">Parent container, the one to deactivate this animation, overriden anywhere else
        /// Startup()is being called.</param>
        /// <param name="p_aaOwningElement">Parent/Owning WindowPrimitive</param>
        /// <param name="p_owningObject">Parent/Owning object, over-riden by calls to WindowArea or UnitBinding.</param>
        internal override void Startup(
                                aaDataSubscriptionManager p_aaSubscriptionManager,
                                aaGraphicContainer p_aaParentContainer,
                                aaGraphicContainer p_aaOwningContainer,
                                aaGraphicElement p_aaOwningElement,
                                string p_owningObject)
        {
            // The anchor and start position are worked out only for an active animation on an
            // existing element; base.Startup runs in every case.
            if ((IsActive) && (m_graphicElement != null))
            {
                //get relative anchor to animate from 
                //if orientation animation is active give the top origin precedence
                //else if height animation is active give middle and bottom precedence 
                //over top
                m_anchor = RelativeAnchor.Top;
                bool hasOrientation = m_graphicElement.Animations.IsActive(aaAnimationType.Orientation);
                if (hasOrientation)
                {
                    m_anchor = RelativeAnchor.Origin;
                }
                else
                {
                    // With no active height animation, or a height direction other than Middle,
                    // Center, Bottom or Origin, the anchor stays at Top.
                    aaSizeHeightAnimation anim = m_graphicElement.Animations[aaAnimationType.Height] as aaSizeHeightAnimation;

                    if (anim != null && anim.IsActive)
                    {
                        if (anim.Direction == aaSizeDirectionType.Middle ||
                              anim.Direction == aaSizeDirectionType.Center)
                        {
                            m_anchor = RelativeAnchor.Middle;
                        }
                        else if (anim.Direction == aaSizeDirectionType.Bottom)
                        {
                            m_anchor = RelativeAnchor.Bottom;
                        }
                        else if (anim.Direction == aaSizeDirectionType.Origin)
                        {
                            m_anchor = RelativeAnchor.Origin;
                        }
                    }
                }


                // Apply moves the element only while this flag is set, and here it is always set
                // before the start position is captured.
                m_animateRelativeToElementOrientation = true;

                // The start position is captured only while m_initialY is still 0, so later
                // Startup calls keep the first value instead of reading a position this animation
                // has already moved. A start value of exactly 0 cannot be told apart from "not
                // captured" and is read again on each Startup.
                if (m_animateRelativeToElementOrientation && (m_initialY == 0))
                {
                    switch (m_anchor)
                    {
                        case RelativeAnchor.Top:
                            m_initialY = m_graphicElement.m_baseRectLocal.Y;
                            break;

                        case RelativeAnchor.Middle:
                            // Example: a rectangle at Y 10 with height 40 gives a middle of 30.
                            m_initialY = m_graphicElement.m_baseRectLocal.Y + (m_graphicElement.m_baseRectLocal.Height * .5f);
                            break;

                        case RelativeAnchor.Bottom:
                            m_initialY = m_graphicElement.m_baseRectLocal.Bottom;
                            break;

                        case RelativeAnchor.Origin:
                            // The whole origin point is kept because the Origin case in Apply
                            // works from both of its coordinates.
                            m_initialAbsoluteOriginLocal = m_graphicElement.m_absoluteOriginLocal;
                            m_initialY = m_initialAbsoluteOriginLocal.Y;
                            break;
                    }
                }
            }

            base.Startup(p_aaSubscriptionManager,
                             p_aaParentContainer,
                             p_aaOwningContainer,
                             p_aaOwningElement,
                             p_owningObject);
        }


        /// <summary>
        /// calculates and sets the vertical location for the
        /// animated element based on this animation
        /// </summary>
        public override void Apply()
        {
            // With bad quality the element stays where the last good value put it.
            if ((m_graphicElement == null) || (m_qualityOk == false))
                return;

            // The move-up distance is negated because screen Y grows downward: a negative result
            // moves the element up, a positive one moves it down.
            float scaledValue = aaAnimation.GetInBoundScaledValue(m_expressionValue,
                                                                                m_topValue,
                                                                                m_bottomValue,
                                                                                -m_moveUpValue,
                                                                                m_moveDownValue);

            aaRectangleStruct rect = m_graphicElement.m_baseRectLocal;

            if (m_animateRelativeToElementOrientation)
            {
                switch (m_anchor)
                {
                    case RelativeAnchor.Middle:
                        // Half the height is taken off so the middle, not the top, lands on the
                        // driven position. Example: m_initialY 30, scaled value 10 and height 40
                        // give Y 20, whose middle is 40.
                        rect.Y = m_initialY + scaledValue - (rect.Height * .5f);
                        break;

                    case RelativeAnchor.Bottom:
                        // The full height is taken off so the bottom edge lands on the driven
                        // position. Example: m_initialY 50, scaled value -5 and height 40 give Y
                        // 5.
                        rect.Y = m_initialY + scaledValue - rect.Height;
                        break;

                    case RelativeAnchor.Origin:
                        {
                            // The element's original angle a, converted from degrees to radians.
                            double origAngle = m_graphicElement.m_angleLocalOriginal * Math.PI / 180.0;
                            // rotation is built so that its sine times the distance below equals
                            // the origin's current offset projected onto the element's rotated X
                            // axis (cos a, sin a). When the origin has not moved, Atan2(0, 0) is 0
                            // and the distance is 0, so the product is 0.
                            double rotation = origAngle - (Math.Atan2(m_graphicElement.m_absoluteOriginLocal.Y - m_initialAbsoluteOriginLocal.Y, m_graphicElement.m_absoluteOriginLocal.X - m_initialAbsoluteOriginLocal.X) - (Math.PI / 2));
                            double pathRot = Math.Sin(rotation) * ElleLix.Visualization.GraphicLibrary.Common.aaMath.GetLength(m_graphicElement.m_absoluteOriginLocal, m_initialAbsoluteOriginLocal);
                            // The origin keeps its offset along the rotated X axis (pathRot) and
                            // is placed scaledValue along the rotated Y axis (-sin a, cos a).
                            // Example: at angle 0 with the origin shifted 5 in X, X stays at
                            // initial + 5 and Y becomes initial + scaledValue; at 90 degrees the
                            // same scaled value moves the origin along -X.
                            float orientVaryX = m_initialAbsoluteOriginLocal.X + ((float)(Math.Cos(origAngle) * pathRot)) - (float)(Math.Sin(origAngle) * scaledValue);
                            float orientVaryY = m_initialAbsoluteOriginLocal.Y + ((float)(Math.Sin(origAngle) * pathRot)) + (float)(Math.Cos(origAngle) * scaledValue);
                            // The new origin point is turned back into the top-left location of
                            // the base rectangle.
                            rect.Location = m_graphicElement.GetBaseRectLocalLocationForOrigin_Local(orientVaryX, orientVaryY);
                        }
                        break;

                    case RelativeAnchor.Top:
                    default:
                        rect.Y = m_initialY + scaledValue;
                        break;
                }

                m_graphicElement.SetBaseRect_Local(rect, aaSizeDirectionType.None);

                // The runtime property manager, when there is one, is told that Y changed so its
                // listeners see the moved position.
                if (m_graphicElement.HasRuntimePropertyMgr)
                    m_graphicElement.RuntimePropertyMgr.OnPropertyValueChanged("Y");
            }
        }

        protected string m_locationVerticalInvalidDirectionMsg;

        /// <summary>
        /// 0 means the start position has not been captured yet; see Startup.
        /// </summary>
        private float m_initialY;
        private PointF m_initialAbsoluteOriginLocal;
        RelativeAnchor m_anchor;
    }
}
