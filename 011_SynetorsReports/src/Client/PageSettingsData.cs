/*
 * Carries page size, margins and orientation across a serialization boundary as a data contract,
 * and converts them into the internal PageSettings model through ToPageSettings. Width and Height
 * are stored as given. OrientedWidth and OrientedHeight swap them when IsLandscape is set, and
 * ToPageSettings builds the paper size from that oriented pair. For example, an 800 by 1100 page
 * with IsLandscape true becomes a paper size 1100 wide and 800 high. Every dimension it emits is
 * in Unit.Pixels.
 */
using System.Runtime.Serialization;

namespace Synetors.Reports.Client
{
    [DataContract]
    public class PageSettingsData
    {
        [DataMember]
        public double Width { get; set; }

        [DataMember]
        public double Height { get; set; }

        [DataMember]
        public double LeftMargin { get; set; }

        [DataMember]
        public double TopMargin { get; set; }

        [DataMember]
        public double RightMargin { get; set; }

        [DataMember]
        public double BottomMargin { get; set; }

        [DataMember]
        public bool IsLandscape { get; set; }

        [DataMember]
        public bool IsMirrored { get; set; }

        [DataMember]
        public string PaperName { get; set; }

        /// <summary>
        /// Not serialized; it is derived from IsLandscape on each read, so flipping the flag
        /// changes the result without touching Width or Height.
        /// </summary>
        [IgnoreDataMember]
        internal double OrientedWidth { get { return this.IsLandscape ? this.Height : this.Width; } }

        [IgnoreDataMember]
        internal double OrientedHeight { get { return this.IsLandscape ? this.Width : this.Height; } }

        [IgnoreDataMember]
        internal Unit LeftMarginUnit { get; set; }

        [IgnoreDataMember]
        internal Unit TopMarginUnit { get; set; }

        [IgnoreDataMember]
        internal Unit RightMarginUnit { get; set; }

        [IgnoreDataMember]
        internal Unit BottomMarginUnit { get; set; }

        internal PageSettings ToPageSettings()
        {
            PageSettings ps = new PageSettings
            {
                PaperSize = new PaperSize
                {
                    Width = new Measure(this.OrientedWidth, Unit.Pixels),
                    Height = new Measure(this.OrientedHeight, Unit.Pixels)
                },
                Margin = new Margin
                {
                    Left = new Measure(double.IsNaN(this.LeftMargin) || this.LeftMargin < 0 ? 0 : this.LeftMargin, Unit.Pixels),
                    Right = new Measure(double.IsNaN(this.RightMargin) || this.RightMargin < 0 ? 0 : this.RightMargin, Unit.Pixels),
                    Top = new Measure(double.IsNaN(this.TopMargin) || this.TopMargin < 0 ? 0 : this.TopMargin, Unit.Pixels),
                    Bottom = new Measure(double.IsNaN(this.BottomMargin) || this.BottomMargin < 0 ? 0 : this.BottomMargin, Unit.Pixels),
                    Mirrored = this.IsMirrored
                }
            };

            return ps;
        }
    }
}
