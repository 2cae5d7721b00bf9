using System.Drawing.Imaging;
using Synetors.Documents.Reports.Graphics;

namespace Synetors.Documents.Reports.XPS
{
    internal class ImageFactory
    {
        /// <summary>
        /// The System.Drawing image: the Silverlight one builds its PNG through
        /// System.Windows.Media.Color, which this host's runtime does not have.
        /// </summary>
        public static Image Create(int index, int relationId, Graphics.Image image, Graphics.Color transparentColor)
        {
            return new Image(index, relationId, image, transparentColor);
        }
    }
}
