namespace ElleLix.Visualization.GraphicLibrary
{
    using System.Windows.Forms;

    /// <summary>
    /// Lays out the docked and anchored children of a container in its base rectangle, the way
    /// WinForms lays out docked and anchored controls.
    /// </summary>
    internal static class aaLayoutEngine
    {
        /// <summary>
        /// Docks the children, the topmost first: each docked child takes a band of the space
        /// left by the ones before it (Fill takes all that is left).
        /// </summary>
        public static void LayoutDockedControls(aaGraphicContainer container)
        {
            if (container == null || container.IsLayoutSuspended)
                return;
            aaRectangleStruct space = container.m_baseRect;
            for (int i = container.Count - 1; i >= 0; i--)
            {
                aaGraphicElement element = container[i];
                if (element == null)
                    continue;
                aaRectangleStruct b = element.m_baseRect;
                switch (element.Dock)
                {
                    case DockStyle.Top:
                        element.SetDimension(space.X, space.Y, space.Width, b.Height);
                        space.Y += b.Height;
                        space.Height -= b.Height;
                        break;
                    case DockStyle.Bottom:
                        element.SetDimension(space.X, space.Y + space.Height - b.Height, space.Width, b.Height);
                        space.Height -= b.Height;
                        break;
                    case DockStyle.Left:
                        element.SetDimension(space.X, space.Y, b.Width, space.Height);
                        space.X += b.Width;
                        space.Width -= b.Width;
                        break;
                    case DockStyle.Right:
                        element.SetDimension(space.X + space.Width - b.Width, space.Y, b.Width, space.Height);
                        space.Width -= b.Width;
                        break;
                    case DockStyle.Fill:
                        element.SetDimension(space.X, space.Y, space.Width, space.Height);
                        break;
                }
                if (space.Width < 0) space.Width = 0;
                if (space.Height < 0) space.Height = 0;
            }
        }

        /// <summary>
        /// Keeps each anchored, undocked child at its distances (left, top, right, bottom) from
        /// the anchored edges; anchored on both sides it stretches.
        /// </summary>
        public static void LayoutAnchoredControls(aaGraphicContainer container)
        {
            if (container == null || container.IsLayoutSuspended)
                return;
            aaRectangleStruct area = container.m_baseRect;
            for (int i = 0; i < container.Count; i++)
            {
                aaGraphicElement element = container[i];
                if (element == null || element.Dock != DockStyle.None || element.Anchor == AnchorStyles.None || element.SupressAnchorLayout)
                    continue;
                float[] d = element.AnchoredPixelsDistances;
                if (d == null || d.Length < 4)
                    continue;
                AnchorStyles a = element.Anchor;
                aaRectangleStruct b = element.m_baseRect;
                float left = b.X, top = b.Y, width = b.Width, height = b.Height;
                bool l = (a & AnchorStyles.Left) != 0, r = (a & AnchorStyles.Right) != 0;
                bool t = (a & AnchorStyles.Top) != 0, bo = (a & AnchorStyles.Bottom) != 0;
                if (l) left = area.X + d[0];
                if (l && r) width = area.X + area.Width - d[2] - left;
                else if (r) left = area.X + area.Width - d[2] - width;
                if (t) top = area.Y + d[1];
                if (t && bo) height = area.Y + area.Height - d[3] - top;
                else if (bo) top = area.Y + area.Height - d[3] - height;
                if (width < 0) width = 0;
                if (height < 0) height = 0;
                if (left != b.X || top != b.Y || width != b.Width || height != b.Height)
                    element.SetDimension(left, top, width, height);
            }
        }
    }
}
