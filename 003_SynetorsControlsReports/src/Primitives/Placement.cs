/*
 * Lists nine placements: four sides, four corners, and Inside.
 */
using System.Windows;

namespace Synetors.Controls.Reports.Primitives
{    
    public enum Placement
    {
        Left,
        BottomLeft,
        Bottom,
        BottomRight,
        Right,
        TopRight,
        Top,
        TopLeft,
        Inside
    }
}
