/*
 * Shows the image of a report instance model inside a templated control and switches between
 * Loading, Loaded and Error visual states. OnApplyTemplate finds the required template parts and,
 * unless an ImageView ancestor asks for explicit rendering, calls Render. Render starts an
 * ImagesDownloader, and DownloaderDownloadCompleted puts the downloaded bitmap into the Image
 * part. SetSource is a second way in, which pushes a ready download result and toggles the image
 * and the error border directly. Both paths that write the image source share _model, _downloader
 * and the template parts, and they serialize on _sourceLock.
 */
using Synetors.Reports.Instance;

namespace Synetors.Controls.Reports.Primitives
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Class that encapsulates the rendering logic for the instance model from <see cref="ImageElement"/>.
    /// </summary>
    public class ImageRendererControl : Control
    {
        #region Constants

        /// <summary>
        /// Template part names, followed by the names of the three visual states passed to
        /// VisualStateManager.GoToState.
        /// </summary>
        private const string DocumentPlaceHolder = "MainPanel";
        private const string ImgToRender = "ImgToRender";
        private const string ImgErrorMsg = "ImgErrorMsg";
        private const string ErrorState = "Error";
        private const string LoadedState = "Loaded";
        private const string LoadingState = "Loading";

        #endregion

        #region Fields

        /// <summary>
        /// Held by both SetSource and DownloaderDownloadCompleted, so the two ways of writing the
        /// image source never interleave.
        /// </summary>
        private readonly object _sourceLock = new object();
        /// <summary>
        /// Null until the first Render, and replaced by a fresh instance on each Render call.
        /// </summary>
        private ImagesDownloader _downloader;
        private Image _resultingImageObject;

        private Panel _mainPanel;

        //Displayed in case of an error.
        private Border _imgErrorMsg;

        /// <summary>
        /// Holds Model only when the value is an Instance.Image; any other DataObject is stored
        /// here as null, and Render then shows the Error state.
        /// </summary>
        private Synetors.Reports.Instance.Image _model;

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="Stretch"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StretchProperty =
            DependencyProperty.Register("Stretch", typeof(Stretch), typeof(ImageRendererControl), null);

        /// <summary>
        /// Determines how the image displayed by this class will be stretched.
        /// </summary>
        public Stretch Stretch
        {
            get { return (Stretch)GetValue(StretchProperty); }
            set { SetValue(StretchProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Model"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register("Model", typeof(Synetors.Models.Data.DataObject), typeof(ImageRendererControl),
            new PropertyMetadata(OnModelChanged));

        /// <summary>
        /// Represents the model subject to rendering.
        /// </summary>
        public Synetors.Models.Data.DataObject Model
        {
            get { return (Synetors.Models.Data.DataObject)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageRendererControl"/> class.
        /// </summary>
        public ImageRendererControl()
        {
            this.DefaultStyleKey = typeof(ImageRendererControl);
            Synetors.Controls.Charts.GenericTheme.ApplyDefaultTemplate(this);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Applies the template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Every template part is required, and a missing one throws ReportViewerException
            // before any rendering starts.
            this._mainPanel = this.GetTemplateChild(DocumentPlaceHolder) as Panel;

            if (this._mainPanel == null)
            {
                throw new ReportViewerException(SR.MissingMainPanelErrorMsg);
            }

            // The image and the error border are looked up by name in the main panel's name scope
            // rather than through GetTemplateChild.
            this._resultingImageObject = _mainPanel.FindName(ImgToRender) as Image;

            if (_resultingImageObject == null)
            {
                throw new ReportViewerException(SR.MissingImageControlErrorMsg);
            }

            this._imgErrorMsg = _mainPanel.FindName(ImgErrorMsg) as Border;

            if (_imgErrorMsg == null)
            {
                throw new ReportViewerException(SR.MissingImageControlErrorMsg);
            }

            this._resultingImageObject.ImageFailed += this.ResultingImageObjectImageFailed;

            // With an ImageView ancestor whose RenderExplicitly is true, no download starts here,
            // and within this class SetSource is then the only way an image is shown.
            ImageView imageView = Synetors.Reports.Utilities.FindVisualParent<ImageView>(this);

            if (imageView != null && imageView.RenderExplicitly)
            {
                return;
            }

            Render();
        }

        /// <summary>
        /// Must run after OnApplyTemplate has assigned the parts. A null result, a null
        /// BitmapSource or a set ErrorDownloading flag shows the error border and collapses the
        /// image; otherwise the bitmap is shown with the control's current Stretch.
        /// </summary>
        internal void SetSource(ImageDownloadResult imageDownloadResult)
        {
            lock (_sourceLock)
            {
                if (imageDownloadResult == null ||
                    imageDownloadResult.BitmapSource == null ||
                    imageDownloadResult.ErrorDownloading)
                {
                    this._imgErrorMsg.Visibility = Visibility.Visible;
                    this._resultingImageObject.Visibility = Visibility.Collapsed;
                    return;
                }

                this._imgErrorMsg.Visibility = Visibility.Collapsed;
                this._resultingImageObject.Visibility = Visibility.Visible;

                this._resultingImageObject.Source = imageDownloadResult.BitmapSource;
                this._resultingImageObject.Stretch = Stretch;
            }
        }

        #endregion

        #region Private static methods
        /// <summary>
        /// Only records the new model and does not call Render, so a model set after the template
        /// was applied is not downloaded by this control.
        /// </summary>
        private static void OnModelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            ImageRendererControl imageElement = (ImageRendererControl)sender;
            imageElement._model = eventArgs.NewValue as Synetors.Reports.Instance.Image;
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Clears the downloader's stored images and switches to Error when the Image part cannot
        /// decode or load its source.
        /// </summary>
        private void ResultingImageObjectImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // _downloader is assigned only by Render, so it may be null here.
            if (_downloader != null)
            {
                _downloader.CleanDownloadedImages();
            }
            VisualStateManager.GoToState(this, ErrorState, false);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Need to catch everything.")]
        private void DownloaderDownloadCompleted(object sender, ImageDownloadEventArgs e)
        {
            lock (_sourceLock)
            {
                try
                {
                    // The state is chosen from the event flag first. For example, ErrorDownloading
                    // true leads to Error and an early return, and the finally block still cleans
                    // up.
                    VisualStateManager.GoToState(this, e.ErrorDownloading ? ErrorState : LoadedState, false);

                    if (e.ErrorDownloading)
                    {
                        return;
                    }

                    // The result is looked up by the stored model. A null bitmap overrides the
                    // Loaded state just set with Error, and any exception thrown here also ends in
                    // Error.
                    ImageDownloadResult imageDownloadResult = _downloader.GetDownloadedImageResult(_model);
                    if (imageDownloadResult.BitmapSource != null)
                    {
                        _resultingImageObject.Source = imageDownloadResult.BitmapSource;
                        this._resultingImageObject.Stretch = Stretch;
                    }
                    else
                    {
                        VisualStateManager.GoToState(this, ErrorState, false);
                    }
                }
                catch
                {
                    VisualStateManager.GoToState(this, ErrorState, false);
                }
                finally
                {
                    // Runs on every path, including the early return, so downloaded images are
                    // released once the handler has finished with them.
                    _downloader.CleanDownloadedImages();
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Need to catch all exceptions related to image loading.")]
        private void Render()
        {
            try
            {
                // Without a model, or without an image set on it, no downloader is created and the
                // control goes straight to Error.
                if (this._model == null || !_model.HasImageSet)
                {
                    VisualStateManager.GoToState(this, ErrorState, false);
                    return;
                }

                VisualStateManager.GoToState(this, LoadingState, false);

                _downloader = new ImagesDownloader();
                // The handler is attached before DownloadImage is called, so a completion raised
                // during that call still reaches it.
                _downloader.DownloadCompleted += DownloaderDownloadCompleted;
                _downloader.DownloadImage(_model);
            }
            catch (Exception)
            {
                VisualStateManager.GoToState(this, ErrorState, false);
            }
        }
        #endregion
    }
}
