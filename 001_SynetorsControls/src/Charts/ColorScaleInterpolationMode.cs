/*
 * Defines three numbered modes, 0 to 2, for choosing color-scale colors.
 */
namespace Synetors.Controls.Charts
{
    public enum ColorScaleInterpolationMode
    {
        Select = 0,
        InterpolateRGB = 1,
        InterpolateHSV = 2,
    }
}
