/*
 * Holds the bitmap that ScatterAreaSeries draws into and shows it in the template's Image.
 * RegenerateBitmap replaces the bitmap and points any known Image at it, while AttachImage stores
 * the Image and gives it any existing bitmap. Whichever of the bitmap and the template arrives
 * second connects the two.
 */
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Synetors.Controls.Charts
{
    public class ScatterAreaSeriesView : SeriesView
    {
        private ScatterAreaSeries ScatterAreaModel { get; set; }

        public ScatterAreaSeriesView(ScatterAreaSeries model)
            :base(model)
        {
            this.ScatterAreaModel = model;
        }

        #region Internal Properties
        internal WriteableBitmap Bitmap { get; private set; }
        internal void RegenerateBitmap(int width, int height)
        {
            // A new bitmap is created on every call and set as the Source.
            this.Bitmap = new WriteableBitmap(width, height);
            if (this.RootImage != null)
            {
                this.RootImage.Source = this.Bitmap;
            }
        }
        #endregion

        #region Overrides

        protected override void OnTemplateProvided()
        {
            base.OnTemplateProvided();
            // AttachImage stores the image and hands it the current bitmap, if one exists.
            this.AttachImage(this.ScatterAreaModel.RootImage);
        }

        #endregion

        #region Properties

        private Image RootImage { get; set; }

        #endregion

        #region Methods

        internal void AttachImage(Image rootImage)
        {
            this.RootImage = rootImage;
            if (rootImage != null && this.Bitmap != null)
            {
                rootImage.Source = this.Bitmap;
            }
        }

        #endregion
    }
}
