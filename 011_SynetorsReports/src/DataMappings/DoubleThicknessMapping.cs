/*
 * Turns a report thickness into a WPF Thickness in pixels and clamps each negative side to zero,
 * so a Left of -3 gives 0. The conversion is one-way.
 */
using System;
using System.Windows;
using DataBinding = Synetors.Models.Data.Bindings.DataConverter<Synetors.Reports.Thickness, System.Windows.Thickness>;
using IConvertContext = Synetors.Models.Data.Bindings.IConvertContext;

namespace Synetors.Reports.DataMappings
{
    internal class DoubleThicknessMapping : DataBinding
    {
        public override System.Windows.Thickness Convert(Synetors.Reports.Thickness value, IConvertContext context)
        {
            // A uniform-width thickness uses only the Left side for all four edges, so Top, Right
            // and Bottom are ignored.
            if (value.IsUniformWidth)
            {
                return new System.Windows.Thickness(value.Left.InPixels >= 0 ? value.Left.InPixels : 0);
            }

            return new System.Windows.Thickness(
                value.Left.InPixels >= 0 ? value.Left.InPixels : 0,
                value.Top.InPixels >= 0 ? value.Top.InPixels : 0,
                value.Right.InPixels >= 0 ? value.Right.InPixels : 0,
                value.Bottom.InPixels >= 0 ? value.Bottom.InPixels : 0);
        }

        /// <summary>
        /// Writing back through a binding throws NotSupportedException.
        /// </summary>
        public override Synetors.Reports.Thickness ConvertBack(System.Windows.Thickness value, IConvertContext context)
        {
            throw new NotSupportedException();
        }
    }
}
