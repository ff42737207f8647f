using System;
using System.Drawing.Drawing2D;

namespace Fenvotro.Drawing.Drawing2D
{
    /// <summary>
    /// A rectangle whose chosen corners are rounded with a given radius.
    /// </summary>
    public class RoundedRectangle
    {
        private readonly int x, y, width, height, radius;
        private readonly RoundedCorner corners;

        public RoundedRectangle(int x, int y, int width, int height, RoundedCorner corners, int radius)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
            this.corners = corners;
            this.radius = radius;
        }

        /// <summary>
        /// The outline, clockwise from the top left corner; a radius under one gives square corners.
        /// </summary>
        public GraphicsPath ToGraphicsPath()
        {
            GraphicsPath path = new GraphicsPath();
            Corner(path, RoundedCorner.TopLeft, x, y, 180);
            Corner(path, RoundedCorner.TopRight, x + width, y, 270);
            Corner(path, RoundedCorner.BottomRight, x + width, y + height, 0);
            Corner(path, RoundedCorner.BottomLeft, x, y + height, 90);
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// The corner at (cx, cy): a quarter circle starting at the angle given, or the point itself.
        /// </summary>
        private void Corner(GraphicsPath path, RoundedCorner corner, int cx, int cy, float startAngle)
        {
            if ((corners & corner) == 0 || radius < 1)
            {
                path.AddLine(cx, cy, cx, cy);
                return;
            }
            int d = 2 * radius;
            int left = cx == x ? x : cx - d;
            int top = cy == y ? y : cy - d;
            path.AddArc(left, top, d, d, startAngle, 90);
        }
    }
}
