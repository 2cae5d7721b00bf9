/*
 * Renders an image item for PDF and XPS output. BeginRender resolves the picture from up to three
 * sources in turn: an embedded image found by ImageName, a file path or web URL in ImageUrl, and
 * raw ImageBytes. Each later source replaces the earlier result. Decoded images are kept in the
 * document's LoadedImages, keyed by name or path, so repeated items reuse one image object.
 * BeginRender then builds an outer site with borders and padding that holds an inner content site,
 * and AddImage places the picture in the content site according to the item's sizing mode, using
 * GetAvailableWidth and GetAvailableHeight for the room left inside borders and padding.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Synetors.Documents.Reports.Graphics;
using Synetors.Documents.Reports.Report;
using Synetors.Reports.Controls;
using Synetors.Reports.Engine;
using Synetors.Reports.Pdf;

namespace Synetors.Reports.Pdf
{
    using Synetors.Reports.Instance;
    using Image = Synetors.Documents.Reports.Graphics.Image;
    [ItemRenderer(Platform = new string[] { "PDF", "XPS" }, ReportItemType = typeof(Instance.Image))]
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Will be instantiated by MEF")]
    internal sealed class PdfImageRenderer : IReportItemRenderer
    {
        // Compared, ignoring case, with the end of an embedded image's name to decide whether its
        // alpha channel is kept.
        internal const string PngFileExtension = "png";
        // Compared with the content type of a downloaded image to make the same alpha decision.
        internal const string PngMimeType = "image/png";

        #region IReportItemRenderer Members

        public RenderResult BeginRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            PdfDocument pdfDocument = document as PdfDocument;
            Instance.Image image = element as Instance.Image;

            if (pdfDocument == null || image == null)
            {
                return RenderResult.RenderFailed;
            }

            // A zero-sized image item fails before any decoding or caching.
            if (image.WidthInPt == 0 || image.HeightInPt == 0)
            {
                return RenderResult.RenderFailed;
            }

            Image pdfImage = null;
            // The embedded lookup runs only when ImageBytes is absent, because those bytes would
            // replace its result anyway.
            if (!String.IsNullOrEmpty(image.ImageName) && image.ImageBytes == null)
            {
               
                // Get the curent image with the given name. We expect that there will be just one image with a fiven name.
                // The Image load by url will have ImageName equal to null
                var currentEmbeddedImage = pdfDocument.EmbeddedImages.Where(i => i.Name.Equals(image.ImageName)).FirstOrDefault();
                
                // AutoSizingTestComplexReport could contain similar images with the same names and the same content but these are
                // two different objects so we need to keep one of them uploaded to PDF Document.
                if (currentEmbeddedImage != null && !pdfDocument.LoadedImages.ContainsKey(image.ImageName))
                {
                    // Runs only for the first item with this name; later items with the same name
                    // take the else branch and reuse the cached object.
                    using (MemoryStream ms = new MemoryStream(currentEmbeddedImage.ImageData))
                    {
                        var winImage = System.Drawing.Image.FromStream(ms);
                        bool keepAlpha = image.RelatedImage.ImageName.EndsWith(PngFileExtension, StringComparison.OrdinalIgnoreCase);
                        pdfImage = new Image(winImage, keepAlpha);

                        // A decoded image of 0 by 0 is dropped and not cached, so the next item
                        // with this name tries decoding again.
                        if(pdfImage.Width == 0 && pdfImage.Height == 0)
                        {
                            pdfImage = null;
                        }

                        if (pdfImage != null)
                        {
                            if (pdfDocument.Platform == "XPS")
                            {
                                pdfImage.Preferences.Compressor = new FlateCompressor();
                            }
                            // Keep the image, so we have an unique list of the images files uploaded to PDF Document.
                            pdfDocument.LoadedImages.Add(image.ImageName, pdfImage);
                        }
                    }
                }
                else
                {
                    // Reached when the name is already cached, or when no embedded image matches;
                    // in the second case pdfImage stays null unless LoadedImages happens to hold
                    // the name.
                    pdfDocument.LoadedImages.TryGetValue(image.ImageName, out pdfImage);
                }
            }
            // A URL or path, when present, replaces whatever the embedded lookup found.
            if (!string.IsNullOrEmpty(image.ImageUrl))
            {
                pdfImage = GetPdfImage(pdfDocument, image.ImageUrl);
            }
            // Raw bytes win over both earlier sources; on this path the image is neither cached
            // nor given the XPS compressor.
            if (image.ImageBytes != null)
            {
                using (MemoryStream ms = new MemoryStream(image.ImageBytes))
                {
                    // Let the Pdf Library define the image type because all others have thrown exceptions
                    pdfImage = new Image(ms);
                }
            }

            ISite imageSite = PdfDocument.AddImagePlaceholder(pdfDocument, image);
            // The content site at offset 0,0 is the inner box inside the borders, and AddImage
            // places the picture there.
            var contentSite = imageSite.AddSite(0,0);

            contentSite.Background = PdfDocument.GetBackground(image.Background.Value);
            // Example: a 100 x 60pt item with 5pt padding and 1pt borders on every side gives a
            // content site of 100 - 10 - 2 = 88 by 60 - 10 - 2 = 48. The outer site below is 90 by
            // 50 because it draws the borders itself.
            contentSite.Width = new FixedWidth((float)(image.WidthInPt - image.Padding.Left.InPoints - image.Padding.Right.InPoints - image.BorderThickness.Right.InPoints - image.BorderThickness.Left.InPoints));
            contentSite.Height = new FixedHeight((float)(image.HeightInPt - image.Padding.Top.InPoints - image.Padding.Bottom.InPoints - image.BorderThickness.Top.InPoints - image.BorderThickness.Bottom.InPoints));

            imageSite.Width = new FixedWidth((float)(image.WidthInPt - image.Padding.Left.InPoints - image.Padding.Right.InPoints));
            imageSite.Height = new FixedHeight((float)(image.HeightInPt - image.Padding.Top.InPoints - image.Padding.Bottom.InPoints));

            // When GetDoubledBorder returns null, the site keeps its existing border for that
            // side.
            imageSite.Borders.Left = PdfDocument.GetDoubledBorder(image.BorderThickness.Left, image.BorderColor) ?? imageSite.Borders.Left;
            imageSite.Borders.Top = PdfDocument.GetDoubledBorder(image.BorderThickness.Top, image.BorderColor) ?? imageSite.Borders.Top;
            imageSite.Borders.Right = PdfDocument.GetDoubledBorder(image.BorderThickness.Right, image.BorderColor) ?? imageSite.Borders.Right;
            imageSite.Borders.Bottom = PdfDocument.GetDoubledBorder(image.BorderThickness.Bottom, image.BorderColor) ?? imageSite.Borders.Bottom;

            PdfDocument.SetPadding(imageSite.Paddings, image.Padding);

            // With no resolved picture the placeholder is still returned, so the item keeps its
            // size, background and borders in the output.
            if (pdfImage == null)
            {
                return new RenderResult(imageSite);
            }

            AddImage(image, contentSite, pdfImage);

            return new RenderResult(imageSite);
        }

        public RenderResult EndRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            return RenderResult.DoNotRender;
        }

        #endregion

        // Places pdfImage in targetSite according to the item's Sizing and returns the new image
        // site. It returns null when the picture has a zero dimension or when the sizing mode is
        // not one of the three handled.
        internal static IImage AddImage(Instance.Image image, ISite targetSite, Image pdfImage)
        {
            if(pdfImage.Width == 0 || pdfImage.Height == 0)
            {
                return null;
            }

            IImage imageSite;

            switch (image.Sizing)
            {
                case ImageSizing.CenterImage:
                    // in center mode the pdf image is positioned without specifying size
                    // it is positioned at the center of the image container
                    // although it has more lines of code than the others I prefer to leave this solution because it increases readability
                     
                    var availableWidth = GetAvailableWidth(image);
                    var availableHeight = GetAvailableHeight(image);

                    var pdfWidth = (float)Measure.ConvertTo(pdfImage.Width, Unit.Pixel, Unit.Point);
                    var pdfHeight = (float)Measure.ConvertTo(pdfImage.Height, Unit.Pixel, Unit.Point);

                    // The picture is offset only on an axis where it is smaller than the room; a
                    // larger picture starts at the corner. Example: 88pt of room and a 48pt-wide
                    // picture give left (88 - 48) / 2 = 20.
                    var left = pdfWidth < availableWidth ? (availableWidth - pdfWidth) / 2 : 0;
                    var top = pdfHeight < availableHeight ? (availableHeight - pdfHeight) / 2 : 0;

                    imageSite = targetSite.AddImage(pdfImage, left, top);
                    imageSite.Height = AutoHeight.Instance;
                    imageSite.Width = AutoWidth.Instance;
                    break;

                case ImageSizing.FillImagePreserveScale:
                    imageSite = targetSite.AddImage(pdfImage, 0, 0);
                    // This stretches to the item size less borders and padding, and turns
                    // off the aspect ratio.
                    imageSite.Width = new FixedWidth(GetAvailableWidth(image));
                    imageSite.Height = new FixedHeight(GetAvailableHeight(image));
                    imageSite.KeepRatio = false;
                    break;

                case ImageSizing.FitProportional:
                    // KeepRatio is set after DrawFitProportionalImage has already computed a size
                    // with the picture's proportions.
                    imageSite = DrawFitProportionalImage(image, targetSite, pdfImage);
                    imageSite.KeepRatio = true;
                    break;
                default:
                    return null;
            }

            return imageSite;
        }

        // Returns the cached image for path when there is one. Otherwise it loads a web URL
        // through CachingWebClient, or an existing local file, and caches the outcome under path,
        // null included, so a path that fails is not tried again for later items. A path that is
        // neither a web URL nor an existing file returns null and is not cached.
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "If by any reason we are not able to load the image, we should be able to continue instead of failing to export")]
        private static Image GetPdfImage(PdfDocument pdfDocument, string path)
        {
            Image image;

            if (pdfDocument.LoadedImages.TryGetValue(path, out image))
            {
                return image;
            }

            // continue processing, some platforms do not expose File objects, therefore only URLs (http://...) are supported.
            bool isWebPath = path.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
                             path.StartsWith("https://", StringComparison.OrdinalIgnoreCase);

            if (isWebPath || File.Exists(path))
            {
                try
                {
                    if (isWebPath)
                    {
                        using (CachingWebClient client = new CachingWebClient())
                        {
                            // A failed download returns null data, so the MemoryStream constructor
                            // throws and the catch below turns that into a null image.
                            byte[] imageData = client.DownloadData(path);
                            string contentType = client.ContentType;
                            // Alpha is kept only for a PNG content type; images of any other type
                            // are decoded without it.
                            bool keepAlpha = PngMimeType.Equals(contentType, StringComparison.OrdinalIgnoreCase);

                            using (MemoryStream ms = new MemoryStream(imageData))
                            {
                                var winImage = System.Drawing.Image.FromStream(ms);
                                image = new Image(winImage, keepAlpha);
                            }
                        }
                    }
                    else
                    {
                        // FileShare.ReadWrite lets the file open even while another process has it
                        // open for writing.
                        using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            var winImage = System.Drawing.Image.FromStream(fs);
                            // Local files keep alpha whatever their format.
                            bool keepAlpha = true;
                            image = new Image(winImage, keepAlpha);
                        }
                    }
                }
                catch (Exception)
                {
                    image = null;
                }

                if (image != null && pdfDocument.Platform == "XPS")
                {
                    // Silverlight 3 and 4 crashes exporting to XPS without this.
                    image.Preferences.Compressor = new FlateCompressor();
                }

                // ===============================================================
                // this is here when we reexport the document, this is never stored in the template or the definition
                // ===============================================================
                pdfDocument.LoadedImages[path] = image;
                // ===============================================================

                return image;
            }

            return null;
        }

        // Scales the picture to fit inside the available area with its proportions kept, and
        // centres it on the axis that has spare room. For a 200 x 100pt picture (ratio 2) in an 88
        // x 48pt box (ratio about 1.83), pdfRatio is not smaller, so width is 88, height is 100 x
        // 88 / 200 = 44 and the top offset is (48 - 44) / 2 = 2.
        private static IImage DrawFitProportionalImage(Instance.Image image, ISite targetSite, Image pdfImage)
        {
            IImage imageSite;

            var availableWidth = GetAvailableWidth(image);
            var availableHeight = GetAvailableHeight(image);

            var pdfWidth = (float)Measure.ConvertTo(pdfImage.Width, Unit.Pixel, Unit.Point);
            var pdfHeight = (float)Measure.ConvertTo(pdfImage.Height, Unit.Pixel, Unit.Point);

            var pdfRatio = pdfWidth / pdfHeight;
            var containerRatio = availableWidth / availableHeight;

            float width, height;

            // A picture that is relatively taller than the box fills the height and is centred
            // horizontally; otherwise it fills the width and is centred vertically.
            if (pdfRatio < containerRatio)
            {
                height = availableHeight;
                width = (pdfWidth * availableHeight) / pdfHeight;

                imageSite = targetSite.AddImage(pdfImage, (availableWidth - width) / 2, 0);
            }
            else
            {
                width = availableWidth;
                height = (pdfHeight * availableWidth) / pdfWidth;

                imageSite = targetSite.AddImage(pdfImage, 0, (availableHeight - height) / 2);
            }

            // Rounding up, for example 43.2 to 44, keeps the fixed size from falling short of the
            // computed one.
            imageSite.Width = new FixedWidth((float)Math.Ceiling(width));
            imageSite.Height = new FixedHeight((float)Math.Ceiling(height));

            return imageSite;
        }

        // Room across for the picture: the item width less left and right padding and borders, the
        // same sum BeginRender uses for the content site width.
        private static float GetAvailableWidth(Instance.Image image)
        {
            return (float)(image.WidthInPt - image.Padding.Left.InPoints - image.Padding.Right.InPoints -
                image.BorderThickness.Left.InPoints - image.BorderThickness.Right.InPoints);
        }

        // Room down for the picture, matching the content site height set in BeginRender.
        private static float GetAvailableHeight(Instance.Image image)
        {
            return (float)(image.HeightInPt - image.Padding.Top.InPoints - image.Padding.Bottom.InPoints -
                image.BorderThickness.Top.InPoints - image.BorderThickness.Bottom.InPoints);
        }
    }
}
