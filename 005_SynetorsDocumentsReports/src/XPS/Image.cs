/*
 * Represents one image resource of an XPS package: the source image, an optional transparent
 * color, an index that names the part and a relationship id. GetData encodes the pixels as PNG or
 * JPEG, and GetExtension must pick the matching extension, which ResourceName appends to the part
 * path. The nested HashKey pairs an image, compared by reference, with its transparent color, so
 * the pair can serve as a hash key.
 */
using System;
using System.Text;
using System.IO;
using System.Drawing.Imaging;
using Synetors.Documents.Reports.Graphics;

namespace Synetors.Documents.Reports.XPS
{
    internal class Image
    {
        int _index;
        int _relationId;
        protected Graphics.Image _image;
        protected Graphics.Color _transparentColor;
        
        public Image(int index, int relationId, Graphics.Image image, Graphics.Color transparentColor)
        {
            // GetData and GetExtension read the image without checking it, so a null image is
            // rejected here.
            if (image == null)
                throw new ArgumentNullException("image");

            _index = index;
            _relationId = relationId;
            _image = image;
            _transparentColor = transparentColor;
        }

        public class HashKey
        {
            Graphics.Image _image;
            Graphics.Color _transparentColor;

            public HashKey(Graphics.Image image, Graphics.Color transparentColor)
            {
                if (image == null)
                    throw new ArgumentNullException("image");
                _image = image;
                _transparentColor = transparentColor;
            }

            public Graphics.Image Image { get { return _image; } }
            public Graphics.Color TransparentColor { get { return _transparentColor; } }

            /// <summary>
            /// Images match only by reference. When this key has a transparent color, the other
            /// key's color must equal it. When this key has none, any key with the same image
            /// matches, whatever its color.
            /// </summary>
            public override bool Equals(object key)
            {
                if (key == null)
                    return false;
                if (key == this)
                    return true;

                if (key is HashKey)
                {
                    HashKey imageKey = (HashKey)key;
                    if (_image == imageKey.Image)
                    {
                        if (_transparentColor != null)
                        {
                            if (_transparentColor.Equals(imageKey.TransparentColor))
                                return true;
                            else
                                return false;
                        }
                        return true;
                    }
                }
                return false;
            }

            public override int GetHashCode()
            {
                if (_transparentColor != null)
                    return _image.GetHashCode() ^ _transparentColor.GetHashCode();
                return _image.GetHashCode();
            }
        }

        /// <summary>
        /// The format chosen here must agree with GetExtension: PNG when a transparent color is
        /// set, JPEG for the JPEG compressor, otherwise PNG.
        /// </summary>
        public virtual MemoryStream GetData()
        {
            MemoryStream stream = new MemoryStream();
            // The bitmap comes from the image's own converter. A transparent color is applied
            // before PNG encoding, since JPEG holds no transparency.
            System.Drawing.Bitmap bitmap = _image.Preferences.Converter.ToNative(_image);

            if (_transparentColor != null)
            {
                bitmap.MakeTransparent(_transparentColor.ToNative());
                bitmap.Save(stream, ImageFormat.Png);
            }
            else
            {
                if (_image.Preferences.Compressor.Type == CompressorType.JPEG)
                {
                    ImageCodecInfo myImageCodecInfo;
                    System.Drawing.Imaging.Encoder myEncoder;
                    EncoderParameter myEncoderParameter;
                    EncoderParameters myEncoderParameters;

                    myImageCodecInfo = Graphics.Image.GetEncoderInfo("image/jpeg");
                    myEncoder = System.Drawing.Imaging.Encoder.Quality;
                    myEncoderParameters = new EncoderParameters(1);
                    // The quality comes from the JPEG compressor's setting and is passed as the
                    // single encoder parameter to the image/jpeg codec.
                    myEncoderParameter = new EncoderParameter(myEncoder, (long)((Graphics.JPEGCompressor)_image.Preferences.Compressor).Quality);
                    myEncoderParameters.Param[0] = myEncoderParameter;
                    bitmap.Save(stream, myImageCodecInfo, myEncoderParameters);
                }
                else
                {
                    // Images that have an alpha channel are converted again through the ARGB
                    // converter, so alpha reaches the PNG.
                    if (this._image.AlphaChannel != null)
                        bitmap = new Graphics.ArgbImageConverter().ToNative(_image);

                    bitmap.Save(stream, ImageFormat.Png);
                }
            }
            
            return stream;
        }

        public string GetExtension()
        {
            if (_transparentColor == null && 
                _image.Preferences.Compressor.Type == CompressorType.JPEG)
                return ".jpg";
            return ".png";
        }

        /// <summary>
        /// Gives the relationship id in package form: for example, relation id 5 gives "rId5".
        /// </summary>
        public string RelationId()
        {
            return "rId" + _relationId.ToString();
        }

        /// <summary>
        /// The relative form serves links from a page part; otherwise the path starts at the
        /// package root. For index 3 and a JPEG image, the two forms are
        /// "../Resources/Images/image3.jpg" and "Documents/1/Resources/Images/image3.jpg".
        /// </summary>
        public string ResourceName(bool relative)
        {
            if (relative)
                return "../Resources/Images/image" + _index.ToString() + GetExtension();
            return "Documents/1/Resources/Images/image" + _index.ToString() + GetExtension();
        }
    }
}
