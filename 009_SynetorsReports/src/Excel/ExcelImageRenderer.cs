/*
 * Turns a report image item into a floating picture shape on an Excel worksheet. BeginRender
 * chooses the picture bytes from an embedded image by name, a URL download or raw bytes. GetImage
 * then works on the UI thread: it fills a bitmap of the item's pixel size with the background
 * colour and draws the picture over it through a bordered visual. That visual stretches the
 * picture according to the item's Sizing. The shape is sized to the current cell or merged region
 * and queued in ShapesToAdd with its z-index, so it reaches the worksheet only when the section
 * renderer empties that queue.
 */
namespace Synetors.Reports.Excel
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using Synetors.Documents.Excel;
    using Synetors.Imaging;
    using Synetors.Reports.Instance;
    using Synetors.Reports.Pdf;
    using Image = System.Windows.Controls.Image;
    using WinMedia = System.Windows.Media;
    using WinMediaImaging = System.Windows.Media.Imaging;

    /// <summary>
    /// A renderer that handles the rendering of the images in excel.
    /// </summary>
    [Engine.ItemRenderer(Platform = new[] { "XLS", "XLSX" }, ReportItemType = typeof(Instance.Image))]
    internal class ExcelImageRenderer : Engine.IReportItemRenderer
    {
        // Returns RenderFailed when the document is not an ExcelDocument or the element is not an
        // image. Otherwise it queues one shape, and falls back to a bufferless image when no
        // source produced one.
        public RenderResult BeginRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            ExcelDocument excelDocument = document as ExcelDocument;
            Instance.Image modelImage = element as Instance.Image;
            if (excelDocument == null || modelImage == null)
            {
                return RenderResult.RenderFailed;
            }

            WorksheetImage image = null;
            //// if the image is specified by name try to find specified embedded image in the report.
            if (!string.IsNullOrEmpty(modelImage.ImageName) && modelImage.ImageBytes == null)
            {
                // The lookup runs only when no raw bytes are set. Names are compared with ordinal,
                // case-sensitive Equals, and the first match wins.
                EmbeddedImage embedded = excelDocument.EmbeddedImages.Where(i => i.Name.Equals(modelImage.ImageName)).FirstOrDefault();
                if (embedded != null)
                {
                    image = GetImage(excelDocument, string.Empty, embedded.ImageData, modelImage);
                }
            }

            // If the source is in uri
            if (!string.IsNullOrEmpty(modelImage.ImageUrl))
            {
                // Each source check overwrites the earlier result, so bytes beat a URL and a URL
                // beats an embedded name. An item with both ImageName and ImageUrl keeps whatever
                // the download produced, even when the download failed.
                image = GetImage(excelDocument, modelImage.ImageUrl, null, modelImage);
            }

            // If the source is in bytes
            if (modelImage.ImageBytes != null)
            {
                image = GetImage(excelDocument, string.Empty, modelImage.ImageBytes, modelImage);
            }

            // If no image source found create empty image
            if (image == null)
            {
                image = GetImage(excelDocument, string.Empty, null, modelImage);
            }

            // The overflow adjustment is done only outside tables; inside one the current cell is
            // used as it stands.
            if (!excelDocument.InTable)
            {
                // if this image causes overflow, move it to the next position
                excelDocument.LayoutManager.AdjustCellPosition(modelImage);
            }

            // With a merged region the shape takes the bounds of the whole region. The region is
            // then unmerged, leaving the picture over the separate cells.
            if (excelDocument.LayoutManager.CurrentCell.AssociatedMergedCellsRegion != null)
            {
                image.SetBoundsInTwips(excelDocument.ActiveWorksheet, excelDocument.LayoutManager.CurrentCell.AssociatedMergedCellsRegion.GetBoundsInTwips());
                excelDocument.LayoutManager.UnmergeRegion();
            }
            else
            {
                image.SetBoundsInTwips(excelDocument.ActiveWorksheet, excelDocument.LayoutManager.CurrentCell.GetBoundsInTwips());
            }

            // Fill and outline are set on the shape as well as being painted into the bitmap.
            image.Fill = ExcelDocument.GetShapeFill(modelImage.Background);
            image.Outline = ExcelDocument.GetShapeOutline(modelImage.BorderThickness, modelImage.BorderColor);
            image.PositioningMode = ShapePositioningMode.DontMoveOrSizeWithCells;
            // The shape is the dictionary key, so one WorksheetImage instance can be queued only
            // once. ZIndex orders it when the section adds queued shapes, and null means no
            // deferred action runs after it is added.
            excelDocument.ShapesToAdd.Add(image, new Tuple<int, Action>(modelImage.ZIndex, null));

            return RenderResult.DoNotRender;
        }

        public RenderResult EndRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            return RenderResult.DoNotRender;
        }

        // Downloads when no buffer is given. Then, on the UI thread, it builds a 96 dpi Pbgra32
        // bitmap of WidthInPx by HeightInPx, fills it and draws the picture per Sizing. The int
        // casts truncate, so 120.9 px becomes 120.
        private static WorksheetImage GetImage(ExcelDocument excelDocument, string path, byte[] imageBuffer, Instance.Image modelImage)
        {
            WorksheetImage image = null;

            if (imageBuffer == null)
            {
                imageBuffer = DownloadImage(imageBuffer, path);
            }

            // image is assigned inside the action, so it stays null unless the action has run by
            // the time DoInUiThread returns.
            UiThreadHelper.DoInUiThread(
                () =>
                    {
                        int backgroundColor = GetBackgroundColor(modelImage);

                        var bitmapSource = GetBitmapSource(imageBuffer, backgroundColor);

                        var writableBitmap = new WinMediaImaging.WriteableBitmap((int)modelImage.WidthInPx, (int)modelImage.HeightInPx, 96, 96, WinMedia.PixelFormats.Pbgra32, null);

                        // fill the background
                        DrawImageBackground(writableBitmap, backgroundColor);

                        // Clip draws at natural size, Fit stretches to both sides and
                        // FitProportional keeps the aspect ratio. Any other sizing leaves only the
                        // background fill in the bitmap.
                        switch (modelImage.Sizing)
                        {
                            case ImageSizing.Clip:
                                writableBitmap = DrawClipImage(writableBitmap, bitmapSource, modelImage);
                                break;
                            case ImageSizing.Fit:
                                writableBitmap = DrawFitImage(writableBitmap, bitmapSource, modelImage);
                                break;
                            case ImageSizing.FitProportional:
                                writableBitmap = DrawFitProportionalImage(writableBitmap, bitmapSource, modelImage);
                                break;
                            default:
                                image = null;
                                break;
                        }

                        image = new WorksheetImage(writableBitmap, new PngImageEncoder(), new List<EncodingProperty>(0));
                    },
                ex => ex);

            return image;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "If by any reason we are not able to load the image, we should be able to continue instead of failing to export")]
        private static byte[] DownloadImage(byte[] imageBuffer, string path)
        {
            // Relative URIs also pass this check and are handed to the web client as they are.
            if (!string.IsNullOrWhiteSpace(path) && Uri.IsWellFormedUriString(path, UriKind.RelativeOrAbsolute))
            {
                try
                {
                    // Any failure yields null, so the caller still gets a bitmap showing only the
                    // background.
                    using (CachingWebClient webClient = new CachingWebClient())
                    {
                        imageBuffer = webClient.DownloadData(path);
                    }
                }
                catch (Exception)
                {
                    imageBuffer = null;
                }
            }

            return imageBuffer;
        }

        // Decodes the bytes into a writable bitmap; a null buffer leaves the bitmap image without
        // a source. If decoding or conversion throws, a 1×1 bitmap whose only pixel is the
        // background colour takes its place. Fit and FitProportional stretch that pixel over the
        // item area.
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "If by any reason we are not able to load the image, we should be able to continue instead of failing to export")]
        private static WinMediaImaging.BitmapSource GetBitmapSource(byte[] imageBuffer, int backgroundColor)
        {
            WinMediaImaging.WriteableBitmap bitmapSource;
            try
            {
                WinMediaImaging.BitmapImage bitmapImage = new WinMediaImaging.BitmapImage();

                if (imageBuffer != null)
                {
                    using (MemoryStream memoryStream = new MemoryStream(imageBuffer))
                    {
                        bitmapImage.SetSource(memoryStream);
                    }
                }

                bitmapSource = new WinMediaImaging.WriteableBitmap(bitmapImage);
            }
            catch (Exception)
            {
                bitmapSource = new WinMediaImaging.WriteableBitmap(1, 1, 96, 96, WinMedia.PixelFormats.Pbgra32, null);
                bitmapSource.Pixels[0] = backgroundColor;
            }

            return bitmapSource;
        }

        private static WinMediaImaging.WriteableBitmap DrawClipImage(WinMediaImaging.WriteableBitmap image, WinMediaImaging.BitmapSource bitmapSource, Instance.Image modelImage)
        {
            return DrawImageInternal(image, modelImage, bitmapSource, System.Windows.Media.Stretch.None);
        }

        private static WinMediaImaging.WriteableBitmap DrawFitImage(WinMediaImaging.WriteableBitmap image, WinMediaImaging.BitmapSource bitmapSource, Instance.Image modelImage)
        {
            return DrawImageInternal(image, modelImage, bitmapSource, System.Windows.Media.Stretch.Fill);
        }

        private static WinMediaImaging.WriteableBitmap DrawFitProportionalImage(WinMediaImaging.WriteableBitmap image, WinMediaImaging.BitmapSource bitmapSource, Instance.Image modelImage)
        {
            return DrawImageInternal(image, modelImage, bitmapSource, System.Windows.Media.Stretch.Uniform);
        }

        // Lays out a Border holding the picture at exactly the item's pixel size and renders it
        // into the pre-filled bitmap. The border strokes and the border background are therefore
        // drawn over the background fill.
        private static WinMediaImaging.WriteableBitmap DrawImageInternal(WinMediaImaging.WriteableBitmap image, Instance.Image modelImage, WinMediaImaging.BitmapSource bitmapSource, System.Windows.Media.Stretch stretch)
        {
            float availableWidth = GetAvailableWidth(modelImage);
            float availableHeight = GetAvailableHeight(modelImage);

            // The border below clamps each negative side thickness to zero: a Left of -2 px
            // becomes 0, while 3 px stays 3.
            Image winImage = new Image()
            {
                Source = bitmapSource,
                Stretch = stretch,
            };

            // create border with the background as specified in the modelImage
            var winBorder = new System.Windows.Controls.Border
            {
                BorderBrush = new WinMedia.SolidColorBrush(GetMediaColor(modelImage.BorderColor)),
                BorderThickness = new System.Windows.Thickness(
                    modelImage.BorderThickness.Left.InPixels > 0d ? modelImage.BorderThickness.Left.InPixels : 0d,
                    modelImage.BorderThickness.Top.InPixels > 0d ? modelImage.BorderThickness.Top.InPixels : 0d,
                    modelImage.BorderThickness.Right.InPixels > 0d ? modelImage.BorderThickness.Right.InPixels : 0d,
                    modelImage.BorderThickness.Bottom.InPixels > 0d ? modelImage.BorderThickness.Bottom.InPixels : 0d),
                Background = new WinMedia.SolidColorBrush(GetMediaColor(modelImage.Background)),
                Child = winImage,
            };

            // Measure and Arrange give the visual its size and position before it is rendered.
            winBorder.Measure(new System.Windows.Size(availableWidth, availableHeight));
            winBorder.Arrange(new System.Windows.Rect(0, 0, availableWidth, availableHeight));

            image.Render(winBorder, null);
            image.Invalidate();

            return image;
        }

        private static WinMedia.Color GetMediaColor(Synetors.Reports.Color color)
        {
            // Goes through GetWinColor so pictures use the same colour mapping as cell fills, then
            // copies the alpha and RGB channels across.
            var winColor = ExcelDocument.GetWinColor(color);
            return WinMedia.Color.FromArgb(winColor.A, winColor.R, winColor.G, winColor.B);
        }

        // Packs the background into one 32-bit pixel: red, green and blue go to bits 16–23, 8–15
        // and 0–7, and the high byte comes from the constant, so the colour's own alpha is
        // ignored. For R 0x12, G 0x34, B 0x56 the low 24 bits are 0x123456.
        private static int GetBackgroundColor(Instance.Image modelImage)
        {
            var backgroundWinColor = ExcelDocument.GetWinColor(modelImage.Background);
            return -16777216 | (backgroundWinColor.R << 16) | (backgroundWinColor.G << 8) | backgroundWinColor.B;
        }

        // Fill the image with the given color
        private static void DrawImageBackground(WinMediaImaging.WriteableBitmap image, int color)
        {
            // Overwrites every pixel, so the bitmap starts as a solid background before any
            // picture is drawn.
            for (int x = 0; x < image.Pixels.Length; x++)
            {
                image.Pixels[x] = color;
            }
        }

        private static float GetAvailableWidth(Instance.Image image)
        {
            return (float)image.WidthInPx;
        }

        private static float GetAvailableHeight(Instance.Image image)
        {
            return (float)image.HeightInPx;
        }
    }
}
