/*
 * Settable border colour and thickness for items that draw a border.
 */
using Synetors.Models.Data;

namespace Synetors.Reports
{
    internal interface IBordered
    {
        Color BorderColor
        {
            get;
            set;
        }

        Thickness BorderThickness
        {
            get;
            set;
        }
    }
}
