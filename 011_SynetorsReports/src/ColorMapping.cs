using System;
using Color = Synetors.Reports.Color;

namespace Synetors.Reports
{
    /// <summary>
    /// Converts a <see cref="Color"/> to a <see cref="System.Windows.Media.Brush"/>
    /// </summary>
    internal class ColorMapping : Models.Data.Bindings.DataConverter<Color, System.Windows.Media.Brush>
    {
        /// <summary>
        /// Converts a <see cref="Color"/> to a <see cref="System.Windows.Media.Brush"/>
        /// </summary>
        /// <param name="value"> The <see cref="Color"/> value to convert from.</param>
        /// <param name="context"> Information about the current data binding operation.</param>
        /// <returns>A <see cref="System.Windows.Media.Brush"/> that has the color of the <see cref="Color"/> value.</returns>
        public override System.Windows.Media.Brush Convert(Color value, Models.Data.Bindings.IConvertContext context)
        {
            // An empty colour value reaches the parser directly here, with no null fallback as
            // GetBrush has in the viewer.
            return new System.Windows.Media.SolidColorBrush(Utilities.ParseColor(value.Value));
        }

        /// <summary>
        /// Converts a <see cref="System.Windows.Media.Brush"/> to a color.
        /// </summary>
        /// <param name="value"> The <see cref="System.Windows.Media.Brush"/> value to convert from.</param>
        /// <param name="context"> Information about the current data binding operation.</param>
        /// <returns>A <see cref="Color"/> object that is equivalent to the <see cref="System.Windows.Media.Brush"/>.</returns>
        public override Color ConvertBack(System.Windows.Media.Brush value, Models.Data.Bindings.IConvertContext context)
        {
            // A null brush maps back to a transparent colour rather than a null Color.
            if (value == null)
                return new Color("Transparent");

            // The brush's ToString text becomes the colour value. This only round-trips when it is
            // something the parser accepts.
            return new Color(value.ToString());
        }
    }
}
