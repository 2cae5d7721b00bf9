using System.Drawing.Imaging;
using Synetors.Documents.Reports.Graphics;

namespace Synetors.Documents.Reports.XPS
{
    internal class ImageFactory
    {
        /// <summary>
        /// Always returns the Silverlight image, whose GetData overrides the System.Drawing path.
        /// </summary>
        public static Image Create(int index, int relationId, Graphics.Image image, Graphics.Color transparentColor)
        {
            return new ImageSilverlight(index, relationId, image, transparentColor);
        }
    }
}
