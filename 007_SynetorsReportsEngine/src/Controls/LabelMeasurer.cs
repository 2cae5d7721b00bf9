using System;
using System.Linq;
using Synetors.Reports.Instance;
using Synetors.Reports.Engine.Measuring;

namespace Synetors.Reports.Engine.Controls
{
    /// <summary>
    /// Grows a label's height to fit its wrapped text; a label is never shrunk.
    /// </summary>
    internal class LabelMeasurer : IControlMeasurer
    {
        #region Fields

        private readonly Synetors.Reports.Instance.Label _label;
        private readonly ITextMeasurer _measurer;
        
        #endregion
        #region Constructor

        public LabelMeasurer(Synetors.Reports.Instance.Label label, ITextMeasurer textMeasurer)
        {
            _label = label;
            _measurer = textMeasurer;
        }

        #endregion

        #region IControlMeasurer Members

        /// <summary>
        /// Calculates the minimum height required to fit a label
        /// </summary>
        /// <returns>True if the label location has been corrected from the original</returns>
        public bool MeasureAndRelayout()
        {
            //Only measure labels that defined as something that can grow, otherwise nothing has to be measured
            Label otherDef = _label.RelatedLabel;

            // CanGrow is read from the related definition, not from this instance.
            if (otherDef.CanGrow == true)
            {
                double labelWidth = _label.WidthInPx;                
                double paddingLeft = _label.Padding.Left.InPixels;
                double paddingRight = _label.Padding.Right.InPixels;
                double paddingTop = _label.Padding.Top.InPixels;
                double paddingBottom = _label.Padding.Bottom.InPixels;
                double borderLeft = _label.BorderThickness.Left.InPixels;
                double borderRight = _label.BorderThickness.Right.InPixels;
                double borderTop = _label.BorderThickness.Top.InPixels;
                double borderBottom = _label.BorderThickness.Bottom.InPixels;                
                // Text wraps inside the content box, e.g. width 100 with padding 4+4 and border
                // 1+1 leaves 90.
                double reportItemWidth = labelWidth - paddingLeft - paddingRight - borderLeft - borderRight;
                string fontFamily = _label.FontFamily;
                double fontSize = _label.FontSize.InPoints;
                bool bBold = (_label.FontWeight == FontWeight.Bold);
                bool bItalic = (_label.FontStyle == FontStyle.Italic);

                // A content width of 1 or less cannot wrap text, so the label keeps its height.
                if (reportItemWidth > 1)
                {
                    // A label bound to a null value has no text; it is measured as one empty line.
                    string text = _label.Text ?? string.Empty;
                    // Ensure that a final carriage return is measured properly
                    if (text.LastOrDefault() == '\n')
                    {
                        // A trailing newline alone may not add a line when measured; appending a
                        // character forces the empty last line to count.
                        text = string.Concat(text, '.');
                    }
                    // The measured text height excludes padding and border, so both are added back
                    // below.
                    var nuHeight = _measurer.GetHeight( text , fontFamily, fontSize, bBold, bItalic, reportItemWidth, true);
                    nuHeight += paddingTop;
                    nuHeight += paddingBottom;
                    nuHeight += borderTop;
                    nuHeight += borderBottom;

                    // Only growth counts; a smaller measured height leaves the label as it was.
                    if (nuHeight > _label.HeightInPx)
                    {
                        // Rounded to whole pixels, e.g. 37.4 becomes 37.
                        _label.HeightInPx = Math.Round(nuHeight);
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion
    }
}
