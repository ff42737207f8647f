using System;
using System.Runtime.CompilerServices;

namespace Fenvotro.Drawing.Drawing2D
{
    /// <summary>
    /// Indicates the corners of a shape.
    /// </summary>
    [Flags]
    public enum RoundedCorner
    {
        /// <summary>
        /// Mask value for the top left corner.
        /// </summary>
        TopLeft = 2,
        /// <summary>
        /// Mask value for the top right corner.
        /// </summary>
        TopRight = 4,
        /// <summary>
        /// Mask value for the bottom left corner.
        /// </summary>
        BottomLeft = 8,
        /// <summary>
        /// Mask value for the bottom right corner.
        /// </summary>
        BottomRight = 16,
        /// <summary>
        /// Mask value for all corners.
        /// </summary>
        All = 30
    }
}
